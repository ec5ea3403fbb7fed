using System.Collections.Generic;
using System.Linq;

namespace DB.AndroidDataBase.Model.InfomationModel
{
    /// <summary>
    /// One LINE chat of an Android phone with its messages.
    /// </summary>
    public class LineChatDALModel
    {
        public string ContactNames { get; set; }

        public string LastMsgText { get; set; }

        /// <summary>
        /// True when the chat was recovered as deleted.
        /// </summary>
        public bool IsDeleted { get; set; }

        public List<LineMessageModel> MsgModelList { get; set; } = new List<LineMessageModel>();

        /// <summary>
        /// A copy with its own message list (holding the same messages).
        /// </summary>
        public LineChatDALModel Clone()
        {
            var copy = (LineChatDALModel)MemberwiseClone();
            copy.MsgModelList = MsgModelList.ToList();
            return copy;
        }
    }
}
