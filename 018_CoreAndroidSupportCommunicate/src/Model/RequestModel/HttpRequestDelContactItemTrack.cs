namespace Core.AndroidSupport.Model.RequestModel
{
    public class HttpRequestDelContactItemTrack
    {
        public string id { get; set; }

        public string rowContactId { get; set; }
    }
}
