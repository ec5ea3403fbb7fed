namespace Core.AndroidSupport.Model.RequestModel
{
    public class HttpAudioDeleteItemTrack
    {
        public string id { get; set; }
    }
}
