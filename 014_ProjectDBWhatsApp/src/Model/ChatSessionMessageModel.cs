namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// One message of a ChatSessionModel: sender (IsFromMe 1 = this phone), time (seconds since
    /// 2001-01-01), text, WhatsApp's message type number, group event type, the group member who
    /// sent it and its media (AttachmentItem 0 = none).
    /// </summary>
    public class ChatSessionMessageModel
    {
        public int IsFromMe { get; set; }

        public double MsgDate { get; set; }

        public string MsgText { get; set; }

        public int MsgType { get; set; }

        public int GroupEventType { get; set; }

        public long GroupMemberID { get; set; }

        public long AttachmentItem { get; set; }

        public ChatSessionMediaModel MsgAttachMedia { get; set; }
    }
}
