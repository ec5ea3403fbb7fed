using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Prism.Services.Dialogs;
using Project.Enums.Control;
using Service.Google.Model;
using Service.Google.Service;

namespace Module.Extract.ViewModel.GoogleBackup.WhatsApp
{
    /// <summary>
    /// Asks for the 64-digit key of the encrypted WhatsApp backup handed under CurrentDevice. OK
    /// decrypts the backup's databases with it into WhatsApp/Databases/db and closes with true; a
    /// key that does not open them is told and closes with false.
    /// </summary>
    public class DialogWhatsPasswordViewModel : DialogWindowBase
    {
        private InfoModel _backup;

        private string _password;
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        public DelegateCommand CommandOk { get; set; }

        public DelegateCommand CommandCancel { get; set; }

        public DialogWhatsPasswordViewModel()
        {
            this.CommandOk = new DelegateCommand(this.OnCommandOk);
            this.CommandCancel = new DelegateCommand(() => this.CloseDialog(false));
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            _backup = GetDialogParameterValue<InfoModel>(parameters, DialogWindowParameter.CurrentDevice);
        }

        private void OnCommandOk()
        {
            if (WhatsAppEncryptedBackup.Decrypt(_backup, Password))
            {
                this.CloseDialog(true);
                return;
            }
            this.OpenConfirmationWindow(GetResourceValue("WhatsApp_Backup_PasswordError_Tip"));
            this.CloseDialog(false);
        }
    }
}
