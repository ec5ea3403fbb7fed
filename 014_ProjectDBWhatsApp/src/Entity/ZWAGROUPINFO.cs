namespace Project.DB.WhatsApp.Entity
{
    /// <summary>
    /// A table of the iPhone's WhatsApp chat database (ChatStorage.sqlite): the group of a group chat. Dates are seconds since 2001-01-01 (UTC).
    /// </summary>
    public class ZWAGROUPINFO
    {
        public long Z_PK { get; set; }

        public long? Z_ENT { get; set; }

        public long? Z_OPT { get; set; }

        public long? ZSTATE { get; set; }

        public long? ZCHATSESSION { get; set; }

        public long? ZLASTMESSAGEOWNER { get; set; }

        public double? ZCREATIONDATE { get; set; }

        public double? ZSUBJECTTIMESTAMP { get; set; }

        public string ZCREATORJID { get; set; }

        public string ZOWNERJID { get; set; }

        public string ZPICTUREID { get; set; }

        public string ZPICTUREPATH { get; set; }

        public string ZSOURCEJID { get; set; }

        public string ZSUBJECTOWNERJID { get; set; }
    }
}
