/*
 * Reads call history from the device's local backup database, located through BackupPath, rather
 * than from the live device.
 */
using System.Collections.Generic;
using IModel = SqliteDAO.Model.CallHistoryModel;
using SqliteDAO.DeviceData;

namespace Service.Apple.Data
{
    class DCallHistory : DBase<IModel>
    {
        protected override List<IModel> OnLoadData()
        {
            List<IModel> datas = null;
            // Returns null rather than an empty list when no backup path is known or the database
            // cannot be opened, so callers cannot tell this apart from a failed load.
            if (string.IsNullOrEmpty(BackupPath))
            {
                return datas;
            }
            // Receives iOSVersion, which is 1.0.0 when the device version cannot be parsed.
            CallHistoryDataDAL dataDal = new CallHistoryDataDAL(iOSVersion);
            if (!dataDal.InitNormalDataBase(BackupPath))
            {
                return datas;
            }
            datas = new List<IModel>();
            dataDal.QueryDataBaseData();
            if (dataDal.CallHistoryList != null)
                datas.AddRange(dataDal.CallHistoryList);
            return datas;
        }
    }
}
