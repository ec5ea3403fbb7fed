namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// A table of the Android phone's WhatsApp database (msgstore.db): one option of a poll message. Times are
    /// milliseconds since 1970-01-01 (UTC).
    /// </summary>
    public class message_poll_option
    {
        public int _id { get; set; }

        public int? message_row_id { get; set; }

        public string option_name { get; set; }

        public int? vote_total { get; set; }
    }
}
