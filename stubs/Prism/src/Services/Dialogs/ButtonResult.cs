// Stands in for Prism's ButtonResult (Prism is not served here).
namespace Prism.Services.Dialogs
{
    public enum ButtonResult
    {
        None = 0,
        OK = 1,
        Cancel = 2
    }
}
