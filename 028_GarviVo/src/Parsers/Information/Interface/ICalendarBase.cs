/*
 * A minimal calendar contract: one method returning a list of CalendarEvent.
 */
using System.Collections.Generic;
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Interface
{
    public interface ICalendarBase
    {
        List<CalendarEvent> QueryCalendar();
    }
}
