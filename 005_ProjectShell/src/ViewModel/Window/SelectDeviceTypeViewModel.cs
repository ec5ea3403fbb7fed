using Module.Base.ViewModel.DialogWindow;

namespace Project.Shell.ViewModel.Window
{
    /// <summary>
    /// The view model of SelectDeviceTypeView.
    /// </summary>
    public class SelectDeviceTypeViewModel : DialogWindowBase
    {
    }
}
