// Stands in for Prism's PrismApplication for Unity (Prism is not served here): builds the container, the modules and the shell at startup.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommonServiceLocator;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Unity;
using Unity.Lifetime;

namespace Prism.Unity
{
    public abstract class PrismApplication : Application
    {
        private UnityContainerExtension _container;

        public IContainerProvider Container => _container;

        /// <summary>
        /// In order: the container with the shared services (event aggregator, region manager,
        /// dialog service, module catalog) and the service locator over it; RegisterTypes; the view
        /// model locator; the catalog's modules register their types; the shell is made, gets its
        /// view model and becomes MainWindow; the modules start (OnInitialized); the shell is shown.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            _container = new UnityContainerExtension(new UnityContainer());
            IUnityContainer unity = _container.Instance;
            ServiceLocator.SetLocatorProvider(() => _container);
            unity.RegisterInstance(typeof(IContainerProvider), _container);
            unity.RegisterInstance(typeof(IContainerRegistry), _container);
            unity.RegisterType(typeof(IEventAggregator), typeof(EventAggregator), new ContainerControlledLifetimeManager());
            unity.RegisterType(typeof(IRegionManager), typeof(RegionManager), new ContainerControlledLifetimeManager());
            unity.RegisterType(typeof(IDialogService), typeof(DialogService), new ContainerControlledLifetimeManager());
            IModuleCatalog moduleCatalog = CreateModuleCatalog();
            unity.RegisterInstance(typeof(IModuleCatalog), moduleCatalog);

            RegisterTypes(_container);
            ConfigureViewModelLocator();

            moduleCatalog.Initialize();
            List<IModule> modules = moduleCatalog.Modules.Select(t => (IModule)_container.Resolve(t)).ToList();
            foreach (IModule module in modules)
            {
                module.RegisterTypes(_container);
            }

            Window shell = CreateShell();
            ViewModelLocationProvider.AutowireViewModel(shell);
            MainWindow = shell;

            foreach (IModule module in modules)
            {
                module.OnInitialized(_container);
            }

            shell?.Show();
        }

        protected abstract Window CreateShell();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract IModuleCatalog CreateModuleCatalog();

        /// <summary>
        /// View models are made by the container, so their constructor dependencies are injected.
        /// </summary>
        protected virtual void ConfigureViewModelLocator()
        {
            ViewModelLocationProvider.ViewModelFactory = type => _container.Resolve(type);
        }
    }
}
