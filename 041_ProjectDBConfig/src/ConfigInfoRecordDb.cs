using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Project.DB.Config.Model;
using Project.DB.DataAccessBase.Database;

namespace Project.DB.Config
{
    /// <summary>
    /// The registration record: activated order lines and device uses waiting to be reported.
    /// Order ids are passed as stored (encrypted).
    /// </summary>
    public class ConfigInfoRecordDb : DbContext
    {
        public ConfigInfoRecordDb(string dbPath) : base(dbPath, true)
        {
        }

        public int InsertOrderInfo(MainConfigInfo info)
        {
            return Insert(info);
        }

        public List<MainConfigInfo> GetConfigInfo()
        {
            return Select<MainConfigInfo>();
        }

        public List<MainConfigInfo> GetConfigInfo(Expression<Func<MainConfigInfo, bool>> where)
        {
            return Select<MainConfigInfo>().Where(where.Compile()).ToList();
        }

        /// <summary>
        /// Writes the columns the model holds (not null) over the line with the same id.
        /// </summary>
        public int UpdateOrderColumeInfo(MainConfigInfo info)
        {
            return Update(info, nameof(MainConfigInfo.id));
        }

        public int RemoveOrderInfo(string orderID)
        {
            return Delete<MainConfigInfo>(nameof(MainConfigInfo.Order_Id), orderID);
        }

        /// <summary>
        /// Removes the feature rows that come from the order.
        /// </summary>
        public int DeleteProductTable(string orderID)
        {
            return CheckTable(typeof(ProductConifginfo)) ? Delete<ProductConifginfo>(nameof(ProductConifginfo.OrderID), orderID) : 0;
        }

        public int InsertCommitTable(CommitDevice commitDevice)
        {
            return Insert(commitDevice);
        }

        public List<CommitDevice> GetCommitDevices()
        {
            return Select<CommitDevice>();
        }

        /// <summary>
        /// Removes the waiting device uses of the entry's order.
        /// </summary>
        public int RemoveCommitTable(CommitDevice commitDevice)
        {
            return Delete<CommitDevice>(nameof(CommitDevice.OrderID), commitDevice.OrderID);
        }
    }
}
