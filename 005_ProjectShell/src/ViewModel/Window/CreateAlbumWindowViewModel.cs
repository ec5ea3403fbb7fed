using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;

namespace Project.Shell.ViewModel.Window
{
    /// <summary>
    /// The view model of CreateAlbumWindow: OK closes with the album name under Result.
    /// </summary>
    public class CreateAlbumWindowViewModel : DialogWindowBase
    {
        public string Name { get; set; }

        public DelegateCommand CommandOK { get; }
        public DelegateCommand CommandCancel { get; }

        public CreateAlbumWindowViewModel()
        {
            CommandOK = new DelegateCommand(() => CloseDialog(true, Name));
            CommandCancel = new DelegateCommand(() => CloseDialog(false));
        }
    }
}
