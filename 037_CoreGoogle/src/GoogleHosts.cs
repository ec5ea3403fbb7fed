using System.Configuration;

namespace Core.Google
{
    /// <summary>
    /// Where the Google services are reached. Each address defaults to Google's own and can be set
    /// in the program's configuration (appSettings, key "Google.&lt;Name&gt;") or here in code.
    /// </summary>
    public static class GoogleHosts
    {
        /// <summary>Sign-in with account and password (form Email/Passwd, answer lines "Auth=...").</summary>
        public static string AuthUrl { get; set; } = Setting("AuthUrl", "https://android.clients.google.com/auth");

        /// <summary>Sign-in in the browser (auth, token and userinfo under it).</summary>
        public static string OAuthUrl { get; set; } = Setting("OAuthUrl", "https://accounts.google.com/o/oauth2");

        /// <summary>The account's Android backups, one folder a device.</summary>
        public static string AndroidBackupUrl { get; set; } = Setting("AndroidBackupUrl", "https://android.clients.google.com/backup");

        /// <summary>The account's WhatsApp backups, one folder a phone number.</summary>
        public static string WhatsAppBackupUrl { get; set; } = Setting("WhatsAppBackupUrl", "https://backup.googleapis.com/v1/clients/wa/backups");

        public static string ContactsUrl { get; set; } = Setting("ContactsUrl", "https://www.google.com/m8/feeds/contacts/default/full");

        public static string CalendarUrl { get; set; } = Setting("CalendarUrl", "https://www.googleapis.com/calendar/v3");

        public static string PhotosUrl { get; set; } = Setting("PhotosUrl", "https://photoslibrary.googleapis.com/v1");

        private static string Setting(string name, string realAddress)
        {
            string value = ConfigurationManager.AppSettings["Google." + name];
            return string.IsNullOrEmpty(value) ? realAddress : value;
        }
    }
}
