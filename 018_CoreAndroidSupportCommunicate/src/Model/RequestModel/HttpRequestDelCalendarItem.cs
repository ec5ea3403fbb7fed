namespace Core.AndroidSupport.Model.RequestModel
{
    public class HttpRequestDelCalendarItem
    {
        public string id { get; set; }
    }
}
