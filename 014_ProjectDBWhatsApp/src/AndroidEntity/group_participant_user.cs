namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// A table of the Android phone's WhatsApp database (msgstore.db): one member of a group. Times are
    /// milliseconds since 1970-01-01 (UTC).
    /// </summary>
    public class group_participant_user
    {
        public int _id { get; set; }

        public int? group_jid_row_id { get; set; }

        public int user_jid_row_id { get; set; }

        public int? rank { get; set; }

        public int? pending { get; set; }

        public long? add_timestamp { get; set; }
    }
}
