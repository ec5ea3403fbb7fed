namespace Service.Google.Enums
{
    /// <summary>
    /// Why reading the WhatsApp backups of a Google account failed.
    /// </summary>
    public enum WhatsAppResultCodeEnum
    {
        /// <summary>The account or password was refused.</summary>
        LoginFailed,
        /// <summary>The account asks for a second sign-in step in the browser.</summary>
        NeedsBrowser,
        /// <summary>Google could not be reached.</summary>
        NetworkError,
        /// <summary>The account holds no (such) WhatsApp backup.</summary>
        NoBackup,
        /// <summary>A file of the backup could not be downloaded.</summary>
        DownloadFailed
    }
}
