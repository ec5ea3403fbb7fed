namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// A table of the Android phone's WhatsApp database (msgstore.db): one chat. Times are
    /// milliseconds since 1970-01-01 (UTC).
    /// </summary>
    public class chat
    {
        public int _id { get; set; }

        public int? jid_row_id { get; set; }

        public int? hidden { get; set; }

        public string subject { get; set; }

        public long? created_timestamp { get; set; }

        public int? display_message_row_id { get; set; }

        public int? last_message_row_id { get; set; }

        public int? last_read_message_row_id { get; set; }

        public int? last_read_receipt_sent_message_row_id { get; set; }

        public int? last_important_message_row_id { get; set; }

        public int? archived { get; set; }

        public long? sort_timestamp { get; set; }

        public int? mod_tag { get; set; }

        public int? gen { get; set; }

        public int? spam_detection { get; set; }

        public long? unseen_earliest_message_received_time { get; set; }

        public int? unseen_message_count { get; set; }

        public int? unseen_missed_calls_count { get; set; }

        public int? unseen_row_count { get; set; }

        public int? plaintext_disabled { get; set; }

        public int? vcard_ui_dismissed { get; set; }

        public int? change_number_notified_message_row_id { get; set; }

        public int? show_group_description { get; set; }

        public int? ephemeral_expiration { get; set; }

        public int? last_read_ephemeral_message_row_id { get; set; }

        public int? unseen_important_message_count { get; set; }
    }
}
