using System.Collections.Generic;

namespace calriVio.DB.Line.Model
{
    /// <summary>
    /// One Line chat as Line's chat table holds it: name, last update (seconds since 2001-01-01),
    /// last message and its messages.
    /// </summary>
    public class LineChatModel
    {
        public string ZNAME { get; set; }

        public double ZLastUpdated { get; set; }

        public bool IsGroupMember { get; set; }

        public string ZLastMessage { get; set; }

        public List<LineMsgModel> MsgModelList { get; set; } = new List<LineMsgModel>();
    }
}
