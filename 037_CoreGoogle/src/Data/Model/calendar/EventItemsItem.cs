namespace Core.Google.Data.Model.calendar
{
    /// <summary>
    /// One calendar event; start and end hold the time as text (dateTime).
    /// </summary>
    public class EventItemsItem
    {
        public string summary { get; set; }

        public string description { get; set; }

        public string location { get; set; }

        public EventTime start { get; set; }

        public EventTime end { get; set; }
    }

    public class EventTime
    {
        public string dateTime { get; set; }
    }
}
