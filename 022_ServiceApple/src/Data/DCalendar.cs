/*
 * Loads calendar events through the information service, but only after the calendar check passes.
 * The service is opened, checked, used to read the calendar types, then closed and reopened before
 * QueryCalendar. Setup failures return the empty list rather than null.
 */
using GarviVo.Parsers.Information.Interface;
using GarviVo.Parsers.Information.Model;
using GarviVo.Parsers.Information.Service;
using System.Collections.Generic;
using GarviVo.Parsers.Information.Factory;

namespace Service.Apple.Data
{
    class DCalendar : DBase<CalendarEvent>
    {
        protected override List<CalendarEvent> OnLoadData()
        {
            List<CalendarEvent> list = new List<CalendarEvent>();
            IServiceCalendar calendarService = InformationFactory.CreateServiceCalendar();
            if (calendarService == null)
            {
                LogWarning("data service create failed");
                return list;
            }
            calendarService.devicePod = Device;
            if (!calendarService.OpenCalendarService())
            {
                LogWarning("open service failed");
                return list;
            }
            bool isGoon;
            // A false CheckCalendarValid sets isGoon to true and breaks out. A true result calls
            // OnNeedCloseiCloud, whose false return ends the loop with isGoon false, so the load
            // stops with a warning.
            do
            {
                if (!calendarService.CheckCalendarValid())
                {
                    isGoon = true;
                    break;
                }
                isGoon = OnNeedCloseiCloud();
            } while (isGoon);
            if (!isGoon)
            {
                LogWarning("icloud is opened");
                return list;
            }
            // The cast requires the factory to return a Service_Calendar; any other implementation
            // throws InvalidCastException, which Load catches and turns into null.
            var groupList = ((Service_Calendar)calendarService).QueryCalendarTypes();
            if (groupList == null || groupList.Count == 0)
            {
                LogWarning("group is empty");
                return list;
            }
            // The service is closed and reopened between reading the types and querying events; if
            // the reopen fails, the empty list is returned.
            calendarService.CloseCalendarService();
            if (!calendarService.OpenCalendarService())
            {
                LogWarning("open service again failed");
                return list;
            }
            List<CalendarEvent> calendarEventModel = calendarService.QueryCalendar();
            if (null != calendarEventModel)
                list.AddRange(calendarEventModel);
            calendarService.CloseCalendarService();
            return list;
        }
    }
}
