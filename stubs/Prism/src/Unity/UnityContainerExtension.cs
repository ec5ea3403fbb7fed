// Stands in for Prism's Unity container extension (Prism is not served here): Prism's registry and provider, and the service locator, over the Unity container.
using System;
using System.Collections.Generic;
using CommonServiceLocator;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Unity;
using Unity.Lifetime;

namespace Prism.Unity
{
    public class UnityContainerExtension : ServiceLocatorImplBase, IContainerRegistry, IContainerProvider
    {
        public UnityContainerExtension(IUnityContainer container)
        {
            Instance = container;
        }

        public IUnityContainer Instance { get; }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, instance);
            return this;
        }

        public IContainerRegistry RegisterInstance<TInterface>(TInterface instance)
        {
            return RegisterInstance(typeof(TInterface), instance);
        }

        public IContainerRegistry RegisterSingleton(Type type)
        {
            Instance.RegisterType(type, type, new ContainerControlledLifetimeManager());
            return this;
        }

        public bool IsRegistered(Type type)
        {
            return Instance.IsRegistered(type);
        }

        public bool IsRegistered(Type type, string name)
        {
            return Instance.IsRegistered(type, name);
        }

        public bool IsRegistered<T>()
        {
            return IsRegistered(typeof(T));
        }

        public bool IsRegistered<T>(string name)
        {
            return IsRegistered(typeof(T), name);
        }

        public void RegisterForNavigation(Type view, string name)
        {
            // Views are made by name as object, so a region or dialog needs only the name.
            Instance.RegisterType(typeof(object), view, name);
        }

        public void RegisterForNavigation<TView>(string name)
        {
            RegisterForNavigation(typeof(TView), name);
        }

        public void RegisterForNavigation<TView, TViewModel>(string name)
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            RegisterForNavigation(typeof(TView), name);
        }

        public void RegisterDialogWindow<TWindow>() where TWindow : IDialogWindow
        {
            Instance.RegisterType(typeof(IDialogWindow), typeof(TWindow));
        }

        public void RegisterDialog<TView>(string name)
        {
            Instance.RegisterType(typeof(object), typeof(TView), name);
        }

        public void RegisterDialog<TView, TViewModel>(string name) where TViewModel : IDialogAware
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            RegisterDialog<TView>(name);
        }

        public object Resolve(Type type)
        {
            return Instance.Resolve(type);
        }

        public object Resolve(Type type, string name)
        {
            return Instance.Resolve(type, name);
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return Instance.Resolve(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return Instance.ResolveAll(serviceType);
        }
    }
}
