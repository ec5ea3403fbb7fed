/*
 * Groups a contact name with its list of call records for export; the constructor starts Records
 * as an empty list, so it is non-null unless reassigned.
 */
using System.Collections.Generic;
using Service.Export.Model;
using Service.Export.Model.SocailModel;

namespace Service.Export.Model
{
    public class ECallLogModel : EModelBase
    {
        public string Name
        {
            get;
            set;
        }
        /// <summary>
        /// 通话记录
        /// </summary>
        public List<ECallHistory> Records { get; set; }

        public ECallLogModel()
        {
            Records = new List<ECallHistory>();
        }
    }
}
