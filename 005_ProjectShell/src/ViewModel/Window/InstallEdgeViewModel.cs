using Module.Base.ViewModel.DialogWindow;

namespace Project.Shell.ViewModel.Window
{
    /// <summary>
    /// The view model of InstallEdgeView.
    /// </summary>
    public class InstallEdgeViewModel : DialogWindowBase
    {
    }
}
