namespace Core.AndroidSupport.Model.RequestModel
{
    public class HttpRequestDelCallLogItemTrack
    {
        public string id { get; set; }
    }
}
