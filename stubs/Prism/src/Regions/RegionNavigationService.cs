// Stands in for Prism's RegionNavigationService (Prism is not served here): shows a registered view in a region.
using System;
using System.Diagnostics;
using System.Linq;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Regions
{
    public class RegionNavigationService : IRegionNavigationService
    {
        private readonly IContainerProvider _container;
        private readonly Region _region;

        internal RegionNavigationService(IContainerProvider container, Region region)
        {
            _container = container;
            _region = region;
            Journal = new RegionNavigationJournal(this);
        }

        public IRegion Region => _region;

        public IRegionNavigationJournal Journal { get; }

        /// <summary>
        /// Shows the view registered under uri: an existing view made for that name when it (or its
        /// view model) agrees through IsNavigationTarget, else a new one with its view model. The
        /// view shown before hears OnNavigatedFrom, the new one OnNavigatedTo. A name nothing
        /// registers changes nothing.
        /// </summary>
        internal void Navigate(Uri uri, NavigationParameters parameters, bool recordInJournal)
        {
            NavigationContext context = new NavigationContext(this, uri, parameters);
            string name = uri.OriginalString;

            object view = _region.Views
                .Where(v => v.Key == name)
                .Select(v => v.Value)
                .FirstOrDefault(v => NavigationAwareOf(v).All(aware => aware.IsNavigationTarget(context)));
            if (view == null)
            {
                // A name no part registers fails as a navigation failure: the region keeps what it shows.
                if (!((IContainerRegistry)_container).IsRegistered(typeof(object), name))
                {
                    Trace.TraceWarning($"Navigation to {name} failed: no view is registered under that name");
                    return;
                }
                view = _container.Resolve(typeof(object), name);
                ViewModelLocationProvider.AutowireViewModel(view);
                _region.Views.Add(new System.Collections.Generic.KeyValuePair<string, object>(name, view));
            }

            object previous = _region.ActiveView;
            if (previous != null)
            {
                foreach (INavigationAware aware in NavigationAwareOf(previous))
                {
                    aware.OnNavigatedFrom(context);
                }
            }

            _region.Host.Content = view;
            if (recordInJournal)
            {
                ((RegionNavigationJournal)Journal).RecordNavigation(new RegionNavigationJournalEntry(uri, context.Parameters));
            }

            foreach (INavigationAware aware in NavigationAwareOf(view))
            {
                aware.OnNavigatedTo(context);
            }
        }

        /// <summary>
        /// The view and its view model, those of them that implement INavigationAware.
        /// </summary>
        private static INavigationAware[] NavigationAwareOf(object view)
        {
            object viewModel = (view as System.Windows.FrameworkElement)?.DataContext;
            return new[] { view, viewModel }.OfType<INavigationAware>().Distinct().ToArray();
        }
    }
}
