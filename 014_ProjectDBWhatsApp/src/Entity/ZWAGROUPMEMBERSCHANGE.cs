namespace Project.DB.WhatsApp.Entity
{
    /// <summary>
    /// A table of the iPhone's WhatsApp chat database (ChatStorage.sqlite): a change of a group's members. Dates are seconds since 2001-01-01 (UTC).
    /// </summary>
    public class ZWAGROUPMEMBERSCHANGE
    {
        public long Z_PK { get; set; }

        public long? Z_ENT { get; set; }

        public long? Z_OPT { get; set; }

        public long? ZCHANGETYPE { get; set; }

        public double? ZCHANGEDATE { get; set; }

        public string ZGROUPJID { get; set; }

        public string ZMEMBERJIDS { get; set; }

        public string ZPHASHAFTERCHANGE { get; set; }

        public string ZPHASHBEFORECHANGE { get; set; }
    }
}
