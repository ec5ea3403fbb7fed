using Module.Base.ViewModel.DialogWindow;

namespace Project.Shell.ViewModel.Window
{
    /// <summary>
    /// The view model of CheckUpdateView.
    /// </summary>
    public class CheckUpdateViewModel : DialogWindowBase
    {
    }
}
