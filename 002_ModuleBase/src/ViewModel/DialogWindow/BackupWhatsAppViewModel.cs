/*
 * Shows a guide picture whose resource key ends in the language code from
 * LanguageSwitchTool.GetServerAcceptLanguage, looked up each time the dialog opens.
 */
using Prism.Services.Dialogs;
using System.Windows.Media;

namespace Module.Base.ViewModel.DialogWindow
{
    public class BackupWhatsAppViewModel : DialogWindowBase
    {
        private ImageSource _guideImage;
        public ImageSource GuideImage
        {
            get { return _guideImage; }
            set { SetProperty(ref _guideImage, value); }
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);

            GuideImage = GetImageSourceValue($"SocialManager_AndroidToPhone_WhatsApp_backup_password_{Resource.Utilities.LanguageSwitchTool.GetServerAcceptLanguage()}");
        }
    }
}
