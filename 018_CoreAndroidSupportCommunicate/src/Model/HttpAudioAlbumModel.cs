namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// An audio album; its items are asked for by id.
    /// </summary>
    public class HttpAudioAlbumModel
    {
        public string id { get; set; }

        public string name { get; set; }

        public int count { get; set; }
    }
}
