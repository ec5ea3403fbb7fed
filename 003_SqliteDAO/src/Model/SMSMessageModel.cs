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
        /// The phone's time: milliseconds since 1970-01-01 UTC (sms.db keeps seconds or nanoseconds
        /// since 2001).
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
