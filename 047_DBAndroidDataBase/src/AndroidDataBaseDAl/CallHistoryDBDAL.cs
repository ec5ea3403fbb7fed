// Stands in for the deleted-record recovery (see DelDataDALBase): no record is recovered.
using System.Collections.Generic;
using DB.AndroidDataBase.Model.InfomationModel;

namespace DB.AndroidDataBase.AndroidDataBaseDAl
{
    /// <summary>
    /// The deleted calls (the call log database).
    /// </summary>
    public class CallHistoryDBDAL : DelDataDALBase
    {
        public List<CallHistoryDALModel> CallHistoryDelItemList { get; private set; }

        public override void QueryDataBaseDelData()
        {
            CallHistoryDelItemList = new List<CallHistoryDALModel>();
        }
    }
}
