namespace SqliteDAO.Model
{
    /// <summary>
    /// A file of an attachment.
    /// </summary>
    public class SMSAttachDetailModel
    {
        /// <summary>
        /// Where the backup keeps the file.
        /// </summary>
        public string AttachFilePath { get; set; }
    }
}
