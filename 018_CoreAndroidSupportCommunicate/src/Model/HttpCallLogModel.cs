namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// A call log entry; Date is the call time in milliseconds since 1970 and duration is in seconds.
    /// </summary>
    public class HttpCallLogModel
    {
        public string id { get; set; }

        public string cachedname { get; set; }

        public string number { get; set; }

        public long duration { get; set; }

        public int type { get; set; }

        public long Date { get; set; }
    }
}
