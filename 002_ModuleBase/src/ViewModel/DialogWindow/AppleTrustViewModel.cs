/*
 * Shows the dialog that guides the user through trusting this computer on an iOS device, using two
 * localized pictures. On open it picks images whose resource keys end in the current language type
 * and records a connection-assist event. OK closes with true and Cancel closes with false.
 */
using Prism.Commands;
using Prism.Services.Dialogs;
using System.Windows.Input;
using System.Windows.Media;

namespace Module.Base.ViewModel.DialogWindow
{
    public class AppleTrustViewModel : DialogWindowBase
    {
        #region public propeties

        private ImageSource trustImage1;
        public ImageSource TrustImage1
        {
            get { return trustImage1; }
            set
            {
                SetProperty(ref trustImage1, value);
            }
        }

        private ImageSource trustImage2;
        public ImageSource TrustImage2
        {
            get { return trustImage2; }
            set
            {
                SetProperty(ref trustImage2, value);
            }
        }



        #endregion


        #region public command

        public ICommand CommandOK
        {
            get;
            private set;
        }

        public ICommand CommandCancel { get; private set; }


        #endregion

        public AppleTrustViewModel()
        {
            this.CommandOK = new DelegateCommand(this.OnOk);
            this.CommandCancel = new DelegateCommand(this.OnCancel);
        }
        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            // The language enum's name becomes a key suffix. For example, a language type named
            // "X" gives the keys "IMG_Trust1_X" and "IMG_Trust2_X".
            var langtype = Resource.Utilities.LanguageSwitchTool.Instance.GetLanguageType().ToString();
            TrustImage1 = GetImageSourceValue("IMG_Trust1_" + langtype);
            TrustImage2 = GetImageSourceValue("IMG_Trust2_" + langtype);
            Core.Tracing.TracingUserAction.Instance.SubmitAction(Core.Tracing.Enum.EventCategory.DialogView, Core.Tracing.Enum.EventAction.ConnectionAssist, "1");

        }

        private void OnCancel()
        {
            this.CloseDialog(false);

        }

        private void OnOk()
        {
            this.CloseDialog(true);
        }
    }
}
