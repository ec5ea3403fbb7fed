namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// A table of the Android phone's WhatsApp database (msgstore.db): the thumbnail of a message. Times are
    /// milliseconds since 1970-01-01 (UTC).
    /// </summary>
    public class message_thumbnail
    {
        public int message_row_id { get; set; }

        public byte[] thumbnail { get; set; }
    }
}
