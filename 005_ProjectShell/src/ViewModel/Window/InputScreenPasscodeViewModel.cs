using Module.Base.ViewModel.DialogWindow;

namespace Project.Shell.ViewModel.Window
{
    /// <summary>
    /// The view model of InputScreenPasscodeView.
    /// </summary>
    public class InputScreenPasscodeViewModel : DialogWindowBase
    {
    }
}
