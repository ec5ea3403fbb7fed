/*
 * A dialog that asks the user to allow superuser access; its only command, CommandOk, closes it
 * with true.
 */
using Prism.Commands;
using Prism.Services.Dialogs;
using System.Windows;

namespace Module.Base.ViewModel.DialogWindow.Permission.Android
{
    public class RequestSuperuserViewModel : DialogWindowBase
    {
        public DelegateCommand CommandOk { get; set; }

        public RequestSuperuserViewModel()
        {
            this.CommandOk = new DelegateCommand(this.OnCommandOk);
        }

        private void OnCommandOk()
        {
            this.CloseDialog(true);
        }
    }
}
