using Core.AndroidSupport.Communicate.WhatsApp;

namespace calriVio.Service.WhatsAppTransfer.BuildData
{
    /// <summary>
    /// The steps that ready an Android phone's WhatsApp for a restore, asked of its helper app:
    /// which WhatsApp is installed, swapping the official app for the one the restore writes to
    /// (whatsAppApkPath), its storage permission, and whether it holds a backup or was restored.
    /// </summary>
    public class BuildAndroid
    {
        private HttpWhatsApp _httpWhatsApp;
        private string _whatsAppApkPath;

        public BuildAndroid(string ipAndPort, string whatsAppApkPath)
        {
            _httpWhatsApp = new HttpWhatsApp(ipAndPort);
            _whatsAppApkPath = whatsAppApkPath;
        }

        /// <summary>
        /// The phone's install code: 0 its Android is too old, -1 no answer, else the WhatsApp
        /// installed (the helper app's code).
        /// </summary>
        public int CheckAndroidWhatsappType()
        {
            return _httpWhatsApp.CheckWhatsAppInstall();
        }

        public bool CheckAndroidWhatsappExist()
        {
            return CheckAndroidWhatsappType() > 0;
        }

        public bool CheckBackup()
        {
            return _httpWhatsApp.IsBackup();
        }

        public bool CheckRestore()
        {
            return _httpWhatsApp.IsRestore();
        }

        public bool CheckOpenStoragePermission()
        {
            return _httpWhatsApp.CheckOpenStoragePermission();
        }

        public bool OpenWhatsAppInfo()
        {
            return _httpWhatsApp.OpenWhatsAppInfo();
        }

        public bool InstallSpecificWhatsApp()
        {
            return _httpWhatsApp.InstallSpecificWhatsApp(_whatsAppApkPath);
        }

        public bool UninstallOfficalWhatsapp()
        {
            return _httpWhatsApp.UninstallOfficalWhatsapp();
        }

        public bool UninstallCustomWhatsapp()
        {
            return _httpWhatsApp.UninstallCustomWhatsapp();
        }
    }
}
