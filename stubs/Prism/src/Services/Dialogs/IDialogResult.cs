// Stands in for Prism's IDialogResult (Prism is not served here).
namespace Prism.Services.Dialogs
{
    public interface IDialogResult
    {
        ButtonResult Result { get; }

        IDialogParameters Parameters { get; }
    }
}
