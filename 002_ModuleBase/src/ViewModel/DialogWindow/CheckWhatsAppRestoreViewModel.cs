/*
 * Asks the user, after a restore check, whether to retry, and shows one of two tip texts. On open
 * it reads where the dialog was opened from and a format parameter. Each button records a tracking
 * event with that origin and closes the dialog: Retry with true, OK with false.
 */
using Core.Tracing.Enum;
using Prism.Services.Dialogs;

namespace Module.Base.ViewModel.DialogWindow
{
    public class CheckWhatsAppRestoreViewModel : DialogWindowBase
    {
        /// <summary>
        /// Origin value from the DialogViewFrom parameter. It is embedded in tracking labels such
        /// as "From:&lt;origin&gt;; Button:OK".
        /// </summary>
        private string _el;
        private string _tip;
        public string Tip
        {
            get { return _tip; }
            set { SetProperty(ref _tip, value); }
        }


        public Prism.Commands.DelegateCommand CommandOK { get; set; }
        public Prism.Commands.DelegateCommand CommandRetry { get; set; }

        public CheckWhatsAppRestoreViewModel()
        {
            CommandOK = new Prism.Commands.DelegateCommand(OnCommandOK);
            CommandRetry = new Prism.Commands.DelegateCommand(OnCommandRetry);
        }

        private void OnCommandRetry()
        {
            Core.Tracing.TracingUserAction.Instance.SubmitAction(EventCategory.WhatsApp, EventAction.iTunesIOS, "From:" + _el + "; Button:Retry");
            this.CloseDialog(true);
        }

        private void OnCommandOK()
        {
            Core.Tracing.TracingUserAction.Instance.SubmitAction(EventCategory.WhatsApp, EventAction.iTunesIOS, "From:" + _el + "; Button:OK");
            this.CloseDialog(false);
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            _el = GetDialogParameterValue<string>(parameters, Project.Enums.Control.DialogWindowParameter.DialogViewFrom);
            var cipherstr = GetDialogParameterValue<string>(parameters, Project.Enums.Control.DialogWindowParameter.WhatsApp_CheckWhatsAppRestoreFormat);
            // Only an exact, case-sensitive match between the format parameter and this fixed
            // string selects the second tip. A null, empty or different value gives the default
            // tip.
            if (!string.IsNullOrEmpty(cipherstr) && cipherstr.Equals("73FA47A3870D0B9EE6E29D843118E09B"))
            {
                Tip = GetResourceValue("WhatsApp_Restore_CheckRecover_Tip2");
            }
            else
            {
                Tip = GetResourceValue("WhatsApp_Restore_CheckRecover_Tip");
            }
        }
    }
}
