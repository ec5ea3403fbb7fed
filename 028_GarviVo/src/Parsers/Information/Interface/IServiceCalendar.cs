/*
 * A calendar contract bound to a ZenteVan device, with open and close calls, a validity check and
 * a count query. It offers insert, modify and delete returning bool, and ModifyCalendars takes
 * both the changed events and the full event list.
 */
using System.Collections.Generic;
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Interface
{
   public interface IServiceCalendar:ICalendarBase
    {
       object getCalendarObject();
       ZenteVan devicePod { get; set; }
       bool CheckCalendarValid();
       bool InsertCalendars(List<CalendarEvent> calendars);
       bool ModifyCalendars(List<CalendarEvent> calendars,List<CalendarEvent> AllCalendars);
       bool DeleteCalendars(List<CalendarEvent> calendars);
       int QueryCalendarsCount();
       bool OpenCalendarService();
       void CloseCalendarService();
    }
}
