using Module.Base.ViewModel.DialogWindow;

namespace Project.Shell.ViewModel.Window
{
    /// <summary>
    /// The view model of CreateAlbumWindow.
    /// </summary>
    public class CreateAlbumWindowViewModel : DialogWindowBase
    {
    }
}
