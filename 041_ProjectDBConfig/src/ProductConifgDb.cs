using System.Collections.Generic;
using Project.DB.Config.Model;
using Project.DB.DataAccessBase.Database;

namespace Project.DB.Config
{
    /// <summary>
    /// The feature table of the registration record: one row per feature code.
    /// </summary>
    public class ProductConifgDb : DbContext
    {
        public ProductConifgDb(string dbPath) : base(dbPath, true)
        {
        }

        public List<ProductConifginfo> GetConfigInfo()
        {
            return Select<ProductConifginfo>();
        }

        public bool InsertOrderInfo(ProductConifginfo info)
        {
            return Insert(info) == 1;
        }

        /// <summary>
        /// Writes the row's values (those not null) over the row of the same feature code.
        /// </summary>
        public int UpdateOrderInfo(ProductConifginfo info)
        {
            return Update(info, nameof(ProductConifginfo.CurrentFeatrue));
        }

        public int DeleteProduct(int productID)
        {
            return Delete<ProductConifginfo>(nameof(ProductConifginfo.productID), productID);
        }
    }
}
