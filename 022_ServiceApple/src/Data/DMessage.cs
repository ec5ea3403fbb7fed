/*
 * Reads SMS chats from the device's local backup database. A null result means no backup path is
 * known or the database could not be opened.
 */
using SqliteDAO.DeviceData;
using System.Collections.Generic;
using IModel = SqliteDAO.Model.SMSChatModel;

namespace Service.Apple.Data
{
    class DMessage : DBase<IModel>
    {
        protected override List<IModel> OnLoadData()
        {
            List<IModel> datas = null;
            if (string.IsNullOrEmpty(BackupPath))
            {
                return datas;
            }
            SMSDataDAL dataDal = new SMSDataDAL(iOSVersion, BackupPath);
            // DeleteTempFolder runs on every load before InitNormalDataBase, including loads that
            // then fail to open the database.
            dataDal.DeleteTempFolder();
            if (!dataDal.InitNormalDataBase(BackupPath))
            {
                return datas;
            }
            datas = new List<IModel>();
            dataDal.QueryDataBaseData();
            if (dataDal.SMSItemList != null)
                datas.AddRange(dataDal.SMSItemList);
            return datas;
        }
    }
}
