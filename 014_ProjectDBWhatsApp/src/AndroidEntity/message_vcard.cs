namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// A table of the Android phone's WhatsApp database (msgstore.db): one contact card of a message. Times are
    /// milliseconds since 1970-01-01 (UTC).
    /// </summary>
    public class message_vcard
    {
        public int _id { get; set; }

        public int? message_row_id { get; set; }

        public string vcard { get; set; }
    }
}
