namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// A calendar event; dtstart and dtend are milliseconds since 1970 (UTC).
    /// </summary>
    public class HttpCalendarEventModel
    {
        public string id { get; set; }

        public string calendarId { get; set; }

        public string title { get; set; }

        public string description { get; set; }

        public string location { get; set; }

        public long dtstart { get; set; }

        public long dtend { get; set; }
    }
}
