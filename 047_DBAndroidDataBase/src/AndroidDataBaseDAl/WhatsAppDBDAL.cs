// Stands in for the deleted-record recovery (see DelDataDALBase): no record is recovered.
using System.Collections.Generic;
using DB.AndroidDataBase.Model.InfomationModel;

namespace DB.AndroidDataBase.AndroidDataBaseDAl
{
    /// <summary>
    /// WhatsApp's chats with their deleted messages (WhatsApp's message store).
    /// </summary>
    public class WhatsAppDBDAL : DelDataDALBase
    {
        public List<WAChatDALModel> WAChatItemList { get; private set; }

        public override void QueryDataBaseDelData()
        {
            WAChatItemList = new List<WAChatDALModel>();
        }
    }
}
