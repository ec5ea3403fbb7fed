/*
 * Shows a backup tip with one localized picture of the password prompt. The picture is chosen on
 * open by appending the current language type to the resource key. CommandOK simply closes the
 * dialog.
 */
using Prism.Commands;
using Prism.Services.Dialogs;
using System.Windows.Input;
using System.Windows.Media;

namespace Module.Base.ViewModel.DialogWindow
{
    public class BackUpTipViewModel : DialogWindowBase
    {
        #region private

        private ImageSource _imgInputPassword;

        #endregion

        #region public

        public ImageSource IMGInputPassword
        {
            get { return _imgInputPassword; }
            set { SetProperty(ref _imgInputPassword, value); }
        }

        #endregion

        #region Command

        public ICommand CommandOK { get; set; }

        #endregion

        public BackUpTipViewModel()
        {
            this.CommandOK = new DelegateCommand(OnOK);
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);

            var langtype = Resource.Utilities.LanguageSwitchTool.Instance.GetLanguageType().ToString();
            // For example, a language type named "X" selects "IMG_BackupInputPassword_X".
            IMGInputPassword = GetImageSourceValue($"IMG_BackupInputPassword_{langtype}");
        }

        private void OnOK()
        {
            this.CloseDialog();
        }
    }
}
