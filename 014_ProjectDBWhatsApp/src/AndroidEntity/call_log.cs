namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// A table of the Android phone's WhatsApp database (msgstore.db): one call. Times are
    /// milliseconds since 1970-01-01 (UTC).
    /// </summary>
    public class call_log
    {
        public int _id { get; set; }

        public int? jid_row_id { get; set; }

        public bool? from_me { get; set; }

        public string call_id { get; set; }

        public int? transaction_id { get; set; }

        public long? timestamp { get; set; }

        public bool? video_call { get; set; }

        public long? duration { get; set; }

        public int? call_result { get; set; }

        public long? bytes_transferred { get; set; }

        public int? group_jid_row_id { get; set; }

        public int? is_joinable_group_call { get; set; }

        public int? call_creator_device_jid_row_id { get; set; }

        public int? call_random_id { get; set; }
    }
}
