// Stands in for the deleted-record recovery (see DelDataDALBase): no record is recovered.
using System.Collections.Generic;
using DB.AndroidDataBase.Model.InfomationModel;

namespace DB.AndroidDataBase.AndroidDataBaseDAl
{
    /// <summary>
    /// The deleted calendar events (the calendar database).
    /// </summary>
    public class CalendarDBDAL : DelDataDALBase
    {
        public List<CalendarDALModel> CalendarDelItemList { get; private set; }

        public override void QueryDataBaseDelData()
        {
            CalendarDelItemList = new List<CalendarDALModel>();
        }
    }
}
