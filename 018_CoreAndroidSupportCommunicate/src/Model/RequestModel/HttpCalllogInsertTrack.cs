namespace Core.AndroidSupport.Model.RequestModel
{
    /// <summary>
    /// A call log entry to insert; the phone answers with the entry it stored.
    /// </summary>
    public class HttpCalllogInsertTrack
    {
        public long duration { get; set; }

        public int type { get; set; }

        public string number { get; set; }

        public long date { get; set; }
    }
}
