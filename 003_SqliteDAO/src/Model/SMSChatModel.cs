using System.Collections.Generic;

namespace SqliteDAO.Model
{
    /// <summary>
    /// One conversation of the iPhone's Messages (sms.db) with its messages, oldest first.
    /// </summary>
    public class SMSChatModel
    {
        public int ChatId { get; set; }

        /// <summary>
        /// The chat's style in sms.db: 43 a group, 45 one person.
        /// </summary>
        public int ChatStyle { get; set; }

        /// <summary>
        /// The chat's name, else the other party's number or address.
        /// </summary>
        public string ContactName { get; set; }

        /// <summary>
        /// The date of the last message, in milliseconds since 1970 (see SMSMessageModel.MsgDate).
        /// </summary>
        public long LastMsgDate { get; set; }

        public List<SMSMessageModel> MsgModelList { get; set; } = new List<SMSMessageModel>();
    }
}
