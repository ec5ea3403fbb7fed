// Stands in for Prism's DialogService (Prism is not served here): shows a registered dialog view in the registered dialog window.
using System;
using System.ComponentModel;
using System.Windows;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Services.Dialogs
{
    public class DialogService : IDialogService
    {
        private readonly IContainerProvider _container;

        public DialogService(IContainerProvider container)
        {
            _container = container;
        }

        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            ShowDialogWindow(name, parameters, callback, false);
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            ShowDialogWindow(name, parameters, callback, true);
        }

        /// <summary>
        /// Hosts the view registered under name, with its IDialogAware view model, in a new dialog
        /// window. The view model hears OnDialogOpened once the window is loaded, closes it through
        /// RequestClose, may refuse a close through CanCloseDialog, and hears OnDialogClosed before the
        /// callback gets the result (ButtonResult.None when the window was closed otherwise).
        /// </summary>
        private void ShowDialogWindow(string name, IDialogParameters parameters, Action<IDialogResult> callback, bool modal)
        {
            IDialogWindow window = _container.Resolve<IDialogWindow>();
            object content = _container.Resolve(typeof(object), name);
            ViewModelLocationProvider.AutowireViewModel(content);
            IDialogAware viewModel = (content as FrameworkElement)?.DataContext as IDialogAware;
            if (viewModel == null)
            {
                throw new InvalidOperationException($"The view model of dialog {name} must implement IDialogAware.");
            }

            Action<IDialogResult> requestClose = result =>
            {
                window.Result = result;
                window.Close();
            };
            RoutedEventHandler loaded = null;
            loaded = (sender, e) =>
            {
                window.Loaded -= loaded;
                viewModel.OnDialogOpened(parameters ?? new DialogParameters());
            };
            CancelEventHandler closing = (sender, e) => e.Cancel = !viewModel.CanCloseDialog();
            EventHandler closed = null;
            closed = (sender, e) =>
            {
                window.Closing -= closing;
                window.Closed -= closed;
                viewModel.RequestClose -= requestClose;
                viewModel.OnDialogClosed();
                callback?.Invoke(window.Result ?? new DialogResult(ButtonResult.None));
                window.DataContext = null;
                window.Content = null;
            };

            viewModel.RequestClose += requestClose;
            window.Loaded += loaded;
            window.Closing += closing;
            window.Closed += closed;
            window.Content = content;
            window.DataContext = viewModel;

            if (modal)
            {
                window.ShowDialog();
            }
            else
            {
                window.Show();
            }
        }
    }
}
