namespace Project.DB.WhatsApp.Entity
{
    /// <summary>
    /// A table of the iPhone's WhatsApp chat database (ChatStorage.sqlite): one member of a group chat. Dates are seconds since 2001-01-01 (UTC).
    /// </summary>
    public class ZWAGROUPMEMBER
    {
        public long Z_PK { get; set; }

        public long? Z_ENT { get; set; }

        public long? Z_OPT { get; set; }

        public long? ZISACTIVE { get; set; }

        public long? ZISADMIN { get; set; }

        public long? ZCHATSESSION { get; set; }

        public string ZCONTACTIDENTIFIER { get; set; }

        public string ZCONTACTNAME { get; set; }

        public string ZFIRSTNAME { get; set; }

        public string ZMEMBERJID { get; set; }
    }
}
