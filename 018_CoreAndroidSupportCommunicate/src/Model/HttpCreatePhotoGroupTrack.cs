namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// The phone's answer to creating a photo album: the new album's id.
    /// </summary>
    public class HttpCreatePhotoGroupTrack
    {
        public string albumId { get; set; }

        public string albumName { get; set; }
    }
}
