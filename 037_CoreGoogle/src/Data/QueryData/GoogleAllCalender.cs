using System;
using System.Diagnostics;
using Core.Google.Data.Model.calendar;
using Core.Google.Data.Tool.BaseTool;

namespace Core.Google.Data.QueryData
{
    /// <summary>
    /// Loads the calendars of the signed-in account and each one's events into CalendarList.Datas.
    /// </summary>
    public class GoogleAllCalender
    {
        private readonly string _googleId;

        public GoogleAllCalender(string googleId)
        {
            _googleId = googleId;
        }

        public GoogleCalendarList CalendarList { get; private set; }

        public bool IsLoadComplete { get; private set; }

        public void InitData()
        {
            try
            {
                string root = GoogleHosts.CalendarUrl.TrimEnd('/');
                CalendarList = GoogleHttp.GetJson<GoogleCalendarList>(root + "/users/me/calendarList", _googleId) ?? new GoogleCalendarList();
                foreach (GoogleCalendarEntity calendar in CalendarList.items)
                {
                    GoogleCalendarEntity events = GoogleHttp.GetJson<GoogleCalendarEntity>(root + "/calendars/" + Uri.EscapeDataString(calendar.id ?? "") + "/events", _googleId);
                    calendar.items = events?.items ?? calendar.items;
                    CalendarList.Datas.Add(calendar);
                }
                IsLoadComplete = true;
            }
            catch (Exception e)
            {
                Trace.TraceWarning("load google calendar failed: " + e.Message);
            }
        }
    }
}
