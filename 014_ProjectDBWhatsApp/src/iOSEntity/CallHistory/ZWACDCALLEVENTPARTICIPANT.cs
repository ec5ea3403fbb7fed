namespace Project.DB.WhatsApp.iOSEntity.CallHistory
{
    /// <summary>
    /// A table of the iPhone's WhatsApp call database (CallHistory.sqlite): a party of a call. Dates are seconds since 2001-01-01 (UTC).
    /// </summary>
    public class ZWACDCALLEVENTPARTICIPANT
    {
        public long Z_PK { get; set; }

        public long? Z_ENT { get; set; }

        public long? Z_OPT { get; set; }

        public long? ZOUTCOME { get; set; }

        public long? Z1PARTICIPANTS { get; set; }

        public string ZJIDSTRING { get; set; }
    }
}
