using System.Collections.Generic;

namespace Core.AndroidSupport.Model.RequestModel
{
    /// <summary>
    /// The calendar events to delete in one request.
    /// </summary>
    public class HttpRequestDelCalendar
    {
        public List<HttpRequestDelCalendarItem> delCalendar { get; set; }
    }
}
