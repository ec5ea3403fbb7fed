using System.Collections.Generic;

namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// One chat of the iPhone's WhatsApp chat database as the export lists it: name, type
    /// (1 = group), last message and its time (seconds since 2001-01-01), the pictures of the
    /// chat and of this phone's owner, its messages and, for groups, the members.
    /// </summary>
    public class ChatSessionModel
    {
        public string ChatName { get; set; }

        public int SessionType { get; set; }

        public double LastMessageDate { get; set; }

        public string LastMsgText { get; set; }

        public string ChatImage { get; set; }

        public string MyImage { get; set; }

        public List<ChatSessionMessageModel> MsgModelList { get; set; } = new List<ChatSessionMessageModel>();

        public List<GroupMemberModel> GroupmemberlList { get; set; } = new List<GroupMemberModel>();
    }
}
