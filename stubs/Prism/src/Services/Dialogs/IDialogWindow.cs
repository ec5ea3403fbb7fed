// Stands in for Prism's IDialogWindow (Prism is not served here): the window a dialog view is hosted in.
using System;
using System.ComponentModel;
using System.Windows;

namespace Prism.Services.Dialogs
{
    public interface IDialogWindow
    {
        object Content { get; set; }

        object DataContext { get; set; }

        IDialogResult Result { get; set; }

        event RoutedEventHandler Loaded;

        event CancelEventHandler Closing;

        event EventHandler Closed;

        void Show();

        bool? ShowDialog();

        void Close();
    }
}
