namespace Core.AndroidSupport.Model.RequestModel
{
    /// <summary>
    /// Asks for count items of one album from position start.
    /// </summary>
    public class AlbumRequestTrack
    {
        public string albumId { get; set; }

        public int start { get; set; }

        public int count { get; set; }
    }
}
