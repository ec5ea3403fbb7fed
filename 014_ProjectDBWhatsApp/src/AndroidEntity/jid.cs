namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// A table of the Android phone's WhatsApp database (msgstore.db): an address (a person, a group, a device). Times are
    /// milliseconds since 1970-01-01 (UTC).
    /// </summary>
    public class jid
    {
        public int _id { get; set; }

        public string user { get; set; }

        public string server { get; set; }

        public int? agent { get; set; }

        public int? device { get; set; }

        public int? type { get; set; }

        public string raw_string { get; set; }
    }
}
