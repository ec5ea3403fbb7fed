/*
 * A dialog shown after superuser access is refused, offering two choices. CommandOk closes it with
 * true and CommandCancel closes it with false. The opener receives that result as its answer.
 */
using Prism.Commands;
using Prism.Services.Dialogs;
using System.Windows;

namespace Module.Base.ViewModel.DialogWindow.Permission.Android
{
    public class SuperuserRefusedViewModel : DialogWindowBase
    {
        public DelegateCommand CommandOk { get; set; }

        public DelegateCommand CommandCancel { get; set; }

        public SuperuserRefusedViewModel()
        {
            this.CommandOk = new DelegateCommand(this.OnCommandOk);
            this.CommandCancel = new DelegateCommand(this.OnCommandCancel);
        }

        private void OnCommandCancel()
        {
            this.CloseDialog(false);
        }

        private void OnCommandOk()
        {
            this.CloseDialog(true);
        }
    }
}
