/*
 * Dialog that shows a phone-brand-specific guide picture and title for a device setting the
 * WhatsApp flow needs. The brand comes from the "WhatsApp_Debug_BrandType" string parameter.
 * Huawei and Xiaomi each get their own resource texts and a language-specific image. Any other
 * brand closes the dialog with Cancel during opening. OK and Cancel close with true and false.
 */
using Prism.Commands;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Resource.Utilities;
using System.Windows;
using System.Windows.Media;

namespace Module.Base.ViewModel.DialogWindow
{
    public class WhatsAppUsbDebugViewModel : DialogWindowBase
    {
        private string whatsappTitle;
        public string WhatsAppTitle
        {
            get { return whatsappTitle; }
            set { SetProperty(ref whatsappTitle, value); }
        }

        private ImageSource image;
        public ImageSource Image
        {
            get { return image; }
            set { SetProperty(ref image, value); }
        }

        public DelegateCommand OKCommand { get; }
        public DelegateCommand CancelCommand { get; }

        public WhatsAppUsbDebugViewModel()
        {
            OKCommand = new DelegateCommand(OnOK);
            CancelCommand = new DelegateCommand(OnCancel);
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);

            // ToUpper makes the brand match ignore case, so "Xiaomi" or "xiaomi" both reach the
            // XIAOMI case.
            var brandType = parameters.GetValue<string>("WhatsApp_Debug_BrandType").ToUpper();
            switch (brandType)
            {
                case "HUAWEI":
                    WhatsAppTitle = GetResourceValue("WhatsApp_Huawei_Close_Monitor");
                    // The image key ends with the server accept-language, so each language loads
                    // its own picture.
                    Image = GetImageSourceValue($"SocialManager_WhatsApp_Huawei_Close_{LanguageSwitchTool.GetServerAcceptLanguage()}");
                    break;
                case "XIAOMI":
                    WhatsAppTitle = GetResourceValue("WhatsApp_Xiaomi_Open_Monitor");
                    Image = GetImageSourceValue($"SocialManager_AndroidToPhone_WhatsApp_Open_Xiaomi_{LanguageSwitchTool.GetServerAcceptLanguage()}");
                    break;
                default:
                    // An unsupported brand closes the dialog immediately with a Cancel result,
                    // before the user sees any content.
                    CloseDialog(false);
                    break;
            }
        }

        private void OnCancel()
        {
            CloseDialog(false);
        }

        private void OnOK()
        {
            CloseDialog(true);
        }
    }
}
