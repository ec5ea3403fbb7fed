namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// A photo album; its photos are asked for by id.
    /// </summary>
    public class HttpPhotoAlbumModel
    {
        public string id { get; set; }

        public string name { get; set; }

        public int count { get; set; }
    }
}
