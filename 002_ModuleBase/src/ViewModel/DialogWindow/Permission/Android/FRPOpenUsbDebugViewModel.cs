/*
 * A dialog with a single Next command that closes it with true. It carries no state and reads no
 * parameters.
 */
using Project.Enums.Control;
using Prism.Commands;
using Prism.Services.Dialogs;
using Project.AndroidData.Enums;

namespace Module.Base.ViewModel.DialogWindow.Permission.Android
{
    public class FRPOpenUsbDebugViewModel : DialogWindowBase
    {
        public DelegateCommand NextCommand { get; }

        public FRPOpenUsbDebugViewModel()
        {
            this.NextCommand = new DelegateCommand(this.OnNextCommand);
        }

        private void OnNextCommand()
        {
            CloseDialog(true);
        }
    }
}
