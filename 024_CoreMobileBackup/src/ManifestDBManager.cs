/*
 * Picks the reader for a backup's manifest database. GetManifestDBContext asks
 * ManifestBase.IsNewManifestDB which format the folder holds. It then builds a ManifestDB or
 * ManifestMBDB over the file name that check reports and gives it the caller's plist formatting
 * callback. The manager keeps no per-backup state; Instance only supplies one shared object.
 */
using Core.MobileBackup.Manifest;
using System;
using System.IO;

namespace Core.MobileBackup
{
    /// <summary>
    /// Manifest 数据管理器
    /// </summary>
    public class ManifestDBManager
    {
        #region 变量

        private static ManifestDBManager _instance = null;

        #endregion

        #region 构造函数

        private ManifestDBManager()
        {
        }

        #endregion

        #region 属性

        public static ManifestDBManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new ManifestDBManager();
                        }
                    }
                }

                return _instance;
            }
        }

        #endregion

        #region 方法

        public ManifestBase GetManifestDBContext(string backupPath, Func<bool,byte[],byte[]> FormatPlistCallBack)
        {
            // A missing or empty path gives null, the same result as a folder whose database
            // format can't be determined.
            if (string.IsNullOrEmpty(backupPath)||!Directory.Exists(backupPath))
            {
                return null;
            }

            ManifestBase re;
            string fileName;
            // A result of true selects ManifestDB and false selects ManifestMBDB; null returns
            // null.
            bool? isNew = ManifestBase.IsNewManifestDB(backupPath,out fileName);
            if (isNew == true)
            {
                re = new ManifestDB(fileName);
            }
            else if (isNew == false)
            {
                re = new ManifestMBDB(fileName);
            }
            else
            {
                return null;
            }
            // The callback is stored on the returned object, not on the manager, so each context
            // keeps the callback it was built with.
            re.FormatPlistCallBack = FormatPlistCallBack;

            return re;
        }

        #endregion

        #region 静态方法

        #endregion

        #region 匿名对象

        private static object _lockInit = new object();

        #endregion
    }
}
