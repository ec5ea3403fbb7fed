using System.Collections.Generic;
using System.Linq;

namespace DB.AndroidDataBase.Model.InfomationModel
{
    /// <summary>
    /// One WhatsApp chat of an Android phone with its messages.
    /// </summary>
    public class WAChatDALModel
    {
        public string ContactNames { get; set; }

        public string LastMsgText { get; set; }

        /// <summary>
        /// True when the chat was recovered as deleted.
        /// </summary>
        public bool IsDeleted { get; set; }

        public List<WAMessageModel> MsgModelList { get; set; } = new List<WAMessageModel>();

        /// <summary>
        /// A copy with its own message list (holding the same messages).
        /// </summary>
        public WAChatDALModel Clone()
        {
            var copy = (WAChatDALModel)MemberwiseClone();
            copy.MsgModelList = MsgModelList.ToList();
            return copy;
        }
    }
}
