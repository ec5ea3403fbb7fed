namespace Service.Apple.Enums
{
    /// <summary>
    /// Backup device type
    /// </summary>
    public enum BackupDeviceType
    {
        /// <summary>
        /// backup all
        /// </summary>
        All = 0,

        /// <summary>
        /// backup whatsapp only
        /// </summary>
        WhatsApp = 1,

        /// <summary>
        /// The phone mover's full backup of the source iPhone.
        /// </summary>
        Source = All,

        /// <summary>
        /// The WhatsApp transfer's backup of the iPhone into a local cache folder.
        /// </summary>
        Local = WhatsApp,
    }
}
