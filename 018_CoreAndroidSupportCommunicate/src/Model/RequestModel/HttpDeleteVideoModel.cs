namespace Core.AndroidSupport.Model.RequestModel
{
    public class HttpDeleteVideoModel
    {
        public string id { get; set; }
    }
}
