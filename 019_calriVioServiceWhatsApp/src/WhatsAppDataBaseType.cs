namespace calriVio.Service.WhatsApp
{
    /// <summary>
    /// The WhatsApp files of a backup that WhatsAppBackupNameConfig.GetDataBaseFullPath locates.
    /// </summary>
    public enum WhatsAppDataBaseType
    {
        /// <summary>
        /// msgstore.db: chats, messages, calls.
        /// </summary>
        Message,

        /// <summary>
        /// wa.db: contacts.
        /// </summary>
        Contact,

        /// <summary>
        /// The preferences file that holds the phone's own number.
        /// </summary>
        Account,

        /// <summary>
        /// The message store (msgstore.db) that a merge into the backup wrote.
        /// </summary>
        DbAccount,
    }
}
