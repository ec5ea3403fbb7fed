/*
 * Tells the user to turn off encrypted backups. It shows a tip with a link that opens the password
 * help page taken from resources. The link text is built on open, and CommandOK closes the dialog
 * with a true result.
 */
using Core.Tracing.Enum;
using Prism.Commands;
using Prism.Services.Dialogs;
using System.Windows.Input;
using Utilities.TWeb;
using Utilities.WPF.UI;

namespace Module.Base.ViewModel.DialogWindow
{
    public class CloseEncryptBackupViewModel : DialogWindowBase
    {
        private object _tipContent;

        public object TipContent
        {
            get { return _tipContent; }
            set { SetProperty(ref _tipContent, value); }
        }


        public ICommand CommandOK { get; set; }

        public CloseEncryptBackupViewModel()
        {
            CommandOK = new DelegateCommand(OnOK);
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);

            // Unlike the guide dialogs, this link only opens a web page and leaves the dialog
            // open.
            TipContent = UITool.CreateClickTextBlock(GetResourceValue("WhatsAppManager_Turnoff_iTunes_Encrypted_Tip"), GetBrushValue(ResourceBrush.BrushForegroundNormal), "{0}", GetResourceValue("WhatsAppManager_Turnoff_iTunes_Encrypted_Link"),
                new DelegateCommand(() => { WebTool.OpenWebPage(GetResourceValue("URL_iTunes_GetPassword")); }));


        }

        private void OnOK()
        {
            this.CloseDialog(true);
        }

    }
}
