using System.Collections.Generic;

namespace Core.Google.Data.Model.calendar
{
    /// <summary>
    /// One calendar of the Google account with its events (the calendar service's events answer).
    /// </summary>
    public class GoogleCalendarEntity
    {
        public string id { get; set; }

        public string summary { get; set; }

        public List<EventItemsItem> items { get; set; } = new List<EventItemsItem>();
    }

    /// <summary>
    /// The account's calendars (the calendar service's calendarList answer, then each one's events
    /// in Datas).
    /// </summary>
    public class GoogleCalendarList
    {
        public List<GoogleCalendarEntity> items { get; set; } = new List<GoogleCalendarEntity>();

        public List<GoogleCalendarEntity> Datas { get; set; } = new List<GoogleCalendarEntity>();
    }
}
