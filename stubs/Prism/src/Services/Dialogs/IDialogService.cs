// Stands in for Prism's IDialogService (Prism is not served here).
using System;

namespace Prism.Services.Dialogs
{
    public interface IDialogService
    {
        void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback);

        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }
}
