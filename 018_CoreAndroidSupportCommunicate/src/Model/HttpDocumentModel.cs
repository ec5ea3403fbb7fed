namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// A file on the phone; downloadUrl is the key its content is fetched with.
    /// </summary>
    public class HttpDocumentModel
    {
        public string name { get; set; }

        public string filePath { get; set; }

        public long size { get; set; }

        public long createTime { get; set; }

        public string downloadUrl { get; set; }
    }
}
