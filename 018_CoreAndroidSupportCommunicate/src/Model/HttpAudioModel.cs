namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// A song or ringtone on the phone; downloadUrl and thumbnailUrl are the keys its content
    /// and artwork are fetched with.
    /// </summary>
    public class HttpAudioModel
    {
        public string id { get; set; }

        public string displayName { get; set; }

        public long size { get; set; }

        public string downloadUrl { get; set; }

        public string thumbnailUrl { get; set; }
    }
}
