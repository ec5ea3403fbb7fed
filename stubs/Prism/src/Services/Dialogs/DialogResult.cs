// Stands in for Prism's DialogResult (Prism is not served here): the button a dialog closed with and its parameters.
namespace Prism.Services.Dialogs
{
    public class DialogResult : IDialogResult
    {
        public DialogResult(ButtonResult result)
        {
            Result = result;
        }

        public ButtonResult Result { get; }

        public IDialogParameters Parameters { get; } = new DialogParameters();
    }
}
