namespace GarviVo.Parsers.Information
{
    /// <summary>
    /// Fixed sync domains and anchors sent to the phone. The anchor strings must keep their exact
    /// spelling, because they are sent as they stand.
    /// </summary>
    public class ServiceParameter
    {
        public ServiceParameter()
        {
        }
        /// <summary>
        /// The icloud status of the service "Preferences".
        /// </summary>
        public static string iCloudService = "com.apple.mobile.data_sync";

        /// <summary>
        /// The domain of the "Bookmark" service.
        /// </summary>
        public static string BookmarkDomain = "com.apple.Bookmarks";

        /// <summary>
        /// The anchor of the "Bookmark" service.
        /// </summary>
        public static string BookmarkAnchor = "Bookmarks-Devcie-Anchor";

        /// <summary>
        /// The domain of the "Notes" service.
        /// </summary>
        public static string NoteDomain = "com.apple.Notes";

        /// <summary>
        /// The anchor of the "Notes" service.
        /// </summary>
        public static string NoteAnchor = "Notes-Device-Anchor";

        /// <summary>
        /// The domain of the "Contact" service.
        /// </summary>
        public static string ContactDomain = "com.apple.Contacts";

        /// <summary>
        /// The anchor of the "Contact" service.
        /// </summary>
        public static string ContactAnchor = "Contacts-Device-Anchor";

        /// <summary>
        /// The domain of the "Calendars" service.
        /// </summary>
        public static string CalendarsDomain = "com.apple.Calendars";

        /// <summary>
        /// The anchor of the "Calendars" service.
        /// </summary>
        public static string CalendarsAnchor = "Calenders-Device-Anchor";

        /// <summary>
        /// The domain of mail accounts.
        /// </summary>
        public static string MailAccounts = "com.apple.MailAccounts";
    }
}
