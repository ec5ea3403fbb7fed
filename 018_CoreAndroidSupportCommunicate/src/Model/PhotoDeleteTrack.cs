namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// A photo to delete, with its album and thumbnail.
    /// </summary>
    public class PhotoDeleteTrack
    {
        public string id { get; set; }

        public string albumId { get; set; }

        public string thumbnailId { get; set; }
    }
}
