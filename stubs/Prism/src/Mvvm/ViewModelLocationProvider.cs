// Stands in for Prism's ViewModelLocationProvider (Prism is not served here): finds and sets a view's view model.
using System;
using System.Collections.Concurrent;
using System.Windows;

namespace Prism.Mvvm
{
    public static class ViewModelLocationProvider
    {
        private static readonly ConcurrentDictionary<Type, Type> _registered = new ConcurrentDictionary<Type, Type>();

        /// <summary>
        /// Creates a view model of the given type; PrismApplication points it at the container.
        /// </summary>
        internal static Func<Type, object> ViewModelFactory = Activator.CreateInstance;

        /// <summary>
        /// Ties the view type to the view model type, in place of the naming convention.
        /// </summary>
        public static void Register<TView, TViewModel>()
        {
            _registered[typeof(TView)] = typeof(TViewModel);
        }

        /// <summary>
        /// The registered view model type, else by convention: A.View.B.XxxView gives
        /// A.ViewModel.B.XxxViewModel (and .Views. gives .ViewModels.), in the view's assembly.
        /// </summary>
        internal static Type GetViewModelType(Type viewType)
        {
            if (_registered.TryGetValue(viewType, out Type registered))
            {
                return registered;
            }
            string name = "." + viewType.FullName;
            name = name.Replace(".Views.", ".ViewModels.").Replace(".View.", ".ViewModel.").Substring(1);
            name += name.EndsWith("View") ? "Model" : "ViewModel";
            return viewType.Assembly.GetType(name);
        }

        /// <summary>
        /// Sets the view model as the DataContext of a view that has none of its own yet.
        /// </summary>
        internal static void AutowireViewModel(object view)
        {
            if (view is FrameworkElement element && element.DataContext == null)
            {
                Type viewModelType = GetViewModelType(view.GetType());
                if (viewModelType != null)
                {
                    element.DataContext = ViewModelFactory(viewModelType);
                }
            }
        }
    }
}
