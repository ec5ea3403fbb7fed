using Module.Base.ViewModel.DialogWindow;

namespace Project.Shell.ViewModel.Window
{
    /// <summary>
    /// The view model of AboutView.
    /// </summary>
    public class AboutViewModel : DialogWindowBase
    {
    }
}
