using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviVo.Parsers.iTunesDB;
using System.Data.SQLite;
using GarviVo.Entity;
using ToolsHelper.SysLog;
using System.Security.Cryptography;
using ToolsHelper.Tool;
using System.Threading;

namespace GarviVo.Util
{
    /// <summary>
    /// 获取设备上的指定的数据库文件
    /// </summary>
    public class ExtractDeviceDBFiles
    {
        /// <summary>
        /// Process-wide flag shared by every device; the last MediaLibrary extraction on any device
        /// sets it, so with several devices attached it reflects only the most recent one.
        /// </summary>
        private static bool _isMediaLibraryExist = true;
        /// <summary>
        /// 本机是否拥有MediaLibrary数据库
        /// </summary>
        public static bool IsMediaLibraryExist
        {
            get { return ExtractDeviceDBFiles._isMediaLibraryExist; }
            set { ExtractDeviceDBFiles._isMediaLibraryExist = value; }
        }


        /// <summary>
        /// Keyed by device serial number; StartExtract inserts or overwrites the entry, so one
        /// serial never appears twice.
        /// </summary>
        private static Dictionary<string, bool> _isDeviceMediaLibraryExist = new Dictionary<string, bool>();
        /// <summary>
        /// 每个Device是否有MedialLibrary
        /// </summary>
        public static Dictionary<string, bool> IsDeviceMediaLibraryExist
        {
            get { return ExtractDeviceDBFiles._isDeviceMediaLibraryExist; }
            set { ExtractDeviceDBFiles._isDeviceMediaLibraryExist = value; }
        }

        private ZenteVan _zentevan = null;

        private string _deviceName = "";

        /// <summary>
        /// DataBase File PathInfo
        /// FilePath,SavePath
        /// </summary>
        private Dictionary<string, string> DBPaths = new Dictionary<string, string>();

        private ExtractType _extractType = ExtractType.MediaLibrary;

        private string _tempFolder = "";

        /// <summary>
        /// 已获取的数据库文本路径
        /// </summary>
        public string NativeDbPath
        {
            get; set;
        }
        

        /// <summary>
        /// 
        /// </summary>
        /// <param name="zentevan"></param>
        /// <param name="extractType">需要获取的数据库类型</param>
        public ExtractDeviceDBFiles(ZenteVan zentevan, ExtractType extractType)
        {
            this._zentevan = zentevan;
            this._extractType = extractType;
            CreateLocalTempFolder();
        }
        /// <summary>
        /// 
        /// </summary>
        public void GetDBFilePath()
        {
            // Clearing first keeps a second call from throwing on duplicate keys when Add runs
            // again.
            if (DBPaths.Count > 0)
            {
                DBPaths.Clear();
            }
            switch (_extractType)
            {
                case ExtractType.MediaLibrary:
                    // The main database must be added first, because StartExtract checks only the
                    // first key for existence and takes the first value as NativeDbPath.
                    DBPaths.Add(@"/iTunes_Control/iTunes/MediaLibrary.sqlitedb", "");
                    DBPaths.Add(@"/iTunes_Control/iTunes/MediaLibrary.sqlitedb-shm", "");
                    DBPaths.Add(@"/iTunes_Control/iTunes/MediaLibrary.sqlitedb-wal", "");
                    break;
                case ExtractType.Books:
                    DBPaths.Add(@"/Books/Photos.sqlite", "");
                    DBPaths.Add(@"/Books/Photos.sqlite-shm", "");
                    DBPaths.Add(@"/Books/Photos.sqlite-wal", "");
                    break;
                case ExtractType.PhotoData:
                    DBPaths.Add(@"/PhotoData/Photos.sqlite", "");
                    DBPaths.Add(@"/PhotoData/Photos.sqlite-shm", "");
                    DBPaths.Add(@"/PhotoData/Photos.sqlite-wal", "");
                    break;
                // iTunesCDB adds no paths, so StartExtract returns early on the empty key list.
                case ExtractType.iTunesCDB:
                    break;
            }
        }

