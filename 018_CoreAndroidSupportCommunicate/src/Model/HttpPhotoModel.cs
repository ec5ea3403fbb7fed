namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// A photo on the phone; downloadUrl, url and thumbnailUrl are the keys its content and
    /// pictures are fetched with, createTime is in milliseconds since 1970 (UTC).
    /// </summary>
    public class HttpPhotoModel
    {
        public string id { get; set; }

        public string albumId { get; set; }

        public string thumbnailId { get; set; }

        public string name { get; set; }

        public long size { get; set; }

        public long createTime { get; set; }

        public string downloadUrl { get; set; }

        public string url { get; set; }

        public string thumbnailUrl { get; set; }
    }
}
