using System;
using System.Collections.Generic;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Tests.Shared
{
    /// <summary>
    /// The pages a module's container registers, each name with the view model its view gets, so a
    /// test opens the page the program would open under a name. Test projects compile this file by
    /// link (with WpfTypesForMono installed first: registering a page loads its view).
    /// </summary>
    internal sealed class ModulePages : IContainerRegistry
    {
        private sealed class NavigationService : IRegionNavigationService, IRegion
        {
            public string Name { get; set; }

            public IRegion Region => this;

            public IRegionNavigationJournal Journal => null;
        }

        private readonly Dictionary<string, Type> _viewModels = new Dictionary<string, Type>();

        public ModulePages(params IModule[] modules)
        {
            foreach (IModule module in modules)
            {
                module.RegisterTypes(this);
            }
        }

        /// <summary>
        /// Makes the view model of the page registered under the name and navigates it there with
        /// the parameters, as the region does.
        /// </summary>
        public INavigationAware Open(string name, NavigationParameters parameters, string region = null)
        {
            var page = (INavigationAware)Activator.CreateInstance(_viewModels[name], true);
            page.OnNavigatedTo(new NavigationContext(new NavigationService { Name = region }, null, parameters));
            return page;
        }

        /// <summary>
        /// Navigates the page away, as the region does when the next page takes its place.
        /// </summary>
        public void Leave(INavigationAware page, string region = null)
        {
            page.OnNavigatedFrom(new NavigationContext(new NavigationService { Name = region }, null, null));
        }

        public void RegisterForNavigation<TView, TViewModel>(string name)
        {
            _viewModels[name] = typeof(TViewModel);
        }

        public IContainerRegistry RegisterInstance(Type type, object instance) => this;

        public IContainerRegistry RegisterInstance<TInterface>(TInterface instance) => this;

        public IContainerRegistry RegisterSingleton(Type type) => this;

        public bool IsRegistered(Type type) => false;

        public bool IsRegistered(Type type, string name) => false;

        public bool IsRegistered<T>() => false;

        public bool IsRegistered<T>(string name) => false;

        public void RegisterForNavigation(Type view, string name)
        {
        }

        public void RegisterForNavigation<TView>(string name)
        {
        }

        public void RegisterDialogWindow<TWindow>() where TWindow : IDialogWindow
        {
        }

        public void RegisterDialog<TView>(string name)
        {
        }

        public void RegisterDialog<TView, TViewModel>(string name) where TViewModel : IDialogAware
        {
        }
    }
}
