using System.Collections.Generic;

namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// One page of calendars; start is where the next page begins, -1 after the last.
    /// </summary>
    public class HttpCalendarRoot
    {
        public int start { get; set; }

        public List<HttpCalendarDataModel> list { get; set; }
    }
}
