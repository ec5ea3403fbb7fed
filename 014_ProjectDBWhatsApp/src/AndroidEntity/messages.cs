namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// A table of the Android phone's WhatsApp database (msgstore.db): one message (layout before 2022). Times are
    /// milliseconds since 1970-01-01 (UTC).
    /// </summary>
    public class messages
    {
        public int _id { get; set; }

        public string key_remote_jid { get; set; }

        public bool key_from_me { get; set; }

        public string key_id { get; set; }

        public int? status { get; set; }

        public int? needs_push { get; set; }

        public string data { get; set; }

        public long? timestamp { get; set; }

        public string media_url { get; set; }

        public string media_mime_type { get; set; }

        public long? media_wa_type { get; set; }

        public long? media_size { get; set; }

        public string media_name { get; set; }

        public string media_caption { get; set; }

        public string media_hash { get; set; }

        public long? media_duration { get; set; }

        public int origin { get; set; }

        public double? latitude { get; set; }

        public double? longitude { get; set; }

        public byte[] thumb_image { get; set; }

        public string remote_resource { get; set; }

        public long? received_timestamp { get; set; }

        public long? send_timestamp { get; set; }

        public long? receipt_server_timestamp { get; set; }

        public long? receipt_device_timestamp { get; set; }

        public long? read_device_timestamp { get; set; }

        public long? played_device_timestamp { get; set; }

        public byte[] raw_data { get; set; }

        public int? recipient_count { get; set; }

        public string participant_hash { get; set; }

        public int? starred { get; set; }

        public int? quoted_row_id { get; set; }

        public string mentioned_jids { get; set; }

        public string multicast_id { get; set; }

        public int? edit_version { get; set; }

        public string media_enc_hash { get; set; }

        public string payment_transaction_id { get; set; }

        public int? forwarded { get; set; }

        public int? preview_type { get; set; }

        public int? send_count { get; set; }

        public int? lookup_tables { get; set; }

        public int? future_message_type { get; set; }

        public int? message_add_on_flags { get; set; }
    }
}
