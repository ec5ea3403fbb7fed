using System.Collections.Generic;

namespace SqliteDAO.Model
{
    /// <summary>
    /// One message of an SMSChatModel.
    /// </summary>
    public class SMSMessageModel
    {
        public int RowId { get; set; }

        public int TargetChatId { get; set; }

        /// <summary>
        /// Time since 2001-01-01 as sms.db keeps it: seconds before iOS 11, nanoseconds from iOS 11
        /// on.
        /// </summary>
        public long MsgDate { get; set; }

        public string MsgText { get; set; }

        public string Subject { get; set; }

        /// <summary>
        /// 1: sent from this phone.
        /// </summary>
        public int IsFromMe { get; set; }

        /// <summary>
        /// 1: delivered to the network.
        /// </summary>
        public int IsSent { get; set; }

        public bool IsAttachments { get; set; }

        public List<SMSAttachmentModel> AttachmentList { get; set; } = new List<SMSAttachmentModel>();
    }
}
