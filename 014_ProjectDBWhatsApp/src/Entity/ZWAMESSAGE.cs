namespace Project.DB.WhatsApp.Entity
{
    /// <summary>
    /// A table of the iPhone's WhatsApp chat database (ChatStorage.sqlite): one message of a chat. Dates are seconds since 2001-01-01 (UTC).
    /// </summary>
    public class ZWAMESSAGE
    {
        public long Z_PK { get; set; }

        public long? Z_ENT { get; set; }

        public long? Z_OPT { get; set; }

        public long? ZFILTEREDRECIPIENTCOUNT { get; set; }

        public long? ZISFROMME { get; set; }

        public long? ZMESSAGEERRORSTATUS { get; set; }

        public long? ZMESSAGESTATUS { get; set; }

        public long? ZMESSAGETYPE { get; set; }

        public long? ZSORT { get; set; }

        public long? ZCHATSESSION { get; set; }

        public long? ZGROUPMEMBER { get; set; }

        public long? ZMEDIAITEM { get; set; }

        public long? ZPARENTMESSAGE { get; set; }

        public double? ZMESSAGEDATE { get; set; }

        public double? ZSENTDATE { get; set; }

        public string ZFROMJID { get; set; }

        public string ZMEDIASECTIONID { get; set; }

        public string ZPHASH { get; set; }

        public string ZPUSHNAME { get; set; }

        public string ZSTANZAID { get; set; }

        public string ZTEXT { get; set; }

        public string ZTOJID { get; set; }
    }
}
