namespace DB.AndroidDataBase.Model.InfomationModel
{
    /// <summary>
    /// One LINE message: MsgDate as the text shown, MsgType a LineMsgType code.
    /// </summary>
    public class LineMessageModel
    {
        public string MsgText { get; set; }

        public string MsgDate { get; set; }

        public int MsgType { get; set; }

        /// <summary>
        /// True when the message was recovered as deleted.
        /// </summary>
        public bool IsDeleted { get; set; }
    }
}
