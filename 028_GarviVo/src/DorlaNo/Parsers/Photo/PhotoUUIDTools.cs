/*
 * Copies a device's photo library database into a per-device temp folder and reads asset UUIDs
 * from an open SQLite connection to it. GetDataBaseObject drives the copy: it creates the temp
 * folder, then CopyPhotoDBToTemp first makes a dated copy of the database files on the device
 * through BackupPhotoSqlite and then pulls the main file and, when present, its WAL and SHM files.
 * The local paths sit in instance fields set during the copy and move into the returned
 * DBPathModel only on success, so an instance from getInstence carries them between callers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using IPhoneConnector;
using System.IO;
using ToolsHelper.SysLog;
using System;

namespace DorlaNo.Parsers.Photo
{
    /// <summary>
    /// 原图解析需要的Helper, 获取UUID
    /// </summary>
    public class PhotoUUIDTools
    {
        //单例模式
        private static PhotoUUIDTools _instence;

        private bool _isFreeSpace = true;//获取UUID后是否结束iphone获取DB的线程

        #region 属性

        public bool IsFreeSpace
        {
            get
            {
                return _isFreeSpace;
            }
            set
            {
                _isFreeSpace = value;
            }
        }

        //解析后的asset的UUID
        private List<string> _photoUUID = new List<string>();
        /// <summary>
        /// The setter replaces the whole list. QuickAllPhotosUUIDs assigns a new list rather than
        /// adding to the old one, so references taken earlier keep the previous UUIDs.
        /// </summary>
        public List<string> PhotoUUID
        {
            get
            {
                return _photoUUID;
            }
            set
            {
                _photoUUID = value;
            }
        }
        #endregion

        /// <summary>
        /// Reads the UUID of every photo in the open photo database (ZASSET from iOS 14 on,
        /// ZGENERICASSET before) into PhotoUUID.
        /// </summary>
        public void QuickAllPhotosUUIDs(SQLiteConnection connection, GarviVo.ZenteVan zentevan)
        {
            List<string> uuids = new List<string>();
            // Tables are tried in order, and the first one present wins. The break after reading
            // ends the loop, so a database that has both tables yields only ZASSET rows.
            foreach (string table in new[] { "ZASSET", "ZGENERICASSET" })
            {
                using (SQLiteCommand exists = new SQLiteCommand("select count(*) from sqlite_master where type = 'table' and name = @name", connection))
                {
                    exists.Parameters.AddWithValue("@name", table);
                    // The table name is bound as a parameter for this existence query. A count of
                    // 0 means the table is missing, and the next candidate is tried.
                    if (Convert.ToInt32(exists.ExecuteScalar()) == 0)
                    {
                        continue;
                    }
                }
                // The name is concatenated because SQLite cannot bind identifiers; it comes only
                // from the fixed array above. Rows with a null ZUUID are filtered out, so
                // GetString never reads a null.
                using (SQLiteCommand command = new SQLiteCommand("select ZUUID from " + table + " where ZUUID is not null", connection))
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        uuids.Add(reader.GetString(0));
                    }
                }
                break;
            }
            // If neither table exists, PhotoUUID becomes an empty list instead of keeping its old
            // contents.
            PhotoUUID = uuids;
        }

        #region 获取单例
        /// <summary>
        /// 单例获得
        /// </summary>
        /// <returns></returns>
        public static PhotoUUIDTools getInstence()
        {
            // Creates the instance on the first call and returns the same one afterwards. The
            // paths cached in its fields are therefore shared by every caller of this method.
            if (_instence == null)
            {
                _instence = new PhotoUUIDTools();
                return _instence;
            }
            else
            {
                return _instence;
            }
        }
        #endregion

        #region 提取数据库自身属性

        /// <summary>
        /// Set by CopyPhotoDBToTemp on each call and copied into the DBPathModel by
        /// GetDataBaseObject after a successful copy. The next call overwrites them.
        /// </summary>
        private string localDBPath;
        private string localDBPathWal;
        private string localDBPathShm;
        private SQLiteConnection _photoDBConnection;


        public string PhotoDBPath
        {
            get { return _photoDBPath; }
            set { _photoDBPath = value; }
        }
        private string _photoDBPath = "";


        #endregion


        /// <summary>
        /// 获取备份数据库操作的所有路径
        /// </summary>
        /// <param name="zentevan"></param>
        /// <returns></returns>
        public DBPathModel GetDataBaseObject(GarviVo.ZenteVan zentevan)
        {
            string deviceID = zentevan.DeviceInfo.SerialNumber;
            // The serial number names the temp subfolder. Without it no paths can be built, so
            // null is returned before anything is copied.
            if (string.IsNullOrEmpty(deviceID))
                return null;

            DBPathModel dbPathItem = new DBPathModel();

            // This must run before the copy, because GetLocalPath reads TempFolderPath. If folder
            // creation failed, the path stays empty and GetLocalPath returns empty strings for all
            // three files.
            CreatePhotoDataTempForder(dbPathItem, deviceID);

            bool isLocaldbSuccess = CopyPhotoDBToTemp(zentevan, dbPathItem);//备份手机数据库内容到本地

            // On failure the model is dropped and null is returned, even though the temp folder
            // may already exist.
            if (isLocaldbSuccess)
            {
                dbPathItem.LocalDBPath = localDBPath;
                dbPathItem.LocalDBWalPath = localDBPathWal;
                dbPathItem.LocalDBShmPath = localDBPathShm;
                return dbPathItem;
            }
            else
            {
                return null;
            }

        }

        #region 拷贝Photo.db相关

        /// <summary>
        /// 获得本地对应的地址
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private string GetLocalPath(string name, DBPathModel dbPathItem)
        {
            // A null model or an empty temp folder gives an empty string, which is returned as the
            // path without any file check.
            string path = dbPathItem != null ? dbPathItem.TempFolderPath : "";

            if (string.IsNullOrEmpty(path))
                return "";

            string localpath = System.IO.Path.Combine(path, name);

            // Any file left from an earlier copy at this path is removed before the new copy. A
            // failed delete is swallowed and the old file stays.
            if (File.Exists(localpath))
            {
                try
                {
                    File.Delete(localpath);
                }
                catch
                {
                }
            }

            return localpath;
        }

        /// <summary>
        /// Copy数据库文件到本地
        /// </summary>
        /// <param name="zentevan"></param>
        /// <param name="dbPathItem"></param>
        /// <returns></returns>
        private bool CopyPhotoDBToTemp(GarviVo.ZenteVan zentevan, DBPathModel dbPathItem)
        {
            bool result = false;
            string serialnumber = zentevan.DeviceInfo.SerialNumber;

            #region 备份设备数据库地址获取
            localDBPath = GetLocalPath("Photos.sqlite", dbPathItem);
            localDBPathWal = GetLocalPath("Photos.sqlite-wal", dbPathItem);
            localDBPathShm = GetLocalPath("Photos.sqlite-shm", dbPathItem);
            string backupfileOldPath = "/PhotoData/Photos.sqlite";
            string backupWalPath = "/PhotoData/Photos.sqlite-wal";
            string backupShmPath = "/PhotoData/Photos.sqlite-shm";
            #endregion

            #region 开始拷贝
            // Everything depends on the main database. If it is missing on the device, only an
            // info line is logged and false is returned.
            if (zentevan.FileSystem.FileExists(backupfileOldPath))
            {
                IPhoneConnector.IPhone iphone = zentevan.iPhoneObject;

                IPhoneFileInfo backupfileInfo = iphone.GetFileInfo(backupfileOldPath);//检查备份数据库文件是否存在
                IPhoneFileInfo walFileInfo = iphone.GetFileInfo(backupfileOldPath);
                IPhoneFileInfo shmFileInfo = iphone.GetFileInfo(backupfileOldPath);

                // Any null file info ends the copy with false before the on-device backup runs.
                if (backupfileInfo == null || walFileInfo == null || shmFileInfo == null)
                {
                    return false;
                }

                long backupSize = backupfileInfo.Size;
                long walSize = walFileInfo.Size;
                long shmSize = shmFileInfo.Size;

                //备份数据库
                BackupPhotoSqlite(iphone);

                // The on-device backup just above runs outside this try, so an exception from it
                // leaves the method instead of becoming false.
                try
                {
                    iphone.CopyFileFromDevice(backupfileOldPath, localDBPath);
                    // After the device copy, the local file is also passed to
                    // BackupDataBaseToFolder under the PhotoLibrary name. A failure in either call
                    // marks the whole copy as failed.
                    ToolsHelper.Tool.Tools.BackupDataBaseToFolder(localDBPath, "Photos.sqlite", "PhotoLibrary");
                    result = true;
                }
                catch (Exception ex)
                {
                    result = false;
                    ToolsHelper.SysLog.LogMessager.WriteDebug(string.Format("copy {0} PhotoDB File from Device error!---StackTrace:{1}---Message:{2}",
                        serialnumber, ex.StackTrace, ex.Message));
                }

                // WAL and SHM are attempted only after the main file has been copied. A missing
                // one is only logged and leaves result true.
                if (result)
                {
                    if (iphone.ItemExists(backupWalPath))
                    {
                        try
                        {
                            iphone.CopyFileFromDevice(backupWalPath, localDBPathWal);
                            ToolsHelper.Tool.Tools.BackupDataBaseToFolder(localDBPathWal, "Photos.sqlite-wal", "PhotoLibrary");
                            result = true;
                        }
                        catch (Exception ex)
                        {
                            result = false;
                            ToolsHelper.SysLog.LogMessager.WriteDebug(string.Format("copy {0} PhotoDB WAL File from Device error!---StackTrace:{1}---Message:{2}",
                                serialnumber, ex.StackTrace, ex.Message));
                        }
                    }
                    else
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("{0}: DataBase Path \"{1}\" Is Not Exist!", serialnumber,
                                                                           backupWalPath));
                    }


                    // The SHM copy is tried even when the WAL copy failed, and its success does
                    // not set result back to true. A failure copying either side file therefore
                    // makes the method return false.
                    if (iphone.ItemExists(backupShmPath))
                    {
                        try
                        {
                            iphone.CopyFileFromDevice(backupShmPath, localDBPathShm);
                            ToolsHelper.Tool.Tools.BackupDataBaseToFolder(localDBPathShm, "Photos.sqlite-shm", "PhotoLibrary");
                        }
                        catch (Exception ex)
                        {
                            result = false;
                            ToolsHelper.SysLog.LogMessager.WriteDebug(string.Format("copy {0} PhotoDB SHM File from Device error!---StackTrace:{1}---Message:{2}",
                                serialnumber, ex.StackTrace, ex.Message));
                        }
                    }
                    else
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("{0}: DataBase Path \"{1}\" Is Not Exist!", serialnumber,
                                                                           backupShmPath));
                    }
                }
            }
            else
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("DataBase Path:{0} Is Not Exist!", backupfileOldPath));
            }
            #endregion

            return result;
        }
        #endregion
        
        #region 备份数据库文件（备份原版本的数据库文件到新版本文件）
        /// <summary>
        /// 原图备份数据库(原图数据库不被Iphone, Ipad等使用)
        /// </summary>
        /// <param name="iphone"></param>
        private void BackupPhotoSqlite(IPhoneConnector.IPhone iphone)
        {
            // On-device layout is BackupDatabse/<local date as yyyyMMdd>/<slot>/, holding copies
            // of the three database files.
            string backupPath = @"/PhotoData/BackupDatabse";//原图文件备份
            //获得备份路径
            if (!iphone.ItemExists(backupPath))
            {
                iphone.CreateDirectory(backupPath);
            }
            //获得当天日期路径
            string backupTodayPath = backupPath + "/" + DateTime.Now.ToString("yyyyMMdd");
            if (!iphone.ItemExists(backupTodayPath))
            {
                iphone.CreateDirectory(backupTodayPath);
            }

            //获取备份6份Photo数据库
            string backupMaxPath = "";
            int maxContainerIndex = 0;
            // Picks the first free slot counting from 0 and creates it; e.g. with 0 and 1 present,
            // slot 2 is created and used. When slots 0 to 5 all exist, the loop stops at slot 5
            // because 5 > 4, and the copies go into that existing folder again.
            while (true)
            {
                backupMaxPath = backupTodayPath + "/" + maxContainerIndex.ToString();
                if (!iphone.ItemExists(backupMaxPath))
                {
                    iphone.CreateDirectory(backupMaxPath);
                    break;
                }
                else
                {
                    if (maxContainerIndex > 4)
                    {
                        break;
                    }
                    maxContainerIndex++;
                }
            }
            if (string.IsNullOrEmpty(backupMaxPath))
            {
                return;
            }

            string sqlitePath = @"/PhotoData/Photos.sqlite";
            string walPath = @"/PhotoData/Photos.sqlite-wal";
            string shmPath = @"/PhotoData/Photos.sqlite-shm";

            //备份数据库
            if (iphone.ItemExists(sqlitePath))
            {
                string sqliteDestionPath = backupMaxPath + "/" + "Photos.sqlite";
                iphone.CopyFile(sqlitePath, sqliteDestionPath);
            }

            if (iphone.ItemExists(walPath))
            {
                string walDestionPath = backupMaxPath + "/" + "Photos.sqlite-wal";
                iphone.CopyFile(walPath, walDestionPath);
            }

            if (iphone.ItemExists(shmPath))
            {
                string shmDestionPath = backupMaxPath + "/" + "Photos.sqlite-shm";
                iphone.CopyFile(shmPath, shmDestionPath);
            }
        }
        #endregion

        #region 新建原图数据库临时存放文件夹
        /// <summary>
        /// 创建原图数据库暂时存放目录
        /// </summary>
        /// <param name="serialNumber"></param>
        private void CreatePhotoDataTempForder(DBPathModel dbPathItem, string serialNumber)
        {
            // Without a serial number TempFolderPath keeps its prior value, which for a new
            // DBPathModel is an empty string.
            if (string.IsNullOrEmpty(serialNumber))
            {
                return;
            }

            try
            {
                string path = Path.GetTempPath();
                // Temp folder layout: <temp>/calriVio/AnyDroid/<serial>.
                path = Path.Combine(path, "calriVio");
                // Each level is created only if it is absent, so repeated calls reuse the same
                // per-device folder.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                path = Path.Combine(path, "AnyDroid");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                if (!string.IsNullOrEmpty(serialNumber))
                {
                    path = Path.Combine(path, serialNumber);
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
                dbPathItem.TempFolderPath = path;
            }
            catch (Exception ex)
            {
                // A failure leaves TempFolderPath unchanged, and the caller is not told. Later
                // path building then falls back to empty strings.
                LogMessager.Write("Create PhotoData TempPath Error:" + ex.Message + "\n" + ex.StackTrace,
                                  LogMessager.LogMessageType.Error);
            }
        }
        #endregion

    }

}
