// Stands in for the deleted-record recovery (see DelDataDALBase): no record is recovered.
using System.Collections.Generic;
using DB.AndroidDataBase.Model.InfomationModel;

namespace DB.AndroidDataBase.AndroidDataBaseDAl
{
    /// <summary>
    /// The deleted text messages, a chat each (the messages database).
    /// </summary>
    public class SMSDBDAL : DelDataDALBase
    {
        public List<SMSChatDALModel> SMSDelItemList { get; private set; }

        public override void QueryDataBaseDelData()
        {
            SMSDelItemList = new List<SMSChatDALModel>();
        }
    }
}
