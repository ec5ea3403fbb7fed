namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// A table of the Android phone's WhatsApp contact database (wa.db): one contact of the phone's WhatsApp (wa.db). Times are
    /// milliseconds since 1970-01-01 (UTC).
    /// </summary>
    public class wa_contacts
    {
        public int _id { get; set; }

        public string jid { get; set; }

        public int? is_whatsapp_user { get; set; }

        public string status { get; set; }

        public long? status_timestamp { get; set; }

        public string number { get; set; }

        public long? raw_contact_id { get; set; }

        public string display_name { get; set; }

        public int? phone_type { get; set; }

        public string phone_label { get; set; }

        public int? unseen_msg_count { get; set; }

        public long? photo_ts { get; set; }

        public long? thumb_ts { get; set; }

        public long? photo_id_timestamp { get; set; }

        public string given_name { get; set; }

        public string family_name { get; set; }

        public string wa_name { get; set; }

        public string sort_name { get; set; }

        public string nickname { get; set; }

        public string company { get; set; }

        public string title { get; set; }
    }
}
