/*
 * A calendar query over a database path, with an iOS version string kept beside it.
 */
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Interface
{
    public interface IBackupCalendar:ICalendarBase
    {
        string databasePath { get; set; }
        string iosVersion { get; set; }
    }
}
