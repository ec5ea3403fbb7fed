using System.Collections.Generic;
using Project.DB.DataAccessBase.Database;
using Project.DB.WhatsApp.AndroidEntity;

namespace Project.DB.WhatsApp
{
    /// <summary>
    /// Reads the Android phone's WhatsApp contact database (wa.db).
    /// </summary>
    public class AndroidWADb : DbContext
    {
        public AndroidWADb(string dbPath) : base(dbPath, true)
        {
        }

        public List<wa_contacts> GetWa_Contacts()
        {
            return Db.Queryable<wa_contacts>().ToList();
        }
    }
}
