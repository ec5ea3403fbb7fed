using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.CommonControl;
using Prism.Events;
using Prism.Regions;
using Project.Enums.Control;
using Service.Google;

// The pages' navigations are kept in one list that the tests read back, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Extract.Tests
{
    /// <summary>
    /// What the extract module's pages stand on when the region opens them: the service locator
    /// with a region manager that keeps each navigation asked for, and the Google service.
    /// </summary>
    internal static class Pages
    {
        internal sealed class Navigation
        {
            public string Region;
            public string Source;
            public NavigationParameters Parameters;
        }

        private sealed class Regions : IRegionManager
        {
            public readonly List<Navigation> Requests = new List<Navigation>();

            public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
            {
                lock (Requests)
                {
                    Requests.Add(new Navigation { Region = regionName, Source = source, Parameters = navigationParameters });
                }
            }
        }

        private sealed class Locator : ServiceLocatorImplBase
        {
            public readonly Regions Regions = new Regions();
            private readonly IEventAggregator _events = new EventAggregator();

            protected override object DoGetInstance(Type serviceType, string key)
            {
                if (serviceType == typeof(IRegionManager))
                {
                    return Regions;
                }
                if (serviceType == typeof(IGoogle))
                {
                    return new GoolgeRestoreServer();
                }
                return serviceType == typeof(IEventAggregator) ? _events : null;
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return new object[0];
            }
        }

        /// <summary>
        /// The module's own region, where its pages open.
        /// </summary>
        private sealed class NavigationService : IRegionNavigationService, IRegion
        {
            public string Name => RegionNames.Extract_SwitchFunction;

            public IRegion Region => this;

            public IRegionNavigationJournal Journal => null;
        }

        internal sealed class Frame : NavigationBarViewModel
        {
            protected override void OnCommandBack()
            {
            }
        }

        private static readonly Locator _locator = new Locator();

        static Pages()
        {
            ServiceLocator.SetLocatorProvider(() => _locator);
        }

        /// <summary>
        /// Opens a page with the module's parameter, as the region does on navigation.
        /// </summary>
        internal static T Open<T>(ModuleParameterBase parameter) where T : INavigationAware, new()
        {
            return Open(parameter, new T());
        }

        /// <summary>
        /// Opens a page made with what the container hands its constructor.
        /// </summary>
        internal static T Open<T>(ModuleParameterBase parameter, T page) where T : INavigationAware
        {
            parameter.NavigationBarVM = parameter.NavigationBarVM ?? new Frame();
            var parameters = new NavigationParameters();
            parameters.Add(NavigationParameter.Param.ToString(), parameter);
            page.OnNavigatedTo(new NavigationContext(new NavigationService(), null, parameters));
            return page;
        }

        /// <summary>
        /// The last navigation asked for (to the page named, when one is).
        /// </summary>
        internal static Navigation LastNavigation(string source = null)
        {
            lock (_locator.Regions.Requests)
            {
                return _locator.Regions.Requests.Last(n => source == null || n.Source == source);
            }
        }
    }
}
