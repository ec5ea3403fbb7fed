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
    }
}
