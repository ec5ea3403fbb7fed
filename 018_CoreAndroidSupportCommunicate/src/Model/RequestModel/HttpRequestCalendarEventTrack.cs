namespace Core.AndroidSupport.Model.RequestModel
{
    /// <summary>
    /// Asks for count events of one calendar from position start.
    /// </summary>
    public class HttpRequestCalendarEventTrack
    {
        public string calendarId { get; set; }

        public int start { get; set; }

        public int count { get; set; }
    }
}
