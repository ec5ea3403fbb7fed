namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// One file to download from the phone into exportUrl; PhotoCreateTime is the phone's
    /// creation time in milliseconds since 1970 (UTC).
    /// </summary>
    public class ExportRequestEntity
    {
        public string requestUrl { get; set; }

        public string ip { get; set; }

        public string exportUrl { get; set; }

        public string fileName { get; set; }

        public long fileSize { get; set; }

        public long PhotoCreateTime { get; set; }
    }
}
