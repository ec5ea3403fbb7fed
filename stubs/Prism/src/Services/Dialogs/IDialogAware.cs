// Stands in for Prism's IDialogAware (Prism is not served here): what a dialog's view model answers to.
using System;

namespace Prism.Services.Dialogs
{
    public interface IDialogAware
    {
        string Title { get; }

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);

        event Action<IDialogResult> RequestClose;
    }
}
