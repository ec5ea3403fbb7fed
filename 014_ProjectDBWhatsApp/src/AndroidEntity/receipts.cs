namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// A table of the Android phone's WhatsApp database (msgstore.db): the delivery of a message to one receiver (older layout). Times are
    /// milliseconds since 1970-01-01 (UTC).
    /// </summary>
    public class receipts
    {
        public int _id { get; set; }

        public string key_remote_jid { get; set; }

        public string key_id { get; set; }

        public string remote_resource { get; set; }

        public long? receipt_device_timestamp { get; set; }

        public long? read_device_timestamp { get; set; }

        public long? played_device_timestamp { get; set; }
    }
}
