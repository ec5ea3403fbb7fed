using System.Collections.Generic;

namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// The events of one calendar.
    /// </summary>
    public class HttpCalendarEventRoot
    {
        public int start { get; set; }

        public List<HttpCalendarEventModel> list { get; set; }
    }
}
