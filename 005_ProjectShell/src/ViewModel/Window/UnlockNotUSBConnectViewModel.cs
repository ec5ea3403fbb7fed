using Module.Base.ViewModel.DialogWindow;

namespace Project.Shell.ViewModel.Window
{
    /// <summary>
    /// The view model of UnlockNotUSBConnectView.
    /// </summary>
    public class UnlockNotUSBConnectViewModel : DialogWindowBase
    {
    }
}
