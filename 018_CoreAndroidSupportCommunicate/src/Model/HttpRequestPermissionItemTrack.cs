namespace Core.AndroidSupport.Model
{
    public class HttpRequestPermissionItemTrack
    {
        public string id { get; set; }
    }
}
