namespace Project.DB.WhatsApp.iOSEntity.CallHistory
{
    /// <summary>
    /// A table of the iPhone's WhatsApp call database (CallHistory.sqlite): the calls made with one party in a row. Dates are seconds since 2001-01-01 (UTC).
    /// </summary>
    public class ZWAAGGREGATECALLEVENT
    {
        public long Z_PK { get; set; }

        public long? Z_ENT { get; set; }

        public long? Z_OPT { get; set; }

        public long? ZINCOMING { get; set; }

        public long? ZMISSED { get; set; }

        public long? ZVIDEO { get; set; }

        public double? ZFIRSTDATE { get; set; }

        public double? ZLASTDATE { get; set; }
    }
}
