/*
 * Copies iTunes and Books database and plist files on a device file system, reached through
 * ZenteVan's FileSystem, into dated backup folders. It removes older dated folders and can copy a
 * chosen backup folder back onto the drive. One shared instance holds a static map from
 * BackUpFileEnum names to lists of file names. Each backup step looks up its list there and copies
 * every listed file that exists and is not empty. BackupDBFile runs the steps in order: the iTunes
 * step builds today's dated folder, mirrors the iTunes folder's relative path inside it with
 * CreateDictory and fills it with several file groups; the SQLite step then writes into the same
 * dated tree, and the Books step keeps its own tree under the Books folder. After each new backup
 * ClearOldData keeps the three newest plain-dated folders, while GetAllBackupFolderName lists the
 * iTunes backups and RestoreBackupFile replays one through RecursionRestore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviVo.Entity;
using System.IO;
using IPhoneConnector;

namespace GarviVo
{
    /// <summary>
    /// 数据库备份类
    /// </summary>
    public class DBFileBackUp
    {
        /// <summary>
        /// needed to be backup file info dictionary
        /// </summary>
        private static Dictionary<string, List<string>> _filePathDic;
        /// <summary>
        /// Created lazily by getInstence; nothing else here assigns it.
        /// </summary>
        private static DBFileBackUp _instence = null;
        /// <summary>
        /// Private, so instances come only from getInstence. The map is static and is built only
        /// while it is still null, so constructing again would keep the existing map.
        /// </summary>
        private DBFileBackUp()
        {
            if (_filePathDic == null)
            {
                _filePathDic = this.CreateFileNameDirectory();
            }
        }
        /// <summary>
        /// Creates the instance on the first call and returns the stored field on every call after
        /// that.
        /// </summary>
        public static DBFileBackUp getInstence()
        {
            if (_instence == null)
            {
                _instence = new DBFileBackUp();
                return _instence;
            }
            else
            {
                return _instence;
            }
        }
        /// <summary>
        /// Create files needed to be backed up to dictionary 
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, List<string>> CreateFileNameDirectory()
        {
            // files needed to be backed up
            Dictionary<string, List<string>> filePathDic = new Dictionary<string, List<string>>();

            // Keys are the enum member names from ToString(), and every lookup below builds its
            // key the same way, so renaming a member keeps map and lookups in step. Dictionary.Add
            // throws on a duplicate key, so each member can appear only once. Each call builds a
            // new dictionary; only the constructor stores one.
            filePathDic.Add(BackUpFileEnum.iTunesCDB.ToString(), new List<string> { "iTunesCDB" });


            // BackUpSqliteDB reads these names from inside the "iTunes Library.itlp" folder, not
            // directly from the iTunes folder.
            filePathDic.Add(BackUpFileEnum.SqliteDB.ToString(), new List<string> { 
                                                                                    "Dynamic.itdb",
                                                                                    "Extras.itdb",
                                                                                    "Genius.itdb",
                                                                                    "Library.itdb",
                                                                                    "Locations.itdb",
                                                                                    "Locations.itdb.cbk",
                                                                                });

            // BackUpIOS5SqliteDB copies these three files into the same nested folder as the
            // iTunesCDB copy.
            filePathDic.Add(BackUpFileEnum.IOS5SqliteDB.ToString(), new List<string> { 
                                                                                     "MediaLibrary.sqlitedb",
                                                                                     "MediaLibrary.sqlitedb-shm",
                                                                                     "MediaLibrary.sqlitedb-wal",
                                                                                });

            filePathDic.Add(BackUpFileEnum.ArtworkDB.ToString(), new List<string> { 
                                                                                    "ArtworkDB",
                                                                                });
            filePathDic.Add(BackUpFileEnum.iTunesDB.ToString(), new List<string> { 
                                                                                    "iTunesDB",
                                                                                });
            filePathDic.Add(BackUpFileEnum.Ringtone.ToString(), new List<string> { 
                                                                                   "Ringtones.plist",
                                                                                });

            // BackUpiBooks reads these from the Books folder on the drive, not from the iTunes
            // folder.
            filePathDic.Add(BackUpFileEnum.iBooks.ToString(), new List<string> { 
                                                                                      "iBooksData2.plist",
                                                                                      "iBooks.plist",
                                                                                      "Books.plist",
                                                                                  });
            filePathDic.Add(BackUpFileEnum.iTunesSD.ToString(), new List<string> { 
                                                                                        "iTunesSD",
                                                                                    });
            filePathDic.Add(BackUpFileEnum.PhotoDB.ToString(), new List<string> { 
                                                                                   "Photos.sqlite",
                                                                                   "Photos.sqlite-shm",
                                                                                   "Photos.sqlite-wal",
                                                                                });
            filePathDic.Add(BackUpFileEnum.BackupFileLog.ToString(), new List<string> { 
                                                                                        "AppleMobileBackup",
                                                                                    });

            return filePathDic;
        }

        /// <summary>
        /// backup database file
        /// </summary>
        /// <param name="zenteVan"></param>
        public void BackupDBFile(ZenteVan zenteVan)
        {
            // The order matters: BackUpSqliteDB looks for today's "-original" folder, which
            // BackUpiTunesCDB may have just created. Any exception ends the whole call silently
            // and skips the steps after it, and the caller gets no signal.
            try
            {
                this.BackUpiTunesCDB(zenteVan);
                this.BackUpSqliteDB(zenteVan);
                this.BackUpiBooks(zenteVan);
            }
            catch
            {
            }
        }

        /// <summary>
        /// backup iTunesCDB data file
        /// </summary>
        /// <param name="zenteVan"></param>
        private void BackUpiTunesCDB(ZenteVan zenteVan)
        {
            List<string> fileList = _filePathDic[BackUpFileEnum.iTunesCDB.ToString()];

            // Path.Combine returns the second argument alone when it is rooted, so an
            // ITunesFolderPath that begins with "/" makes DriveLetter drop out here.
            string fileRootPath = Path.Combine(zenteVan.FileSystem.DriveLetter, zenteVan.FileSystem.ITunesFolderPath);

            if (zenteVan.FileSystem.DirectoryExists(fileRootPath))
            {
                string backupRoot = Path.Combine(fileRootPath, "Backup");
                if (!zenteVan.FileSystem.DirectoryExists(backupRoot))
                {
                    zenteVan.FileSystem.CreateDirectory(backupRoot);
                }

                // The dated folder is named with today's date in yyyy-MM-dd form, and ClearOldData
                // later parses these names back into dates.
                string originalFolder = DateTime.Now.ToString("yyyy-MM-dd");

                List<FileInfoEntity> backups = zenteVan.FileSystem.GetAllFolders(backupRoot);
                // When the backup root has no folders yet, this first backup gets the "-original"
                // suffix. ClearOldData skips such folders, so this class never prunes it.
                if (backups == null || backups.Count <= 0)
                {
                    originalFolder += "-original";
                }

                // The suffix is added again here. With today's date D and existing folders, this
                // checks "D-original", so a first backup made earlier today stops the run. With no
                // folders, originalFolder is already "D-original" and this checks
                // "D-original-original", which no code here creates, so the run goes on.
                string originalPath = Path.Combine(backupRoot, originalFolder + "-original");
                if (!zenteVan.FileSystem.DirectoryExists(originalPath))
                {
                    // create directory
                    string backupFolder = Path.Combine(backupRoot, originalFolder);
                    // An existing plain folder for today also stops the run, so this method writes
                    // one backup per day and later calls that day copy nothing.
                    if (!zenteVan.FileSystem.DirectoryExists(backupFolder))
                    {
                        zenteVan.FileSystem.CreateDirectory(backupFolder);

                        // The returned path is the mirror of the iTunes folder's relative path
                        // inside the dated folder. Every copy below goes there, not into the dated
                        // folder itself.
                        backupFolder = CreateDictory(zenteVan, backupFolder, fileRootPath);


                        if (zenteVan.FileSystem.DirectoryExists(backupFolder))
                        {
                            string sourcePath = "";
                            string targetPath = "";
                            foreach (string name in fileList)
                            {
                                sourcePath = Path.Combine(fileRootPath, name);
                                targetPath = Path.Combine(backupFolder, name);
                                if (zenteVan.FileSystem.FileExists(sourcePath))
                                {
                                    BackupFile(zenteVan, sourcePath, targetPath);
                                }
                            }
                        }

                        // The remaining groups reuse the same nested folder and check only that it
                        // exists. If it is missing they run but copy nothing.
                        this.BackUpIOS5SqliteDB(zenteVan, backupFolder);

                        this.BackUpArtworkDB(zenteVan, backupFolder);

                        this.BackUpiTunesDB(zenteVan, backupFolder);

                        this.BackUpRingtone(zenteVan, backupFolder);

                        this.BackUpiTunesSD(zenteVan, backupFolder);

                        // clear old backup data
                        ClearOldData(zenteVan, backupRoot);
                    }
                }
            }
        }

        /// <summary>
        /// backup IOS5 sqlite database
        /// </summary>
        /// <param name="zenteVan"></param>
        private void BackUpIOS5SqliteDB(ZenteVan zenteVan, string backupFolder)
        {
            // Each listed name is read from the iTunes folder and written under the same name into
            // backupFolder. Absent or empty sources are skipped by BackupFile.
            List<string> fileList = _filePathDic[BackUpFileEnum.IOS5SqliteDB.ToString()];

            string fileRootPath = Path.Combine(zenteVan.FileSystem.DriveLetter, zenteVan.FileSystem.ITunesFolderPath);

            if (zenteVan.FileSystem.DirectoryExists(backupFolder))
            {
                if (zenteVan.FileSystem.DirectoryExists(backupFolder))
                {
                    string sourcePath = "";
                    string targetPath = "";
                    foreach (string name in fileList)
                    {
                        sourcePath = Path.Combine(fileRootPath, name);
                        targetPath = Path.Combine(backupFolder, name);
                        if (zenteVan.FileSystem.FileExists(sourcePath))
                        {
                            BackupFile(zenteVan, sourcePath, targetPath);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// backup ArtworkDB
        /// </summary>
        /// <param name="zenteVan"></param>
        private void BackUpArtworkDB(ZenteVan zenteVan, string backupFolder)
        {
            // Same per-name copy into the nested folder prepared by BackUpiTunesCDB. If that
            // folder does not exist, nothing is copied.
            List<string> fileList = _filePathDic[BackUpFileEnum.ArtworkDB.ToString()];

            string fileRootPath = Path.Combine(zenteVan.FileSystem.DriveLetter, zenteVan.FileSystem.ITunesFolderPath);

            if (zenteVan.FileSystem.DirectoryExists(backupFolder))
            {
                string sourcePath = "";
                string targetPath = "";
                foreach (string name in fileList)
                {
                    sourcePath = Path.Combine(fileRootPath, name);
                    targetPath = Path.Combine(backupFolder, name);
                    if (zenteVan.FileSystem.FileExists(sourcePath))
                    {
                        BackupFile(zenteVan, sourcePath, targetPath);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the iTunesDB entry the same way. It runs only as part of BackUpiTunesCDB's
        /// new-folder path.
        /// </summary>
        private void BackUpiTunesDB(ZenteVan zenteVan, string backupFolder)
        {
            List<string> fileList = _filePathDic[BackUpFileEnum.iTunesDB.ToString()];

            string fileRootPath = Path.Combine(zenteVan.FileSystem.DriveLetter, zenteVan.FileSystem.ITunesFolderPath);

            if (zenteVan.FileSystem.DirectoryExists(backupFolder))
            {
                string sourcePath = "";
                string targetPath = "";
                foreach (string name in fileList)
                {
                    sourcePath = Path.Combine(fileRootPath, name);
                    targetPath = Path.Combine(backupFolder, name);
                    if (zenteVan.FileSystem.FileExists(sourcePath))
                    {
                        BackupFile(zenteVan, sourcePath, targetPath);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the ringtone plist into the nested folder. A missing or empty source leaves no
        /// file in the backup.
        /// </summary>
        private void BackUpRingtone(ZenteVan zenteVan, string backupFolder)
        {
            List<string> fileList = _filePathDic[BackUpFileEnum.Ringtone.ToString()];

            string fileRootPath = Path.Combine(zenteVan.FileSystem.DriveLetter, zenteVan.FileSystem.ITunesFolderPath);

            if (zenteVan.FileSystem.DirectoryExists(backupFolder))
            {
                string sourcePath = "";
                string targetPath = "";
                foreach (string name in fileList)
                {
                    sourcePath = Path.Combine(fileRootPath, name);
                    targetPath = Path.Combine(backupFolder, name);
                    if (zenteVan.FileSystem.FileExists(sourcePath))
                    {
                        BackupFile(zenteVan, sourcePath, targetPath);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the iTunesSD entry with the same loop. Like the other groups, it depends on the
        /// folder already existing.
        /// </summary>
        private void BackUpiTunesSD(ZenteVan zenteVan, string backupFolder)
        {
            List<string> fileList = _filePathDic[BackUpFileEnum.iTunesSD.ToString()];

            string fileRootPath = Path.Combine(zenteVan.FileSystem.DriveLetter, zenteVan.FileSystem.ITunesFolderPath);

            if (zenteVan.FileSystem.DirectoryExists(backupFolder))
            {
                string sourcePath = "";
                string targetPath = "";
                foreach (string name in fileList)
                {
                    sourcePath = Path.Combine(fileRootPath, name);
                    targetPath = Path.Combine(backupFolder, name);
                    if (zenteVan.FileSystem.FileExists(sourcePath))
                    {
                        BackupFile(zenteVan, sourcePath, targetPath);
                    }
                }
            }
        }


        /// <summary>
        /// backup Sqlite database
        /// </summary>
        /// <param name="zenteVan"></param>
        private void BackUpSqliteDB(ZenteVan zenteVan)
        {
            List<string> fileList = _filePathDic[BackUpFileEnum.SqliteDB.ToString()];

            string fileRootPath = Path.Combine(zenteVan.FileSystem.DriveLetter, zenteVan.FileSystem.ITunesFolderPath);

            if (zenteVan.FileSystem.DirectoryExists(fileRootPath))
            {
                string backupRoot = Path.Combine(fileRootPath, @"Backup");
                if (!zenteVan.FileSystem.DirectoryExists(backupRoot))
                {
                    zenteVan.FileSystem.CreateDirectory(backupRoot);
                }

                // sqlitePath is the iTunes folder's path without its drive part. For an
                // ITunesFolderPath of "/a/b" it stays "/a/b". For "X:/a/b" with a DriveLetter of
                // "X:" it becomes "/a/b". It is appended by plain concatenation below, so its
                // leading separator is what divides it from the dated folder name.
                string sqlitePath = zenteVan.FileSystem.ITunesFolderPath.StartsWith("/") ? zenteVan.FileSystem.ITunesFolderPath : zenteVan.FileSystem.ITunesFolderPath.Replace(zenteVan.FileSystem.DriveLetter, "");
                // Runs only when the library folder exists. This check and the copy sources below
                // use fileRootPath.
                if (zenteVan.FileSystem.DirectoryExists(Path.Combine(fileRootPath, @"iTunes Library.itlp")))
                {
                    // With today's date D and an ITunesFolderPath of "/a/b", the target becomes
                    // backupRoot + "/D/a/b/iTunes Library.itlp", or the same under "D-original".
                    // That places it inside the tree CreateDictory built for the iTunesCDB copy.
                    string originalFolder = DateTime.Now.ToString("yyyy-MM-dd");
                    string originalPath = backupRoot + @"/" + originalFolder + "-original";
                    string backupFolder = "";
                    // If BackUpiTunesCDB made today's "-original" folder, the SQLite files join
                    // it; otherwise they go into the plain dated folder.
                    if (zenteVan.FileSystem.DirectoryExists(originalPath))
                    {
                        backupFolder = originalPath + sqlitePath;
                        backupFolder += @"/iTunes Library.itlp";
                    }
                    else
                    {
                        backupFolder = backupRoot + @"/" + originalFolder;
                        backupFolder += sqlitePath;
                        backupFolder += @"/iTunes Library.itlp";
                    }

                    // The copy and both clean-ups run only when the target is missing, so a repeat
                    // call on the same day writes nothing.
                    if (!zenteVan.FileSystem.DirectoryExists(backupFolder))
                    {
                        // 创建目录
                        zenteVan.FileSystem.CreateDirectory(backupFolder);




                        if (zenteVan.FileSystem.DirectoryExists(backupFolder))
                        {

                            string sourcePath = "";
                            string targetPath = "";
                            foreach (string fileName in fileList)
                            {
                                // Sources come from the library folder inside the iTunes folder,
                                // while each target keeps only the bare file name.
                                sourcePath = Path.Combine(Path.Combine(fileRootPath, "iTunes Library.itlp"), fileName);
                                targetPath = Path.Combine(backupFolder, fileName);
                                if (zenteVan.FileSystem.FileExists(sourcePath))
                                {
                                    BackupFile(zenteVan, sourcePath, targetPath);
                                }
                            }
                        }

                        // clear old backup data
                        ClearOldData(zenteVan, backupRoot);

                        // Clear sqlitedb backup
                        ClearOldData(zenteVan, Path.Combine(fileRootPath, Path.Combine("iTunes Library.itlp", "Backup")));
                    }
                }
            }
        }

        /// <summary>
        /// backup iBooks Data
        /// </summary>
        /// <param name="zenteVan"></param>
        private void BackUpiBooks(ZenteVan zenteVan)
        {
            List<string> fileList = _filePathDic[BackUpFileEnum.iBooks.ToString()];

            // Books backups live under DriveLetter/Books/Backup, apart from the iTunes backup
            // root, so GetAllBackupFolderName does not list them.
            string fileRootPath = Path.Combine(zenteVan.FileSystem.DriveLetter, @"Books");

            if (zenteVan.FileSystem.DirectoryExists(fileRootPath))
            {
                string backupRoot = Path.Combine(fileRootPath, "Backup");
                if (!zenteVan.FileSystem.DirectoryExists(backupRoot))
                {
                    zenteVan.FileSystem.CreateDirectory(backupRoot);
                }

                // There is no "-original" step here, so every Books backup folder has a plain date
                // name and ClearOldData can prune it.
                string backupFolder = Path.Combine(backupRoot, DateTime.Now.ToString("yyyy-MM-dd"));
                if (!zenteVan.FileSystem.DirectoryExists(backupFolder))
                {
                    // create directory
                    zenteVan.FileSystem.CreateDirectory(backupFolder);

                    // CreateDictory removes the drive part, so the mirror is the single Books
                    // folder and files land in Backup, then the dated folder, then Books.
                    backupFolder = CreateDictory(zenteVan, backupFolder, fileRootPath);

                    if (zenteVan.FileSystem.DirectoryExists(backupFolder))
                    {
                        string sourcePath = "";
                        string targetPath = "";
                        foreach (string name in fileList)
                        {
                            sourcePath = Path.Combine(fileRootPath, name);
                            targetPath = Path.Combine(backupFolder, name);
                            if (zenteVan.FileSystem.FileExists(sourcePath))
                            {
                                BackupFile(zenteVan, sourcePath, targetPath);
                            }
                        }
                    }

                    // Pruning runs only on a call that created a new dated folder.
                    ClearOldData(zenteVan, backupRoot);
                }
            }
        }

        /// <summary>
        /// Clear old backup data
        /// </summary>
        /// <param name="backupRoot"></param>
        private static void ClearOldData(ZenteVan zenteVan, string backupRoot)
        {
            // A non-null provider is treated as an IPhone, and the folder list is read from the
            // device. A null provider sends control to the branch that reads backupRoot as a local
            // directory.
            object entity = zenteVan.FileSystem.GetProvider();
            if (entity != null)
            {
                List<IPhoneFileInfo> iphoneFileList = ((IPhone)entity).GetItemsInDirectory(backupRoot, DirectoryItems.Folders);
                string backupName = "";
                if (iphoneFileList != null && iphoneFileList.Count() > 0)
                {
                    List<DateTime> folderList = new List<DateTime>();
                    foreach (var model in iphoneFileList)
                    {
                        backupName = model.Name;
                        // Folders ending in "-original" are never collected, so they are never
                        // deleted.
                        if (!backupName.EndsWith("-original"))
                        {
                            try
                            {
                                // Convert.ToDateTime parses with the current culture. Names it
                                // cannot parse throw and are skipped, so unrelated folders are
                                // left in place.
                                folderList.Add(Convert.ToDateTime(backupName));
                            }
                            catch
                            {
                                continue;
                            }
                        }
                    }

                    // Sorting by year, month and day ignores time of day. Parsed folder names
                    // carry none, so this gives newest date first.
                    List<DateTime> orderFolderList = folderList.OrderByDescending(x => x.Year).ThenByDescending(x => x.Month).ThenByDescending(x => x.Day).ToList();
                    if (orderFolderList != null)
                    {
                        for (int i = 0; i < orderFolderList.Count; i++)
                        {
                            // Indexes 0 to 2 are the three newest dated folders and are kept;
                            // every later index is deleted. With five dated folders, indexes 3 and
                            // 4, the two oldest, are removed.
                            if (i >= 3)
                            {
                                // The path is rebuilt from the parsed date in yyyy-MM-dd form,
                                // which matches the names this class gives its dated folders.
                                string path = Path.Combine(backupRoot, orderFolderList[i].ToString("yyyy-MM-dd"));
                                try
                                {
                                    // A failed delete is ignored and the loop goes on to the next
                                    // folder.
                                    zenteVan.FileSystem.DeleteItem(path);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }


            }
            else
            {
                // Directory.GetDirectories throws when backupRoot is not an existing local
                // directory. Nothing here catches it, so it reaches the caller, and inside
                // BackupDBFile it ends the remaining steps.
                string[] dirs = Directory.GetDirectories(backupRoot);
                if (dirs != null && dirs.Count() > 0)
                {
                    List<DateTime> folderList = new List<DateTime>();
                    foreach (string dir in dirs)
                    {
                        DirectoryInfo dirInfo = new DirectoryInfo(dir);
                        // 忽略以-origianl结尾的backuo
                        if (!dirInfo.Name.EndsWith("-original"))
                        {
                            try
                            {
                                // Same parsing rule as the device branch: a name that cannot be
                                // parsed as a date is skipped, not deleted.
                                folderList.Add(Convert.ToDateTime(dirInfo.Name));
                            }
                            catch
                            {
                                continue;
                            }
                        }
                    }

                    // Same ordering and three-folder limit as the device branch. Deletion still
                    // goes through zenteVan.FileSystem.
                    List<DateTime> orderFolderList = folderList.OrderByDescending(x => x.Year).ThenByDescending(x => x.Month).ThenByDescending(x => x.Day).ToList();
                    if (orderFolderList != null)
                    {
                        for (int i = 0; i < orderFolderList.Count; i++)
                        {
                            if (i >= 3)
                            {
                                // The folder is found by the reformatted date under backupRoot, as
                                // in the device branch.
                                string path = Path.Combine(backupRoot, orderFolderList[i].ToString("yyyy-MM-dd"));
                                try
                                {
                                    zenteVan.FileSystem.DeleteItem(path);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check backup source file status
        /// </summary>
        /// <param name="SourcePath"></param>
        /// <param name="TargetPath"></param>
        private static void BackupFile(ZenteVan zenteVan, string SourcePath, string TargetPath)
        {
            // 如果文件存在且不为空则进行备份
            if (zenteVan.FileSystem.FileExists(SourcePath) && zenteVan.FileSystem.GetFileLength(SourcePath) > 0)
            {
                zenteVan.FileSystem.CopyFile(SourcePath, TargetPath);
            }
        }

        /// <summary>
        /// create backup folder
        /// </summary>
        /// <param name="backupFolder"></param>
        /// <param name="fileRootPath"></param>
        /// <returns></returns>
        private static string CreateDictory(ZenteVan zenteVan, string backupFolder, string fileRootPath)
        {
            // Builds the mirror one segment at a time, starting from the dated folder.
            string backupPath = backupFolder;
            // A path starting with "/" is kept as it is. Otherwise every occurrence of DriveLetter
            // is removed, leaving the relative part.
            if (!fileRootPath.StartsWith("/"))
            {
                fileRootPath = fileRootPath.Replace(zenteVan.FileSystem.DriveLetter, "");
            }
            // Both separators are turned into one kind, and empty entries are dropped, so leading,
            // trailing or doubled separators add no empty folder names. With a DriveLetter of "X:"
            // and "X:/a/b", this gives "/a/b", then "\a\b", then the segments "a" and "b".
            string[] pathArray = fileRootPath.Replace("/", @"\").Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (pathArray.Length > 0)
            {
                foreach (string path in pathArray)
                {
                    // Each segment is created under the previous one if missing: first
                    // backupFolder\a, then backupFolder\a\b.
                    backupPath = Path.Combine(backupPath, path);
                    if (!zenteVan.FileSystem.DirectoryExists(backupPath))
                    {
                        zenteVan.FileSystem.CreateDirectory(backupPath);
                    }
                }
            }

            // With no segments, the dated folder itself is returned.
            return backupPath;
        }

        /// <summary>
        /// All files enum
        /// </summary>
        public enum BackUpFileEnum
        {
            /// <summary>
            /// All 
            /// </summary>
            All,
            /// <summary>
            /// iTunesCDB
            /// </summary>
            iTunesCDB,
            /// <summary>
            /// Sqlite DataBase files
            /// </summary>
            SqliteDB,
            /// <summary>
            /// IOS5 Sqlite DataBase files
            /// </summary>
            IOS5SqliteDB,
            /// <summary>
            /// ArtworkDB
            /// </summary>
            ArtworkDB,
            /// <summary>
            /// iTunesDB
            /// </summary>
            iTunesDB,
            /// <summary>
            /// Ringtone
            /// </summary>
            Ringtone,
            /// <summary>
            /// iBooks
            /// </summary>
            iBooks,
            /// <summary>
            /// iTunesSD
            /// </summary>
            iTunesSD,
            /// <summary>
            /// Photos.sqlite
            /// </summary>
            PhotoDB,
            /// <summary>
            /// Backup File Log
            /// </summary>
            BackupFileLog

        }


        /// <summary>
        /// 获取备份文件夹列表
        /// </summary>
        /// <param name="zenteVan"></param>
        /// <returns>备份文件夹列表</returns>
        public List<FileInfoEntity> GetAllBackupFolderName(ZenteVan zenteVan)
        {
            // Returns null, not an empty list, when the iTunes folder or its Backup folder is
            // missing. The result includes "-original" folders.
            List<FileInfoEntity> folderList = null;

            string fileRootPath = Path.Combine(zenteVan.FileSystem.DriveLetter, zenteVan.FileSystem.ITunesFolderPath);

            if (zenteVan.FileSystem.DirectoryExists(fileRootPath))
            {
                string backupRoot = Path.Combine(fileRootPath, @"Backup");
                if (zenteVan.FileSystem.DirectoryExists(backupRoot))
                {
                    folderList = zenteVan.FileSystem.GetAllFolders(backupRoot);
                }
            }

            return folderList;
        }


        /// <summary>
        /// restore backup files
        /// </summary>
        /// <param name="zenteVan"></param>
        /// <param name="BackupFileInfo"></param>
        /// <returns>true:success false:failed </returns>
        public bool RestoreBackupFile(ZenteVan zenteVan, FileInfoEntity BackupFileInfo)
        {
            bool IsSuccess = false;

            string filePath = BackupFileInfo.FilePath;

            // A FilePath that is not a directory returns false without copying anything.
            if (zenteVan.FileSystem.DirectoryExists(filePath))
            {
                try
                {
                    // Restoring at DriveLetter reverses CreateDictory: a backup file at
                    // D\a\b\iTunesDB is copied back under DriveLetter joined with a and b.
                    this.RecursionRestore(zenteVan, zenteVan.FileSystem.DriveLetter, filePath);

                    // True only means no exception was thrown. Files copied before a failure stay
                    // in place, so a false result can follow a partial restore.
                    IsSuccess = true;
                }
                catch (Exception ex)
                {
                    string strStack = ex.StackTrace;
                }
            }

            return IsSuccess;
        }

        /// <summary>
        /// recursion restore
        /// </summary>
        /// <param name="CurrFolderPath"></param>
        /// <param name="filePath"></param>
        private void RecursionRestore(ZenteVan zenteVan, string CurrFolderPath, string filePath)
        {
            string strPath = "";

            FileInfoEntity dir = null;

            // Subfolders are handled first, depth first, and then the files directly in filePath.
            List<FileInfoEntity> folderList = zenteVan.FileSystem.GetAllFolders(filePath);
            int Count = 0;
            if (folderList != null && folderList.Count > 0)
            {
                List<FileInfoEntity> containFolderList = null;

                List<FileInfoEntity> containFileList = null;

                for (int i = 0; i < folderList.Count; i++)
                {
                    dir = folderList[i];
                    Count = 0;
                    containFolderList = zenteVan.FileSystem.GetAllFolders(dir.FilePath);
                    if (containFolderList != null)
                    {
                        Count += containFolderList.Count;
                    }

                    containFileList = zenteVan.FileSystem.GetAllFiles(dir.FilePath);
                    if (containFileList != null)
                    {
                        Count += containFileList.Count;
                    }
                    // Only immediate contents are counted, so a folder is mirrored when it holds
                    // any file or subfolder, even if those subfolders are empty. A folder with
                    // nothing in it is not created at the target.
                    if (Count > 0)
                    {
                        strPath = Path.Combine(CurrFolderPath, dir.FileName);
                        if (!zenteVan.FileSystem.DirectoryExists(strPath))
                        {
                            zenteVan.FileSystem.CreateDirectory(strPath);
                        }
                        // The target path and the source path go down one level together, so the
                        // tree shape under CurrFolderPath matches the backup.
                        this.RecursionRestore(zenteVan, strPath, dir.FilePath);
                    }

                }
            }

            List<FileInfoEntity> fileList = zenteVan.FileSystem.GetAllFiles(filePath);

            if (fileList != null && fileList.Count > 0)
            {
                FileInfoEntity model = null;
                for (int i = 0; i < fileList.Count; i++)
                {
                    model = fileList[i];
                    strPath = Path.Combine(CurrFolderPath, model.FileName);

                    // An existing target file is deleted first, so the backup copy replaces it.
                    if (zenteVan.FileSystem.FileExists(strPath))
                    {
                        zenteVan.FileSystem.DeleteItem(Path.Combine(CurrFolderPath, model.FileName));
                    }
                    // Zero-length files are copied here too, unlike in BackupFile.
                    zenteVan.FileSystem.CopyFile(model.FilePath, strPath);
                }
            }
        }
    }
}
