/*
 * Converts calendar entries in both directions. Toward the device, database rows and parsed
 * calendar events become events of one new account placed first in the result, and accounts
 * already in device form are appended after it unchanged. Toward the PC, account events and
 * database rows become ECalendarModel items, with millisecond times turned into dates only when
 * positive. Input items of any other type are dropped in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DB.AndroidDataBase.Model.InfomationModel;
using GarviVo.Parsers.Information;
using GarviVo.Parsers.Information.Model;
using Service.Export.Model;
using Utilities;
using Utilities.Converts;

namespace Service.Export.ExportService.Android.DataConvert
{
  class ConvertCalendar : ConvertBase
  {
    internal override List<object> ConvertToExportToDeviceModel(List<object> list)
    {
      // An empty or unmatched input still yields a list holding this one empty account.
      var calendarAccountList = new List<IMBCalendarAccount>();
      IMBCalendarAccount calendarAccount = new IMBCalendarAccount();
      calendarAccountList.Add(calendarAccount);
      foreach (object obj in list)
      {
        CalendarDALModel model = obj as CalendarDALModel;
        if ((model) != null)
        {
          calendarAccount.Event.Add(this.CreateToAndroidModel(model));
        }
        else
        {
          // An account already in device form is kept whole rather than merged into the new
          // account.
          IMBCalendarAccount account = obj as IMBCalendarAccount;
          if (account != null)
          {
            calendarAccountList.Add(account);
          }
          else
          {
            CalendarEvent calendarEvent = obj as CalendarEvent;
            if (calendarEvent != null)
            {
              calendarAccount.Event.Add(this.CreateToAndroidModel(calendarEvent));
            }
          }
        }
      }
      return calendarAccountList.OfType<object>().ToList();
    }

    /// <summary>
    /// Database rows already carry their times as numbers and are copied directly. AllDay is an
    /// integer, and any nonzero value means all-day.
    /// </summary>
    private IMBCalendarAccount.Types.Event CreateToAndroidModel(CalendarDALModel model)
    {
      return new IMBCalendarAccount.Types.Event
      {
        EName = model.Summary,
        EDescription = model.Description,
        EStartTime = model.StartTime,
        EEndTime = model.EndTime,
        EAllDay = model.AllDay != 0,
        ELocation = model.Location
      };
    }
    /// <summary>
    /// Parsed events carry DateTime values, which AppleDateTimeToAndroid turns into milliseconds.
    /// </summary>
    private IMBCalendarAccount.Types.Event CreateToAndroidModel(CalendarEvent model)
    {
      return new IMBCalendarAccount.Types.Event
      {
        EName = model.Summary,
        EDescription = model.Description,
        EStartTime = this.AppleDateTimeToAndroid(model.TimeStarted),
        EEndTime = this.AppleDateTimeToAndroid(model.TimeEnded),
        EAllDay = model.AllDay,
        ELocation = model.Location
      };
    }

    /// <summary>
    /// Returns milliseconds since midnight on 1 January of year 0x7B2 (1970), and uses the current
    /// time for any earlier date. For example, one second past that midnight gives 1000.
    /// </summary>
    private long AppleDateTimeToAndroid(DateTime dt)
    {
      var unixEpoch = new DateTime(0x7B2, 1, 1);
      if (dt < unixEpoch)
        return (long)(DateTime.Now - unixEpoch).TotalMilliseconds;
      return (long)(dt - unixEpoch).TotalMilliseconds;
    }

    internal override List<object> ConvertToExportToPCModel(List<object> list)
    {
      var collection = new List<ECalendarModel>();
      foreach (var obj in list)
      {
        IMBCalendarAccount account = obj as IMBCalendarAccount;
        if (account != null)
        {
          var events = account.Event;
          // An account without an event collection is skipped rather than failing.
          if (events == null)
            continue;
          events.ToList().ForEach(p =>
          {
            collection.Add(this.ConvertToPCModel(p));
          });
        }
        else
        {
          var calendar = obj as CalendarDALModel;
          if (calendar != null)
          {
            collection.Add(this.ConvertToPCModel(calendar));
          }
        }
      }
      return collection.OfType<object>().ToList();
    }

    private ECalendarModel ConvertToPCModel(IMBCalendarAccount.Types.Event p)
    {
      var model = new ECalendarModel();
      model.Description = p.EDescription;
      // A zero or negative time leaves the date at its default instead of yielding a date at the
      // epoch.
      if (p.EEndTime > 0)
      {
        model.EndDateTime = p.EEndTime.ConvertDateTimeAuto(1970);
      }
      model.Place = p.ELocation;
      if (p.EStartTime > 0)
      {
        model.StartDateTime = p.EStartTime.ConvertDateTimeAuto(1970);
      }
      model.Title = p.EName;
      return model;
    }

    private ECalendarModel ConvertToPCModel(CalendarDALModel calendar)
    {
      var model = new ECalendarModel();
      model.Description = calendar.Description;
      model.Place = calendar.Location;
      model.Title = calendar.Summary;
      if (calendar.StartTime > 0)
      {
        model.StartDateTime = calendar.StartTime.ConvertDateTimeAuto(1970);
      }
      if (calendar.EndTime > 0)
      {
        model.EndDateTime = calendar.EndTime.ConvertDateTimeAuto(1970);
      }
      return model;
    }
  }
}
