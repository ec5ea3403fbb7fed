namespace DB.AndroidDataBase.Model.InfomationModel
{
    /// <summary>
    /// One text message of an Android phone: its text, when (Date, ms since 1970) and its kind
    /// (SmsType, the "type" column: 1 received, 2 sent, 3 draft).
    /// </summary>
    public class SMSMessageDALModel
    {
        public string SmsText { get; set; }

        public long Date { get; set; }

        public int SmsType { get; set; }

        /// <summary>
        /// The "read" column: 1 read.
        /// </summary>
        public int IsRead { get; set; }
    }
}
