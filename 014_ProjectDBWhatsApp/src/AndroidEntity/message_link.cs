namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// A table of the Android phone's WhatsApp database (msgstore.db): a link in a message. Times are
    /// milliseconds since 1970-01-01 (UTC).
    /// </summary>
    public class message_link
    {
        public int _id { get; set; }

        public int? chat_row_id { get; set; }

        public int? message_row_id { get; set; }

        public int? link_index { get; set; }
    }
}