        /// <summary>
        /// 开始获取数据库
        /// 存储db，分别将Source db和wal db 存储到本机中对应的均属与该Device的临时文件夹中
        /// </summary>
        public void StartExtract()
        {
            if (this._zentevan == null)
            {
                return;
            }

            // 我们将包含数据库路径的这个属性清空
            // 确保在读出数据库失败时不至于影响其他应用程序
            this._zentevan.MediaDBPath = null;
            // MediaDBPath is cleared before the extract so that callers see null or empty, not a
            // stale path, if extraction returns early or fails.
            GetDBFilePath();

            if (this.DBPaths == null || this.DBPaths.Count == 0)
            {
                return;
            }
            _deviceName = _zentevan.DeviceInfo.DeviceName;
            // Only the main database is checked; the -shm and -wal files may be missing, and the
            // copy loop skips any that are.
            string checkItem = this.DBPaths.Keys.ToList().First();
            if (!CheckDeviceDBFile(checkItem))//DBPath is Devie Path
            {
                //在Ios8系统中第一次没有mediaLibrary.sqlitedb，需要出厂重置
                if (_extractType == ExtractType.MediaLibrary)
                {
                    LogMessager.WriteInfo("Device Name:"+this._deviceName+", MediaLibrary.sqlitedb not exist");
                    //如果没有拿到MedialibraryDataBase，则不继续执行结果
                    ExtractDeviceDBFiles.IsMediaLibraryExist = false;
                    if (!ExtractDeviceDBFiles.IsDeviceMediaLibraryExist.ContainsKey(this._zentevan.DeviceInfo.SerialNumber))
                    {
                        ExtractDeviceDBFiles.IsDeviceMediaLibraryExist.Add(this._zentevan.DeviceInfo.SerialNumber, false);
                    }
                    else
                    {
                        ExtractDeviceDBFiles.IsDeviceMediaLibraryExist[this._zentevan.DeviceInfo.SerialNumber] = false;
                    }
                }
                return;
            }
            // Recorded only after the main database is confirmed present on the device; the other
            // types never touch these flags.
            if (_extractType == ExtractType.MediaLibrary)
            {
                ExtractDeviceDBFiles.IsMediaLibraryExist = true;
                if (!ExtractDeviceDBFiles.IsDeviceMediaLibraryExist.ContainsKey(this._zentevan.DeviceInfo.SerialNumber))
                {
                    ExtractDeviceDBFiles.IsDeviceMediaLibraryExist.Add(this._zentevan.DeviceInfo.SerialNumber, true);
                }
                else
                {
                    ExtractDeviceDBFiles.IsDeviceMediaLibraryExist[this._zentevan.DeviceInfo.SerialNumber] = true;
                } 
            }
            // This may move the copies into a numbered subfolder, so DBPaths values must be read
            // only after it returns.
            CopyFilesToTempFolder(this._tempFolder);
            if(this.DBPaths.Values!=null)
            {
                List<string> dbLists = this.DBPaths.Values.ToList();
                if (dbLists != null && dbLists.Count > 0)
                {
                    this.NativeDbPath = dbLists.First();

                    var inf = new FileInfo(this.NativeDbPath);
                    // A missing or zero-length local copy counts as no database, and NativeDbPath
                    // becomes empty, which OpenDataBase treats as failure.
                    if (!inf.Exists || inf.Length == 0)
                    {
                        //如果已经拷贝出来的数据库，大小为0，则数据库不存在;
                        this.NativeDbPath = "";
                    }
                }
                // The backup runs on its own thread and is not awaited, so the temp files may be
                // deleted or replaced by a later extract while it is still reading them.
                BackupDataBaseToFolder(dbLists);
            }
            
            // Only MediaLibrary publishes its path on the device object; other types expose it
            // through NativeDbPath alone.
            if(_extractType == ExtractType.MediaLibrary)
                _zentevan.MediaDBPath = this.NativeDbPath;
        }

