/*
 * Locates and reads a backup's file list and builds per-domain lists of entries from it.
 * ReadMBDBFileContent prefers a decrypted Manifest.db under UnlockPath, read through
 * mbdb.ReadMBSqliteDB, and otherwise hands BackupPath to mbdb.ReadMBDB. DecryptManifestDB writes
 * that decrypted copy, but the caller must still set UnlockPath to the same folder before it is
 * used. ReadManifestDataBase reads through mbdb.ReadMBDB only, wraps each record in a
 * ManifestDataModel, fills in file details and groups the entries by domain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Core.MobileBackup.Model;

using System.Xml.XPath;
namespace GarviVo.Parsers.Backup.Decryption
{
    public class ManifestTool
    {
        /// <summary>
        /// 这里存放的也是表格Files文件中的数据
        /// </summary>
        public List<ManifestDataModel> MbFileModelList = new List<ManifestDataModel>();
        public string BackupPath = "";
        private string _unlockPath = "";

        /// <summary>
        /// 备份是加密的，解密之后的路径
        /// </summary>
        public string UnlockPath{get { return _unlockPath; }set { _unlockPath = value; } }
        /// <summary>
        /// 现在里的Files表信息
        /// </summary>
        /// <param name="backupPath"></param>
        public ManifestTool(string backupPath)
        {
            this.BackupPath = backupPath;
        }

        public ManifestTool() {}
        static ManifestTool _instence;
        /// <summary>
        /// Lazily creates one shared instance and returns it on every later call; it starts with
        /// empty BackupPath and UnlockPath, so callers set them.
        /// </summary>
        public static ManifestTool CreateInstence()
        {
            if (_instence == null ) {
                _instence = new ManifestTool();
                return _instence;
            }
            return _instence;
        }

        public List<MBFileRecord> ReadMBDBFileContent()
        {
            // A decrypted Manifest.db takes priority over the backup folder; the result is null
            // when neither that file nor a BackupPath is available.
            if (!string.IsNullOrEmpty(UnlockPath) && File.Exists(Path.Combine(UnlockPath, "Manifest.db")))
            {
                return mbdb.ReadMBSqliteDB(Path.Combine(UnlockPath, "Manifest.db"));
            }
            if (string.IsNullOrEmpty(BackupPath))
                return null;
            return mbdb.ReadMBDB(BackupPath);

        }

        /// <summary>
        /// Relative paths suited to FindUnlockFiles, which matches by substring against each
        /// record's Path.
        /// </summary>
        private List<String> unlockFiles()
        {
            return new List<string>(new string[] {"Library/AddressBook/AddressBook.sqlitedb",
                "Library/AddressBook/AddressBookImages.sqlitedb",
            "Library/CallHistoryDB/CallHistory.storedata",
            "Library/CallHistory/call_history.db",
            "Recordings/Recordings.db",
            "Library/Calendar/Calendar.sqlitedb",
            "Library/Safari/Bookmarks.db",
            "Safari/History.plist",
            "Safari/History.db"
            });
        }



        /// <summary>
        /// Does nothing when unlockPath or BackupPath is empty or the backup has no Manifest.db.
        /// Otherwise it creates unlockPath if needed and has decription write the decrypted
        /// database to unlockPath/Manifest.db, the file ReadMBDBFileContent checks for; UnlockPath
        /// itself is not set.
        /// </summary>
        public void DecryptManifestDB(string unlockPath,AbstractDecription decription)
        {
            if (string.IsNullOrEmpty(unlockPath)){ return; }
            if (!string.IsNullOrEmpty(BackupPath))
            {
                string manifestDB = Path.Combine(BackupPath, "Manifest.db");
                if (File.Exists(manifestDB))
                {
                    if (!Directory.Exists(unlockPath))
                        Directory.CreateDirectory(unlockPath);
                    string desmanifestDB = Path.Combine(unlockPath, "Manifest.db");
                    decription.DecryptManifestDB(manifestDB, desmanifestDB);
                }
            }
        }

        /// <summary>
        /// eg:HomeDomain-Library/AddressBook/AddressBook.sqlitedb
        /// </summary>
        /// <returns></returns>
        public List<MBFileRecord> GetUnlockFileKeys()
        {
            // Same result as ReadMBDBFileContent, including null when nothing can be read.
            return ReadMBDBFileContent();
        }

        /// <summary>
        /// Adds to unLockKeys every record whose Path contains FindName and whose content file
        /// exists, either flat as BackupPath/key or nested under the key's first two characters;
        /// for key ab12cd that is BackupPath/ab/ab12cd. Keys of two characters or fewer get only
        /// the flat check, and repeated calls can add the same record again.
        /// </summary>
        private void FindUnlockFiles(List<MBFileRecord> unLockKeys, List<MBFileRecord> MBFiles, string FindName)
        {
            List<MBFileRecord> items = MBFiles.FindAll(m => { return m.Path.Contains(FindName); });
            if (items != null && items.Count > 0)
            {
                foreach (MBFileRecord record in items)
                {
                    string file = Path.Combine(this.BackupPath, record.key);
                    //有这种结构的。!!!!!!备份文件存放的位置 ios9 ios10
                    string file0 = "";
                    if (!string.IsNullOrEmpty(record.key) && record.key.Length > 2)
                    {
                        file0 = Path.Combine(this.BackupPath, record.key.Substring(0, 2), record.key);
                    }
                    if (File.Exists(file) || File.Exists(file0))
                    {
                        unLockKeys.Add(record);
                    }
                }
            }

        }
        /// <summary>
        /// Same filter as FindUnlockFiles, but it matches domainName against each record's Domain
        /// instead of its Path.
        /// </summary>
        private void FindUnlockDomainFiles(List<MBFileRecord> unLockKeys, List<MBFileRecord> MBFiles, string domainName)
        {
            List<MBFileRecord> items = MBFiles.FindAll(m => { return m.Domain.Contains(domainName); });
            if (items != null && items.Count > 0)
            {
                foreach (MBFileRecord record in items)
                {
                    string file = Path.Combine(this.BackupPath, record.key);
                    //有这种结构的。!!!!!!备份文件存放的位置 ios9 ios10
                    string file0 = "";
                    if (!string.IsNullOrEmpty(record.key) && record.key.Length > 2)
                    {
                        file0 = Path.Combine(this.BackupPath, record.key.Substring(0, 2), record.key);
                    }
                    if (File.Exists(file) || File.Exists(file0))
                    {
                        unLockKeys.Add(record);
                    }
                }
            }
        }

        /// <summary>
        /// Reads records with mbdb.ReadMBDB from BackupPath, ignoring UnlockPath, returns them
        /// grouped by Domain and also appends each one to MbFileModelList. The dictionary comes
        /// back empty when BackupPath is empty, is not a directory, or yields no records.
        /// </summary>
        public Dictionary<string, List<ManifestDataModel>> ReadManifestDataBase()
        {
            Dictionary<String, List<ManifestDataModel>> keyValuePairs = new Dictionary<string, List<ManifestDataModel>>();
            if (!string.IsNullOrEmpty(BackupPath) && Directory.Exists(BackupPath))
            {
                List<MBFileRecord> unLockKeys = mbdb.ReadMBDB(BackupPath);
                if (unLockKeys != null && unLockKeys.Count > 0)
                {
                    foreach (MBFileRecord record in unLockKeys)
                    {
                        ManifestDataModel item = new ManifestDataModel(record);
                        item.Filekey = record.key;
                        item.FilePath = record.Path;
                        item.FileDomain = record.Domain;
                        item.Data = record.data;
                        // Only the flat BackupPath/key layout is checked here, so a file stored
                        // under a two-character subfolder is marked as missing.
                        GetBackUpFileInfo(BackupPath, record.key, record.Path, item);
                        if (!keyValuePairs.ContainsKey(record.Domain))
                        {
                            List<ManifestDataModel> items = new List<ManifestDataModel>();
                            items.Add(item);
                            keyValuePairs.Add(record.Domain, items);
                        }
                        else
                        {
                            keyValuePairs[record.Domain].Add(item);
                        }
                        MbFileModelList.Add(item);
                    }
                }
            }
            
            return keyValuePairs;
        }



        #region ReadManifestData

        /// <param name="BackUpFolder"></param>
        /// <param name="key">Filekey</param>
        /// <param name="path">mbdb中的Path的值</param>
        /// <param name="ManifestDataItem"></param>
        private void GetBackUpFileInfo(string BackUpFolder, string key, string path, ManifestDataModel ManifestDataItem)
        {
            string file = Path.Combine(BackUpFolder, key);
     
            if (File.Exists(file))
            {
                ManifestDataItem.FileBackUpPath = file;
                // FileName is the last '/' segment, so Library/SMS/sms.db gives sms.db.
                string[] fileArray = path.Split('/');
                if (fileArray != null && fileArray.Length != 0)
                {
                    ManifestDataItem.FileName = fileArray[fileArray.Length - 1];
                }
                // Failures reading size or time are swallowed, which leaves FileSize 0 and
                // EditTime empty while IsFileExist still becomes true.
                try
                {
                    FileInfo info = new FileInfo(file);
                    ManifestDataItem.FileSize = info.Length;
                    ManifestDataItem.EditTime = info.CreationTime.ToString("yyyy-MM-dd HH:mm:ss");
                }
                catch (Exception)
                {
                }
                ManifestDataItem.IsFileExist = true;
            }
            else
            {
                // For a missing file, EditTime comes from a FileInfo on the backup folder path,
                // and FileName and FileBackUpPath keep their previous values, which are empty for
                // a new model.
                FileInfo info = new FileInfo(BackUpFolder);
                ManifestDataItem.EditTime = info.CreationTime.ToString("yyyy-MM-dd HH:mm:ss");
                ManifestDataItem.IsFileExist = false;
            }
        }

        #endregion


    }
}
