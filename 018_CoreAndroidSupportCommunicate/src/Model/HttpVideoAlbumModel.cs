namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// A video album; its videos are asked for by id.
    /// </summary>
    public class HttpVideoAlbumModel
    {
        public string id { get; set; }

        public string name { get; set; }

        public int count { get; set; }
    }
}
