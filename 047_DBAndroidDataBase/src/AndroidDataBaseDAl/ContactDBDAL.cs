// Stands in for the deleted-record recovery (see DelDataDALBase): no record is recovered.
using System.Collections.Generic;
using DB.AndroidDataBase.Model.InfomationModel;

namespace DB.AndroidDataBase.AndroidDataBaseDAl
{
    /// <summary>
    /// The deleted contacts (the contacts database).
    /// </summary>
    public class ContactDBDAL : DelDataDALBase
    {
        public List<ContactDALModel> ContactDelItemList { get; private set; }

        public override void QueryDataBaseDelData()
        {
            ContactDelItemList = new List<ContactDALModel>();
        }
    }
}
