using System.Collections.Concurrent;
using SqliteDAO.Interface;

namespace SqliteDAO.Workspace
{
    /// <summary>
    /// One per process: the database file last found in a backup for each kind of data.
    /// </summary>
    public class DataCachesSingle
    {
        private static readonly DataCachesSingle _instance = new DataCachesSingle();

        private readonly ConcurrentDictionary<DBTypeEnum, string> _dataBasePaths = new ConcurrentDictionary<DBTypeEnum, string>();

        private DataCachesSingle()
        {
        }

        public static DataCachesSingle CreateInstence()
        {
            return _instance;
        }

        /// <summary>
        /// A later path for the same kind replaces the earlier one.
        /// </summary>
        public void AddDataBasePathToCaches(DBTypeEnum dbType, string dbPath)
        {
            _dataBasePaths[dbType] = dbPath;
        }
    }
}
