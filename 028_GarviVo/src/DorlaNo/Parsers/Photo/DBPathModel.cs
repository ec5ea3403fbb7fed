/*
 * Holds the file paths used when the photo database is copied off a device: the temp folder, the
 * local copies of the main database and its WAL and SHM files, and two further WAL and SHM paths.
 * GetDataBaseObject sets TempFolderPath first and sets the three local copy paths only after a
 * successful copy.
 */
namespace DorlaNo.Parsers.Photo
{
    /// <summary>
    /// 用于拷贝DB时需要的路径
    /// </summary>
    public class DBPathModel
    {
        #region 数据库存路径相关属性

        /// <summary>
        /// Wal文件的备份地址
        /// </summary>
        private string _localDBWalPath;
        /// <summary>
        /// Backed by _localDBPath, which starts as an empty string, while the WAL and SHM paths
        /// start as null. Check these with string.IsNullOrEmpty rather than comparing against one
        /// of the two.
        /// </summary>
        public string LocalDBPath
        {
            get { return _localDBPath; }
            set { _localDBPath = value; }
        }

        public string LocalDBWalPath
        {
            get { return _localDBWalPath; }
            set { _localDBWalPath = value; }
        }

        /// <summary>
        /// Shm文件的备份地址
        /// </summary>
        private string _localDBShmPath;

        public string LocalDBShmPath
        {
            get { return _localDBShmPath; }
            set { _localDBShmPath = value; }
        }

        /// <summary>
        /// 传输到设备的数据库包相关地址
        /// </summary>
        private string _updateLocalDBWalPath;
        public string UpdateLocalDBWalPath
        {
            get { return _updateLocalDBWalPath; }
            set { _updateLocalDBWalPath = value; }
        }
        private string _updateLocalDBShmPath;
        public string UpdateLocalDBShmPath
        {
            get { return _updateLocalDBShmPath; }
            set { _updateLocalDBShmPath = value; }
        }

        /// <summary>
        /// 数据库存放备份路径
        /// </summary>
        private string _tempFolderPath = "";
        /// <summary>
        /// Starts as an empty string. It stays empty when folder creation fails, and GetLocalPath
        /// then returns empty paths.
        /// </summary>
        public string TempFolderPath
        {
            get { return _tempFolderPath; }
            set { _tempFolderPath = value; }
        }
        /// <summary>
        /// 数据库文件的备份地址
        /// </summary>
        private string _localDBPath = "";
        public DBPathModel() { }
        #endregion
    }
}
