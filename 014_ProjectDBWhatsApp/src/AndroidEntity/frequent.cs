namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// A table of the Android phone's WhatsApp database (msgstore.db): how often a contact is written to. Times are
    /// milliseconds since 1970-01-01 (UTC).
    /// </summary>
    public class frequent
    {
        public int _id { get; set; }

        public int? jid_row_id { get; set; }

        public int? type { get; set; }

        public int? message_count { get; set; }
    }
}
