using Module.Base.ViewModel.DialogWindow;

namespace Project.Shell.ViewModel.Window
{
    /// <summary>
    /// The view model of NotUSBConnectView.
    /// </summary>
    public class NotUSBConnectViewModel : DialogWindowBase
    {
    }
}
