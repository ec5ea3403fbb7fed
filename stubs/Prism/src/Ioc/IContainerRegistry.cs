// Stands in for Prism's IContainerRegistry (Prism is not served here): registers types, views and dialogs.
using System;
using Prism.Services.Dialogs;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);

        IContainerRegistry RegisterInstance<TInterface>(TInterface instance);

        /// <summary>
        /// One shared instance of the type, made on first use.
        /// </summary>
        IContainerRegistry RegisterSingleton(Type type);

        bool IsRegistered(Type type);

        bool IsRegistered(Type type, string name);

        bool IsRegistered<T>();

        bool IsRegistered<T>(string name);

        /// <summary>
        /// The view that RequestNavigate creates for this name.
        /// </summary>
        void RegisterForNavigation(Type view, string name);

        void RegisterForNavigation<TView>(string name);

        void RegisterForNavigation<TView, TViewModel>(string name);

        /// <summary>
        /// The window type that hosts every dialog view.
        /// </summary>
        void RegisterDialogWindow<TWindow>() where TWindow : IDialogWindow;

        /// <summary>
        /// The view that IDialogService shows for this name.
        /// </summary>
        void RegisterDialog<TView>(string name);

        void RegisterDialog<TView, TViewModel>(string name) where TViewModel : IDialogAware;
    }
}
