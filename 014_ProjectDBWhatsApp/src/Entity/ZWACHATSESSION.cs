namespace Project.DB.WhatsApp.Entity
{
    /// <summary>
    /// A table of the iPhone's WhatsApp chat database (ChatStorage.sqlite): one chat (a person or a group). Dates are seconds since 2001-01-01 (UTC).
    /// </summary>
    public class ZWACHATSESSION
    {
        public long Z_PK { get; set; }

        public long? Z_ENT { get; set; }

        public long? Z_OPT { get; set; }

        public long? ZARCHIVED { get; set; }

        public long? ZHIDDEN { get; set; }

        public long? ZMESSAGECOUNTER { get; set; }

        public long? ZREMOVED { get; set; }

        public long? ZSESSIONTYPE { get; set; }

        public long? ZUNREADCOUNT { get; set; }

        public long? ZGROUPINFO { get; set; }

        public long? ZLASTMESSAGE { get; set; }

        public double? ZLASTMESSAGEDATE { get; set; }

        public string ZCONTACTIDENTIFIER { get; set; }

        public string ZCONTACTJID { get; set; }

        public string ZLASTMESSAGETEXT { get; set; }

        public string ZPARTNERNAME { get; set; }
    }
}
