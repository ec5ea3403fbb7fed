namespace Project.DB.WhatsApp.Entity
{
    /// <summary>
    /// A table of the iPhone's WhatsApp chat database (ChatStorage.sqlite): the media (picture, video, audio, contact card, location) of a message. Dates are seconds since 2001-01-01 (UTC).
    /// </summary>
    public class ZWAMEDIAITEM
    {
        public int Z_PK { get; set; }

        public long? Z_ENT { get; set; }

        public long? Z_OPT { get; set; }

        public long? ZCLOUDSTATUS { get; set; }

        public long? ZFILESIZE { get; set; }

        public long? ZMEDIAORIGIN { get; set; }

        public long? ZMOVIEDURATION { get; set; }

        public long? ZMESSAGE { get; set; }

        public double? ZLATITUDE { get; set; }

        public double? ZLONGITUDE { get; set; }

        public double? ZMEDIAURLDATE { get; set; }

        public string ZAUTHORNAME { get; set; }

        public string ZCOLLECTIONNAME { get; set; }

        public string ZMEDIALOCALPATH { get; set; }

        public string ZMEDIAURL { get; set; }

        public string ZTHUMBNAILLOCALPATH { get; set; }

        public string ZTITLE { get; set; }

        public string ZVCARDNAME { get; set; }

        public string ZVCARDSTRING { get; set; }

        public string ZXMPPTHUMBPATH { get; set; }

        public byte[] ZMEDIAKEY { get; set; }

        public byte[] ZMETADATA { get; set; }
    }
}
