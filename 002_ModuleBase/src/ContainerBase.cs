using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Project.Enums.Control;
using System;
using System.Reflection;
using System.Windows;

namespace Module.Base
{
    /// <summary>
    /// 模块容器基类
    /// </summary>
    public abstract class ContainerBase : IModule
    {
        /// <summary>
        /// 容器
        /// </summary>
        private IContainerRegistry _containerRegistry;

        /// <summary>
        /// 模块加载的时候执行
        /// </summary>
        /// <param name="containerProvider">容器</param>
        public abstract void OnInitialized(IContainerProvider containerProvider);

        /// <summary>
        /// 当将自己的视图和view model注册到容器后执行
        /// </summary>
        public abstract void OnRegisterTypes();

        /// <summary>
        /// 请求加载程序集
        /// </summary>
        /// <param name="containerRegistry"></param>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Must be stored before OnRegisterTypes runs, because derived modules call the
            // Register helpers from there. Calling any helper before RegisterTypes would
            // dereference a null registry.
            _containerRegistry = containerRegistry;
            OnRegisterTypes();

        }

        /// <summary>
        /// 注册对话框窗体
        /// </summary>
        /// <typeparam name="TWindow"></typeparam>
        public void RegisterDialogWindow<TWindow>()
            where TWindow : IDialogWindow
        {
            _containerRegistry.RegisterDialogWindow<TWindow>();
        }

        /// <summary>
        /// 注册对话框
        /// </summary>
        /// <typeparam name="TView"></typeparam>
        public void RegisterDialog<TView>(DialogWindowName dialogWindowName)
        {
            // The enum member name becomes the registration key. Renaming a member changes the key
            // that callers must use to open the dialog.
            _containerRegistry.RegisterDialog<TView>(dialogWindowName.ToString());
        }
        /// <summary>
        /// 注册对话框(带ViewModel)
        /// </summary>
        /// <typeparam name="TView"></typeparam>
        /// <typeparam name="TViewModel"></typeparam>
        public void RegisterDialog<TView, TViewModel>(DialogWindowName dialogWindowName)
            where TViewModel : IDialogAware
        {
            // The view is mapped explicitly to this view model, so auto-wiring uses the given type
            // instead of the naming convention.
            ViewModelLocationProvider.Register<TView, TViewModel>();

            _containerRegistry.RegisterDialog<TView, TViewModel>(dialogWindowName.ToString());
        }

        /// <summary>
        /// 注册导航
        /// </summary>
        /// <param name="view"></param>
        /// <param name="navigativeName"></param>
        public void RegisterForNavigation(Type view, NavigationName navigativeName)
        {
            _containerRegistry.RegisterForNavigation(view, navigativeName.ToString());
        }

        /// <summary>
        /// 注册导航
        /// </summary>
        /// <typeparam name="TView"></typeparam>
        /// <param name="navigativeName"></param>
        public void RegisterForNavigation<TView>(NavigationName navigativeName)
        {
            _containerRegistry.RegisterForNavigation<TView>(navigativeName.ToString());
        }
        /// <summary>
        /// 注册导航(带ViewModel)
        /// </summary>
        /// <typeparam name="TView"></typeparam>
        /// <typeparam name="TViewModel"></typeparam>
        /// <param name="navigativeName"></param>
        public void RegisterForNavigation<TView, TViewModel>(NavigationName navigativeName)
        {
            // Same explicit view-to-view-model mapping as for dialogs, so navigation ignores the
            // naming convention.
            ViewModelLocationProvider.Register<TView, TViewModel>();

            _containerRegistry.RegisterForNavigation<TView, TViewModel>(navigativeName.ToString());
        }

        /// <summary>
        /// 注册单例
        /// </summary>
        /// <param name="from"></param>
        public void RegisterSingleton(Type from)
        {
            _containerRegistry.RegisterSingleton(from);
        }

        /// <summary>
        /// 注册单一实例
        /// </summary>
        /// <param name="type"></param>
        /// <param name="instance"></param>
        public void RegisterInstance(Type type, object instance)
        {
            _containerRegistry.RegisterInstance(type, instance);
        }

        /// <summary>
        /// 注册单一实例
        /// </summary>
        /// <typeparam name="TInterface"></typeparam>
        /// <param name="from"></param>
        public void RegisterInstance<TInterface>(TInterface from)
        {
            _containerRegistry.RegisterInstance(from);
        }

        /// <summary>
        /// 是否已经注册
        /// </summary>
        /// <param name="from"></param>
        /// <returns></returns>
        public bool IsRegistered(Type from)
        {
            return _containerRegistry.IsRegistered(from);
        }

        /// <summary>
        /// 是否已经注册
        /// </summary>
        /// <param name="from"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsRegistered(Type from, string name)
        {
            return _containerRegistry.IsRegistered(from, name);
        }

        /// <summary>
        /// 是否已经注册
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public bool IsRegistered<T>()
        {
            return _containerRegistry.IsRegistered<T>();
        }

        /// <summary>
        /// 是否已经注册
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsRegistered<T>(string name)
        {
            return _containerRegistry.IsRegistered<T>(name);
        }


    }
}
