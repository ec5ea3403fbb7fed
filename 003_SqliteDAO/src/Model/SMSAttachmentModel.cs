using System.Collections.Generic;

namespace SqliteDAO.Model
{
    /// <summary>
    /// One attachment of a message, with the backup files that hold it.
    /// </summary>
    public class SMSAttachmentModel
    {
        /// <summary>
        /// The message's row id.
        /// </summary>
        public int MsgID { get; set; }

        public string FileName { get; set; }

        public string MimeType { get; set; }

        /// <summary>
        /// Milliseconds since 1970, as SMSMessageModel.MsgDate.
        /// </summary>
        public long CreateDate { get; set; }

        public List<SMSAttachDetailModel> AttachDetailList { get; set; } = new List<SMSAttachDetailModel>();
    }
}
