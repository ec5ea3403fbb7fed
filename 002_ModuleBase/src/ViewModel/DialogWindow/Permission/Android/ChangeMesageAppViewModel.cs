/*
 * Dialog that asks the user to change the default SMS app on an Android device. On open it reads
 * an AndroidPermissionParameter and picks one of two text and image sets: one for restoring the
 * default SMS app and one for setting it. The image key also includes the current language type.
 * OK closes the dialog with a true result and Cancel with a false one.
 */
using Prism.Commands;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Module.Base.Model.Parameter.Dialog.Permission;
using Module.Base.ViewModel;
using Project.Enums.Control;
using Resource.Utilities;
using System.Windows.Media;

namespace Module.Base.ViewModel.DialogWindow.Permission.Android
{
    /// <summary>
    /// 修改短信应用权限Viewmodel
    /// </summary>
    public class ChangeMesageAppViewModel : DialogWindowBase
    {
        private string changeAppTitle;
        public string ChangeAppTitle
        {
            get { return changeAppTitle; }
            set { SetProperty(ref changeAppTitle, value); }
        }

        private string changeAppTip;
        public string ChangeAppTip
        {
            get { return changeAppTip; }
            set { SetProperty(ref changeAppTip, value); }
        }

        private ImageSource changeAppIMG;
        public ImageSource ChangeAppIMG
        {
            get { return changeAppIMG; }
            set { SetProperty(ref changeAppIMG, value); }
        }

        /// <summary>
        /// 确定
        /// </summary>
        public DelegateCommand OkCommand { get; set; }
        /// <summary>
        /// 取消
        /// </summary>
        public DelegateCommand CancelCommand { get; set; }

        public ChangeMesageAppViewModel()
        {
            // Both commands only close the dialog. The opener reads OK or Cancel from the result
            // to decide what to do.
            OkCommand = new DelegateCommand(OnOkCommand);
            CancelCommand = new DelegateCommand(OnCancelCommand);
        }

        private void OnCancelCommand()
        {
            CloseDialog(false);
        }

        private void OnOkCommand()
        {
            CloseDialog(true);
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);

            // The parameter may be missing. The null-conditional on the next line then makes
            // isRecover false, which falls back to the set-default texts.
            var parameter =GetDialogParameterValue<AndroidPermissionParameter>(parameters,DialogWindowParameter.AndroidPermission);
            // Only the MessagesPermission_Recover type chooses the recovery texts; every other
            // check type shows the set-default wording.
            bool isRecover = parameter?.checkPermissionType == AndroidPermissionParameter.checkPermissionEmainType.MessagesPermission_Recover;
            ChangeAppTitle = GetResourceValue(isRecover ? "Alert_RecoveryDefaultSMS_Tip" : "Alert_DefaultSMS_Tip");
            ChangeAppTip = GetResourceValue(isRecover ? "Alert_RecoveryDefaultSMS_SubTip" : "Alert_DefaultSMS_SubTip");
            string languageType = LanguageSwitchTool.Instance.GetLanguageType().ToString();
            // The key is the prefix plus the language type name. For a language type named X, the
            // recover case loads "IMG_ResetMessageApp_X" and the other case loads
            // "IMG_SetMessageApp_X".
            ChangeAppIMG = GetImageSourceValue(isRecover? "IMG_ResetMessageApp_"+ languageType : "IMG_SetMessageApp_"+ languageType);
        }
    }
}
