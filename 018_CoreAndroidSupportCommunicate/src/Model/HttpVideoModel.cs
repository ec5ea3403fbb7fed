namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// A video on the phone; downloadUrl and thumbnailUrl are the keys its content and picture
    /// are fetched with.
    /// </summary>
    public class HttpVideoModel
    {
        public string id { get; set; }

        public string name { get; set; }

        public long size { get; set; }

        public string downloadUrl { get; set; }

        public string thumbnailUrl { get; set; }
    }
}
