// Stands in for the deleted-record recovery (see DelDataDALBase): no record is recovered.
using System.Collections.Generic;
using DB.AndroidDataBase.Model.InfomationModel;

namespace DB.AndroidDataBase.AndroidDataBaseDAl
{
    /// <summary>
    /// LINE's chats with their deleted messages (LINE's database).
    /// </summary>
    public class LineDBDAL : DelDataDALBase
    {
        public List<LineChatDALModel> LineChatItemList { get; private set; }

        public override void QueryDataBaseDelData()
        {
            LineChatItemList = new List<LineChatDALModel>();
        }
    }
}