        /// <summary>
        /// DataBase Backup to Local Folder
        /// </summary>
        /// <param name="dbLists"></param>
        private void BackupDataBaseToFolder(List<string> dbLists)
        {
            //Backup 
            if (dbLists != null && dbLists.Count > 0)
            {
                // Exceptions are caught inside the thread, because an unhandled exception on a
                // background thread would end the process.
                Thread backupThread = new Thread(() => {
                    try
                    {
                        for (int i = 0; i < dbLists.Count; i++)
                        {
                            // Entries that yield no folder name are skipped silently and are not
                            // backed up.
                            string serialNumber = Tools.TryGetFolderName(dbLists[i]);
                            if (!string.IsNullOrEmpty(serialNumber))
                            {
                                Tools.BackupDataBaseToFolder(dbLists[i], serialNumber, _extractType.ToString());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Backup database to local folder exception:" + ex.Message);
                    }
                });
                backupThread.Name = "BackupDBThread";
                backupThread.Start();
            }
        }

        /// <summary>
        /// Check whether the device file exists 
        /// </summary>
        /// <returns></returns>
        private bool CheckDeviceDBFile(string Path)
        {
            bool exists = false;
            if (this._zentevan.FileSystem.FileExists(Path))
            {
                LogMessager.WriteInfo("Check device data base result :true - path: "+Path);
                exists = true;
                //存在，则继续
            }
            else
            {
                LogMessager.WriteInfo("Check device data base result :false - path: "+Path);
                exists = false;
            }
            LogMessager.WriteInfo("Check "+this._extractType.ToString()+" status:"+exists.ToString());
            return exists;
        }

        private void CreateLocalTempFolder()
        {
            // Layout is <session temp>/DataBase/<serial>, so each device gets its own copy folder
            // and devices do not overwrite each other's files.
            this._tempFolder = this._zentevan.Session.TempFilesPath;
            this._tempFolder = Path.Combine(this._tempFolder, "DataBase");
            this._tempFolder = Path.Combine(this._tempFolder, this._zentevan.DeviceInfo.SerialNumber);

            if (!Directory.Exists(this._tempFolder))
            {
                Directory.CreateDirectory(this._tempFolder);
            }
        }

        private void CopyFilesToTempFolder(string folderPath)
        {
            // Local file names repeat on every run, so the old copies must be deleted first; a
            // copy onto a file still locked from the last run would fail.
            bool success = true;
            //获取出来的临时文件夹下的文件，共用相同的文件名，
            //每次调用方法之前必须先删除文件，
            //返回是否删除成功，否则会出现拷贝错误
            Dictionary<string, string> dicNewDB = new Dictionary<string, string>();
            //解决没有文件的情况下同样会返回删除成功的情况:检查并且重新生产ＤＢ信息
            foreach (KeyValuePair<string, string> item in DBPaths)
            {
                string fileName = Path.GetFileName(item.Key);
                string filePath = Path.Combine(folderPath, fileName);

                success = DeleteTempFile(filePath);
                if (!success)
                {
                    // One failed delete, for example a file still held open, drops the whole set
                    // into a fresh subfolder so that all three files end up together.
                    break;
                }
                else
                {
                    if (this.DBPaths.ContainsKey(item.Key))
                    {
                        // dicNewDB holds only the entries processed before any failure, but the
                        // retry rebuilds it from the new folder.
                        dicNewDB.Add(item.Key, filePath);
                    }
                }
            }

            if (success)
            {
                this.DBPaths = dicNewDB;
                try
                {
                    // 分别拷贝数据库文件和日志文件
                    foreach (KeyValuePair<string, string> item in this.DBPaths)
                    {
                        // Missing -shm or -wal files are normal and are skipped; the value still
                        // points at a path that does not exist.
                        if (this._zentevan.FileSystem.FileExists(item.Key))
                        {
                            this._zentevan.FileSystem.CopyFileFromDevice(item.Key, item.Value);
                        }
                    }
                }
                catch (IOException ex)
                {
                    LogMessager.WriteInfo("copy mediaLibrary to temp folder fail Message:" + ex.Message);
                }
            }
            else
            {
                //递归方法：如果发现没有删除问题，则重新拷贝数据库到本地文件夹
                try
                {
                    // The retry goes one level deeper each time a delete fails; there is no depth
                    // limit, so it recurses for as long as deletes keep failing.
                    long folderNum = GetChildeFolder(folderPath);
                    string tempFolderPath = Path.Combine(folderPath, folderNum.ToString());
                    if (!Directory.Exists(tempFolderPath))
                    {
                        Directory.CreateDirectory(tempFolderPath);
                    }
                    CopyFilesToTempFolder(tempFolderPath);
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo(string.Format("Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// 删除临时MediaLibrary数据库文件
        /// </summary>
        /// <param name="path">文件路径</param>
        private bool DeleteTempFile(string path)
        {
            bool success = true;
            //删除利用GetDBFilePath获取的三个文件
            //1.MediaLibrary.sqlitedb
            //2.MediaLibrary.sqlitedb-shm
            //3.MediaLibrary.sqlitedb-wal
            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                    success = true;
                }
                catch (Exception)
                {
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// 获取子级文件夹名称
        /// </summary>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        private long GetChildeFolder(string folderPath)
        {
            long maxValue = 0;
            // The next folder is max(name)+1, with names compared as strings, so "9" sorts after
            // "10"; a name that is not numeric falls back to a timestamp such as 20240101120000.
            string[] childFolders = Directory.GetDirectories(folderPath);
            if (childFolders == null || childFolders.Count() == 0)
            {
                //说明没有子文件夹
                maxValue = 1;
            }
            else
            {
                string folderText = childFolders.Max();
                try
                {
                    maxValue = long.Parse(Path.GetFileName(folderText)) + 1;
                }
                catch (Exception)
                {
                    maxValue = long.Parse(DateTime.Now.ToString("yyyyMMddHHmmss"));
                }
            }
            return maxValue;
        }
    }
}
