namespace Project.DB.WhatsApp.iOSEntity.CallHistory
{
    /// <summary>
    /// A table of the iPhone's WhatsApp call database (CallHistory.sqlite): one call. Dates are seconds since 2001-01-01 (UTC).
    /// </summary>
    public class ZWACDCALLEVENT
    {
        public long Z_PK { get; set; }

        public long? Z_ENT { get; set; }

        public long? Z_OPT { get; set; }

        public long ZBYTESRECEIVED { get; set; }

        public long? ZBYTESSENT { get; set; }

        public long? ZOUTCOME { get; set; }

        public long? Z1CALLEVENTS { get; set; }

        public double ZDATE { get; set; }

        public long ZDURATION { get; set; }

        public string ZCALLIDSTRING { get; set; }

        public string ZGROUPCALLCREATORUSERJIDSTRING { get; set; }

        public string ZGROUPJIDSTRING { get; set; }
    }
}
