namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// A table of the Android phone's WhatsApp database (msgstore.db): one message (layout of 2022 and later). Times are
    /// milliseconds since 1970-01-01 (UTC).
    /// </summary>
    public class message
    {
        public int _id { get; set; }

        public int? chat_row_id { get; set; }

        public int? from_me { get; set; }

        public string key_id { get; set; }

        public int sender_jid_row_id { get; set; }

        public long? status { get; set; }

        public int? broadcast { get; set; }

        public int? recipient_count { get; set; }

        public string participant_hash { get; set; }

        public int? origination_flags { get; set; }

        public int? origin { get; set; }

        public long? timestamp { get; set; }

        public long? received_timestamp { get; set; }

        public long? receipt_server_timestamp { get; set; }

        public int? message_type { get; set; }

        public string text_data { get; set; }

        public int? starred { get; set; }

        public int? lookup_tables { get; set; }

        public int? sort_id { get; set; }

        public int? message_add_on_flags { get; set; }
    }
}
