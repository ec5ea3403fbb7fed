using System.Collections.Generic;
using System.Linq;

namespace DB.AndroidDataBase.Model.InfomationModel
{
    /// <summary>
    /// The text messages with one address of an Android phone; SmsText is the last one's text.
    /// </summary>
    public class SMSChatDALModel
    {
        public string Address { get; set; }

        public long PartMId { get; set; }

        public string SmsText { get; set; }

        public List<SMSMessageDALModel> MessageList { get; set; } = new List<SMSMessageDALModel>();

        /// <summary>
        /// A copy with its own message list (holding the same messages).
        /// </summary>
        public SMSChatDALModel Clone()
        {
            var copy = (SMSChatDALModel)MemberwiseClone();
            copy.MessageList = MessageList.ToList();
            return copy;
        }
    }
}
