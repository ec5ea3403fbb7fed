using System.Collections.Generic;

namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// A calendar on the phone with its events, which are fetched separately.
    /// </summary>
    public class HttpCalendarDataModel
    {
        public string id { get; set; }

        public string name { get; set; }

        public List<HttpCalendarEventModel> calendarEventList { get; set; }
    }
}
