namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// A table of the Android phone's WhatsApp database (msgstore.db): one member of a group (older layout). Times are
    /// milliseconds since 1970-01-01 (UTC).
    /// </summary>
    public class group_participants
    {
        public int _id { get; set; }

        public string gjid { get; set; }

        public string jid { get; set; }

        public int? admin { get; set; }

        public int? pending { get; set; }

        public int? sent_sender_key { get; set; }
    }
}
