namespace DB.AndroidDataBase.Model.InfomationModel
{
    /// <summary>
    /// One WhatsApp message: IsFromMe as its column (0 or 1), MsgDate in ms since 1970, MsgType
    /// a WhatsAppMsgType code.
    /// </summary>
    public class WAMessageModel
    {
        public int IsFromMe { get; set; }

        public string MsgText { get; set; }

        public long MsgDate { get; set; }

        public int MsgType { get; set; }

        /// <summary>
        /// True when the message was recovered as deleted.
        /// </summary>
        public bool IsDeleted { get; set; }

        public WhatsAppMsgType MessageType => (WhatsAppMsgType)MsgType;
    }
}
