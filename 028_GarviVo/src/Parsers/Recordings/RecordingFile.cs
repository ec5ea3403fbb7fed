/*
 * Copies the voice-recording database, its -shm and -wal companions and AssetManifest.plist from
 * the device's /Recordings folder into the session's temp folder, reads recordings from that local
 * copy, and deletes chosen recordings by editing the copy and uploading it back. CheckRecordingDB
 * must run first: it fills _fileList, DestinationPath, AssetManifestTempPath and
 * isExistCloudRecordingsDB, which GetRecordingFile and DeleteRecording then use. When
 * CloudRecordings.db is found, that copy is the working database and the ZCLOUDRECORDING table is
 * read, cleared and recounted along with ZRECORDING. The private helpers turn database paths into
 * drive-letter paths, display names and sizes.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using Utilities.Plist;
using ToolsHelper.ResultData;

namespace GarviVo.Parsers.Recordings
{
    public class RecordingFile
    {
        /// <summary>
        /// Source of the device connection, the file system, device info and the temp folder used
        /// by every step below.
        /// </summary>
        private ZenteVan _zentevan = null;
        private IPhoneConnector.IPhone _iphone = null;
        /// <summary>
        /// Device-side folder that is listed and copied from, and where the edited database and
        /// manifest are written back.
        /// </summary>
        private string _recordingPath = "/Recordings";
        private string recordingPlistPath = "/Recordings/AssetManifest.plist";

        /// <summary>
        /// Listing of /Recordings taken during the copy; RecordSize later reads file sizes from it,
        /// so it is set only after CheckRecordingDB has run.
        /// </summary>
        private List<IPhoneConnector.IPhoneFileInfo> _fileList = null;
        /// <summary>
        /// Set once CloudRecordings.db appears in the listing; it then chooses the cloud tables and
        /// file names in reads, deletes, key updates and uploads.
        /// </summary>
        private bool isExistCloudRecordingsDB = false;

        /// <summary>
        /// Local path of the database copy that all reads and deletes open; it stays empty until a
        /// .db file has been copied.
        /// </summary>
        private string DestinationPath = "";
        /// <summary>
        /// Local copy of AssetManifest.plist; DeleteFile edits it and DeleteRecording uploads it.
        /// </summary>
        private string AssetManifestTempPath = "";
        private string RecordingPath = "";

        /// <summary>
        /// A null zentevan leaves _iphone null, so CheckRecordingDB returns false without touching
        /// the device.
        /// </summary>
        public RecordingFile(ZenteVan zentevan)
        {
            _zentevan = zentevan;
            if (_zentevan != null)
            {
                _iphone = _zentevan.iPhoneObject;
            }
        }

        /// <summary>
        /// Returns true only when the device is connected, /Recordings exists and the copy yields a
        /// working database path.
        /// </summary>
        public bool CheckRecordingDB()
        {
            if (_iphone != null)
            {
                if (_iphone.ItemExists(_recordingPath))
                {
                    return CopyRecordingsDataBase();
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the /Recordings listing and copies each wanted file into the temp folder, then
        /// chooses the working database from what was copied.
        /// </summary>
        private bool CopyRecordingsDataBase()
        {
            string recordingsDBPath = "";
            string cloudRecordingsDBPath = "";
            
            // The listing is kept in a field because RecordSize needs the file sizes after the
            // copy.
            _fileList = _iphone.GetItemsInDirectory(_recordingPath);
            if (_fileList != null && _fileList.Count > 0)
            {
                try
                {
                    foreach (IPhoneConnector.IPhoneFileInfo info in _fileList)
                    {
                        // Any name ending in .db is copied here; the -shm and -wal names do not
                        // end in .db, so they fall through to the branches below.
                        if (info.Name.EndsWith(".db"))
                        {
                            string dbFilePath = "";
                            // When a file with this name is already in the temp folder,
                            // DeleteFileAndCreateFolder either removes it or returns a path inside
                            // a new subfolder, and the copy goes to whichever path comes back.
                            dbFilePath = System.IO.Path.Combine(_zentevan.Session.TempFilesPath, info.Name);

                            if (System.IO.File.Exists(dbFilePath))
                            {
                                dbFilePath = DeleteFileAndCreateFolder(dbFilePath, info.Name);
                            }

                            if (info.Name == "CloudRecordings.db")
                            {
                                isExistCloudRecordingsDB = true;
                                recordingsDBPath = dbFilePath;
                            }
                            else
                            {
                                cloudRecordingsDBPath = dbFilePath;
                            }
                            _iphone.CopyFileFromDevice(info.Path, dbFilePath);
                        }
                        else if ("Recordings.db-shm".Equals(info.Name))
                        {
                            // SQLite looks for a database's -shm and -wal files by the same base
                            // name, so these companions are copied under their own names next to
                            // the database copies.
                            string filePath = System.IO.Path.Combine(_zentevan.Session.TempFilesPath, info.Name);
                            if (System.IO.File.Exists(filePath))
                            {
                                filePath = DeleteFileAndCreateFolder(filePath,info.Name);
                            }
                            _iphone.CopyFileFromDevice(info.Path, filePath);
                        }
                        else if ("Recordings.db-wal".Equals(info.Name))
                        {
                            string filePath = System.IO.Path.Combine(_zentevan.Session.TempFilesPath, info.Name);
                            if (System.IO.File.Exists(filePath))
                            {
                                filePath = DeleteFileAndCreateFolder(filePath, info.Name);
                            }
                            _iphone.CopyFileFromDevice(info.Path, filePath);

                        }
                        else if ("CloudRecordings.db-shm".Equals(info.Name))
                        {
                            string filePath = System.IO.Path.Combine(_zentevan.Session.TempFilesPath, info.Name);
                            if (System.IO.File.Exists(filePath))
                            {
                                filePath = DeleteFileAndCreateFolder(filePath, info.Name);
                            }
                            _iphone.CopyFileFromDevice(info.Path, filePath);
                           
                        }
                        else if ("CloudRecordings.db-wal".Equals(info.Name))
                        {
                            string filePath = System.IO.Path.Combine(_zentevan.Session.TempFilesPath, info.Name);
                            if (System.IO.File.Exists(filePath))
                            {
                                filePath = DeleteFileAndCreateFolder(filePath, info.Name);

                            }
                            _iphone.CopyFileFromDevice(info.Path, filePath);

                        }
                        else if ("AssetManifest.plist".Equals(info.Name))
                        {
                            // The manifest path is stored in a field because DeleteFile rewrites
                            // this copy and DeleteRecording uploads it.
                            AssetManifestTempPath = System.IO.Path.Combine(_zentevan.Session.TempFilesPath, info.Name);
                            if (System.IO.File.Exists(AssetManifestTempPath))
                            {
                                AssetManifestTempPath = DeleteFileAndCreateFolder(AssetManifestTempPath, info.Name);
                                
                            }
                            _iphone.CopyFileFromDevice(info.Path, AssetManifestTempPath);

                        }
                    }
                }
                catch (IOException hr)
                {
                    // The first failure ends the whole loop. HResultPublic keeps the low 16 bits
                    // of the HResult, and the value 112 is logged as the disk-full case; other
                    // IOException values are not logged.
                    if (HResultPublic(hr) == 112)
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("There is not enough space on the disk.");
                    }
                }
                catch (Exception ioe)
                {
                    // Any other failure is logged with the temp folder path, and the paths
                    // gathered before the failure are still used below.
                    ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Copy recordings to [{0}] failed.", _zentevan.Session.TempFilesPath));
                    ToolsHelper.SysLog.LogMessager.WriteInfo("StackTrace:" + ioe.StackTrace);
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Message:" + ioe.Message);
                }
            }

            // The result depends only on whether some .db copy path was recorded, not on whether
            // every file was copied.
            if (isExistCloudRecordingsDB)
            {
                DestinationPath = recordingsDBPath;
            }
            else
            {
                DestinationPath = cloudRecordingsDBPath;
            }
            if (string.IsNullOrEmpty(DestinationPath))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Reads HResult through reflection over the exception's public and non-public instance
        /// properties and returns its low 16 bits.
        /// </summary>
        public static int HResultPublic(Exception exception)
        {
            int result = 0;

            PropertyInfo[] properties = exception.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            if (properties != null && properties.Count() > 0)
            {
                // First throws if no property is named HResult. Example: 0x80070070 & 0xFFFF gives
                // 0x70, which is 112.
                result = (int)properties.Where(z => z.Name.Equals("HResult")).First().GetValue(exception, null) & 0xFFFF;
            }

            return result;
        }

        /// <summary>
        /// Makes room for a new copy: returns filePath when the old file can be deleted, otherwise
        /// a path under a new timestamp-named subfolder of the temp folder.
        /// </summary>
        private string DeleteFileAndCreateFolder(string filePath, string fileName)
        {
            string destinationFilePath = "";
            try
            {
                System.IO.File.Delete(filePath);
                destinationFilePath = filePath;
            }
            catch
            {
                // On any delete failure, such as a locked file, the copy goes to a fresh subfolder
                // so the old file is left alone; copies made within the same second share one
                // subfolder.
                filePath = System.IO.Path.Combine(_zentevan.Session.TempFilesPath, System.DateTime.Now.ToString("yyyyMMddHHMMss"));
                if (!System.IO.Directory.Exists(filePath))
                {
                    System.IO.Directory.CreateDirectory(filePath);
                }
                destinationFilePath = System.IO.Path.Combine(filePath, fileName);
            }

            return destinationFilePath;
        }

        /// <summary>
        /// Returns null when isReadDate is false, otherwise the entries read from DestinationPath,
        /// which may be an empty list.
        /// </summary>
        public List<RecordingEntry> GetRecordingFile(bool isReadDate)
        {
            List<RecordingEntry> list = null;
            if (isReadDate)
            {
                list = ReadRecording(DestinationPath, _fileList);
                if (list!=null&&list.Count>0)
                {
                    // The working database path is put only on the first entry, as a place for
                    // callers to read it from.
                    list[0].ExportPath = DestinationPath;
                }
            }

            return list;
        }


        /// <summary>
        /// Keys are Z_PK values to delete and values are the device paths of the matching audio
        /// files. Returns the row count of the last delete that ran: the ZCLOUDRECORDING delete
        /// when the cloud database is in use, otherwise the ZRECORDING delete.
        /// </summary>
        public int DeleteRecording(Dictionary<int, string> Dic_Z_PK)
        {
            int operate = 0;
            int localRows = 0;
            // With no working database path nothing happens and 0 is returned, with no failures
            // reported.
            if (!string.IsNullOrEmpty(DestinationPath))
            {
                if (File.Exists(DestinationPath))
                {
                    // StartSync is paired with EndSync in the finally block, so EndSync also runs
                    // when a query or upload throws.
                    _zentevan.StartSync();
                    try
                    {

                        string whereSql = CreateDeleteWhereSql(Dic_Z_PK);
                        using (SQLiteConnection cnn = new SQLiteConnection("Data Source=" + DestinationPath + ";" + "Version=3;"))
                        {
                            cnn.Open();
                            // The same key list is used for both tables, so Z_PK values are
                            // matched in ZRECORDING and, when present, in ZCLOUDRECORDING.
                            string strSql = "delete from ZRECORDING where Z_PK in (" + whereSql + ")";
                            using (SQLiteCommand command = new SQLiteCommand(cnn))
                            {
                                command.CommandText = strSql;
                                operate = command.ExecuteNonQuery();
                                localRows = operate;

                                // Resets the Recording counter in Z_PRIMARYKEY to the highest Z_PK
                                // left; with no rows left MAX gives NULL.
                                command.CommandText = "update Z_PRIMARYKEY set Z_MAX=(select Max(Z_PK) FROM ZRECORDING) WHERE Z_NAME='Recording'";
                                command.ExecuteNonQuery();

                                if (isExistCloudRecordingsDB)
                                {
                                    command.CommandText = "delete from ZCLOUDRECORDING where Z_PK in (" + whereSql + ")";
                                    operate = command.ExecuteNonQuery();

                                    command.CommandText = "update Z_PRIMARYKEY set Z_MAX=(select Max(Z_PK) FROM ZCLOUDRECORDING) WHERE Z_NAME='CloudRecording'";
                                    command.ExecuteNonQuery();
                                }
                                command.Dispose();
                            }
                            cnn.Close();
                        }
                        // Device files change only when at least one row was deleted from either
                        // table.
                        if (operate > 0 || localRows > 0)
                        {
                            // Writes the highest remaining Z_PK of the table in use into the first
                            // Z_PRIMARYKEY row before the database is uploaded.
                            QueryMax_Z_PK();
                            DeleteFile(Dic_Z_PK);

                            //清空Recordings目录

                            if (isExistCloudRecordingsDB)
                            {
                                // The device database and its -shm and -wal files are removed
                                // first, so the uploaded copy is not paired with the device's old
                                // write-ahead log and shared-memory files.
                                string deleteTempFilePath = "/Recordings/CloudRecordings.db";
                                _zentevan.FileSystem.DeleteFile(deleteTempFilePath);

                                string deleteShmTempFilePath = "/Recordings/CloudRecordings.db-shm";
                                string deleteWalTempFilePath = "/Recordings/CloudRecordings.db-wal";

                                _zentevan.FileSystem.DeleteFile(deleteShmTempFilePath);
                                _zentevan.FileSystem.DeleteFile(deleteWalTempFilePath);
                            }
                            else
                            {
                                string deleteTempFilePath = "/Recordings/Recordings.db";
                                _zentevan.FileSystem.DeleteFile(deleteTempFilePath);

                                string deleteShmTempFilePath = "/Recordings/Recordings.db-shm";
                                string deleteWalTempFilePath = "/Recordings/Recordings.db-wal";

                                _zentevan.FileSystem.DeleteFile(deleteShmTempFilePath);
                                _zentevan.FileSystem.DeleteFile(deleteWalTempFilePath);
                            }

                            //更新Recordings.db 和 AssetManifest.plist文件到设备

                            if (isExistCloudRecordingsDB)
                            {
                                // Uploads the edited local copy under the name that was removed
                                // above.
                                string deleteApplyFile = _zentevan.FileSystem.DriveLetter + "Recordings/CloudRecordings.db";
                                _zentevan.FileSystem.CopyFileToDevice(DestinationPath, deleteApplyFile);
                            }
                            else
                            {
                                string deleteApplyFile = _zentevan.FileSystem.DriveLetter + "Recordings/Recordings.db";
                                _zentevan.FileSystem.CopyFileToDevice(DestinationPath, deleteApplyFile);
                            }

                            // Uploads the manifest that DeleteFile has just rewritten without the
                            // deleted file names.
                            _zentevan.FileSystem.CopyFileToDevice(AssetManifestTempPath, recordingPlistPath);

                        }
                    }
                    finally
                    {
                        _zentevan.EndSync();
                    }
                }
                else
                {
                    // When the local copy has vanished, every requested recording is reported as
                    // failed under the message key MSG_TranResult_Failed_Not_Existed, and 0 is
                    // returned.
                    foreach (var item in Dic_Z_PK)
                    {
                        ResultDataManager.getInstence().AddFailedToCollection(item.Value, "MSG_TranResult_Failed_Not_Existed");
                    }
                }
            }
            return operate;


        }

        /// <summary>
        /// Joins the dictionary keys into a comma-separated list, e.g. keys 3 and 7 give "3,7"; a
        /// null or empty dictionary gives "".
        /// </summary>
        private string CreateDeleteWhereSql(Dictionary<int, string> Dic_Z_PK)
        {
            string whereSql = "";
            if (Dic_Z_PK != null && Dic_Z_PK.Count > 0)
            {
                foreach (var item in Dic_Z_PK)
                {
                    whereSql += item.Key.ToString() + ",";
                }
                // Only the trailing comma added by the last pass of the loop is removed.
                int index = whereSql.LastIndexOf(",");
                if (index == whereSql.Length - 1)
                {
                    whereSql = whereSql.Remove(index, 1);
                }

            }
            return whereSql;

        }

        /// <summary>
        /// Removes each listed recording's audio file and its side files from the device, and drops
        /// the matching entries from the local manifest copy.
        /// </summary>
        private void DeleteFile(Dictionary<int, string> Dic_Z_PK)
        {
            Dictionary<string, object> obj = null;
            if (!string.IsNullOrEmpty(AssetManifestTempPath) && File.Exists(AssetManifestTempPath))
            {
                // The manifest is loaded only when its local copy exists; otherwise the device
                // files are still removed and no manifest is written.
                obj = ((Dictionary<string, object>)(PListReadWrite.readPlist(AssetManifestTempPath)));
            }

            if (Dic_Z_PK != null && Dic_Z_PK.Count > 0)
            {
                foreach (var item in Dic_Z_PK)
                {
                    if (!string.IsNullOrEmpty(item.Value))
                    {
                        // The manifest is keyed by the bare file name, e.g. "Memo.m4a" for the
                        // path ".../Recordings/Memo.m4a".
                        string ExtFileName = System.IO.Path.GetFileName(item.Value);

                        string Removeext = System.IO.Path.GetExtension(item.Value);

                        if (_zentevan.FileSystem.FileExists(item.Value))
                        {
                            _zentevan.FileSystem.DeleteFile(item.Value);
                        }
                        // Replace swaps every occurrence of the extension, e.g. ".../Memo.m4a"
                        // gives ".../Memo.composition", a folder removed as a whole, and
                        // ".../Memo.waveform", a single file.
                        string composite = item.Value.Replace(Removeext, ".composition");
                        if (_zentevan.FileSystem.DirectoryExists(composite))
                        {
                            _zentevan.FileSystem.DeleteItem(composite);
                        }
                        string waveform = item.Value.Replace(Removeext, ".waveform");
                        if (_zentevan.FileSystem.FileExists(waveform))
                        {
                            _zentevan.FileSystem.DeleteFile(waveform);
                        }

                        if (obj!=null&&obj.ContainsKey(ExtFileName))
                        {
                            obj.Remove(ExtFileName);
                        }
                    }
                }

                // The manifest is written back as XML only when it was loaded and there were
                // entries to process.
                if (!string.IsNullOrEmpty(AssetManifestTempPath) && obj!=null)
                {
                    PListReadWrite.writeXml(obj, AssetManifestTempPath);
                }
            }
            
        }

        /// <summary>
        /// Sets Z_MAX of the Z_PRIMARYKEY row with the smallest Z_ENT to the highest Z_PK in the
        /// table in use, and returns the number of rows updated.
        /// </summary>
        private int QueryMax_Z_PK()
        {
            int result = 0;
            int pNumber = 0;
            using (SQLiteConnection cnn = new SQLiteConnection("Data Source=" + DestinationPath + ";" + "Version=3;"))
            {
                cnn.Open();
                object maxValue = null;
                using (SQLiteCommand command = new SQLiteCommand(cnn))
                {
                    if (isExistCloudRecordingsDB)
                    {
                        command.CommandText = "select Max(Z_PK) from ZCLOUDRECORDING";
                    }
                    else
                    {
                        command.CommandText = "select Max(Z_PK) from ZRECORDING";
                    }

                    maxValue = command.ExecuteScalar();
                    command.Dispose();
                }
                // An empty table gives DBNull, so Z_MAX is set to 0.
                if (maxValue != DBNull.Value)
                {
                    pNumber = Convert.ToInt32(maxValue);
                }
                // The value is put into the SQL text as a number, e.g. a highest key of 12 gives
                // "SET Z_MAX =12".
                using (SQLiteCommand command = new SQLiteCommand("UPDATE Z_PRIMARYKEY SET Z_MAX =" + pNumber.ToString() + " WHERE Z_ENT =(SELECT MIN(Z_ENT) FROM Z_PRIMARYKEY)", cnn))
                {
                    result = command.ExecuteNonQuery();
                    command.Dispose();
                }
                cnn.Close();
            }

            return result;
        }

        /// <summary>
        /// Reads ZRECORDING, then ZCLOUDRECORDING when the cloud database is in use, into one list
        /// in that order, each part sorted by Z_PK.
        /// </summary>
        private List<RecordingEntry> ReadRecording(string DestinationPath, List<IPhoneConnector.IPhoneFileInfo> FileList)
        {
            List<RecordingEntry> list = new List<RecordingEntry>();
            if (File.Exists(DestinationPath))
            {
                try
                {
                    using (SQLiteConnection cnn = new SQLiteConnection("Data Source=" + DestinationPath + ";" + "Version=3;"))
                    {
                        cnn.Open();

                        string recordingsSql = "";
                        // The ZITUNESPERSISTENTID column is selected only for device versions
                        // 5.0.0 and later; older versions use the shorter column list.
                        if (new Version(_zentevan.DeviceInfo.Version) >= new Version("5.0.0"))
                        {
                            recordingsSql = "select Z_PK,ZDATE,ZITUNESPERSISTENTID,ZCUSTOMLABEL,ZPATH,ZDURATION from ZRECORDING order by Z_PK";
                        }
                        else
                        {
                            recordingsSql = "select Z_PK,ZDATE,ZCUSTOMLABEL,ZPATH,ZDURATION from ZRECORDING order by Z_PK";
                        }

                        using (SQLiteCommand command = new SQLiteCommand(cnn))
                        {
                            command.CommandText = recordingsSql;
                            using (SQLiteDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    RecordingEntry recordingInfo = new RecordingEntry();

                                    // Each NULL column becomes 0 or "", so a row with missing
                                    // values still yields an entry.
                                    recordingInfo.Z_PK = reader["Z_PK"] == DBNull.Value ? 0 : Convert.ToInt32(reader["Z_PK"]);
                                    string ZCUSTOMLABEL = reader["ZCUSTOMLABEL"] != DBNull.Value ? reader["ZCUSTOMLABEL"].ToString() : "";
                                    recordingInfo.Path = reader["ZPATH"] != DBNull.Value ? FormatPath(reader["ZPATH"].ToString()) : "";

                                    if (new Version(_zentevan.DeviceInfo.Version) >= new Version("5.0.0"))
                                    {
                                        // Pid is filled only when the column was selected, that is
                                        // on 5.0.0 and later.
                                        recordingInfo.Pid = reader["ZITUNESPERSISTENTID"] != DBNull.Value ? (long)(reader["ZITUNESPERSISTENTID"]) : 0;
                                    }

                                    // ZDATE is column 1 in both queries, so it is read by position
                                    // as a double.
                                    recordingInfo.Recorded = reader.IsDBNull(1) ? 0 : reader.GetDouble(1);
                                    recordingInfo.Timelength = reader["ZDURATION"] != DBNull.Value ? Convert.ToDouble(reader["ZDURATION"]) : 0;
                                    recordingInfo.Name = GetRecordName(recordingInfo.Path, ZCUSTOMLABEL);
                                    // Size comes from the device listing, not from the database;
                                    // names not found there give 0.
                                    recordingInfo.Sizelength = RecordSize(recordingInfo.Path, FileList);

                                    list.Add(recordingInfo);


                                }
                            }
                            // Cloud rows are appended after the local ones and always read Pid,
                            // since the cloud query always selects it.
                            if (isExistCloudRecordingsDB)
                            {
                                command.CommandText = "select Z_PK,ZDATE,ZITUNESPERSISTENTID,ZCUSTOMLABEL,ZPATH,ZDURATION from ZCLOUDRECORDING order by Z_PK";
                                using (SQLiteDataReader reader = command.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        RecordingEntry recordingInfo = new RecordingEntry();

                                        recordingInfo.Z_PK = reader["Z_PK"] == DBNull.Value ? 0 : Convert.ToInt32(reader["Z_PK"]);
                                        string ZCUSTOMLABEL = reader["ZCUSTOMLABEL"] != DBNull.Value ? reader["ZCUSTOMLABEL"].ToString() : "";
                                        recordingInfo.Path = reader["ZPATH"] != DBNull.Value ? FormatPath(reader["ZPATH"].ToString()) : "";

                                        recordingInfo.Pid = reader["ZITUNESPERSISTENTID"] != DBNull.Value ? (long)(reader["ZITUNESPERSISTENTID"]) : 0;

                                        recordingInfo.Recorded = reader.IsDBNull(1) ? 0 : reader.GetDouble(1);
                                        recordingInfo.Timelength = reader["ZDURATION"] != DBNull.Value ? Convert.ToDouble(reader["ZDURATION"]) : 0;
                                        recordingInfo.Name = GetRecordName(recordingInfo.Path, ZCUSTOMLABEL);
                                        recordingInfo.Sizelength = RecordSize(recordingInfo.Path, FileList);

                                        list.Add(recordingInfo);
                                    }
                                }
                            }
                        }
                        cnn.Close();
                    }
                }
                catch (SQLiteException ex)
                {
                    // A failure is logged and the rows read so far are returned, so callers may
                    // get a partial or empty list.
                    ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                }
            }
            return list;
        }

        /// <summary>
        /// A non-empty custom label wins; otherwise the file name without the drive-letter
        /// "Recordings/" prefix and without its last extension is used, e.g. "Memo.m4a" gives
        /// "Memo".
        /// </summary>
        private string GetRecordName(string Path, string Zcustomlabel)
        {
            if (string.IsNullOrEmpty(Zcustomlabel))
            {

                string recordName = Path.Replace(_zentevan.FileSystem.DriveLetter + "Recordings/", "");
                if (recordName.Contains("."))
                {
                    recordName = recordName.Substring(0, recordName.LastIndexOf("."));
                }

                return recordName;
            }
            return Zcustomlabel;
        }

        /// <summary>
        /// Keeps only the file name from the database path and places it under the device
        /// Recordings folder on the drive letter, e.g. "a/b/Memo.m4a" gives DriveLetter +
        /// "Recordings/Memo.m4a"; a path with no "/" gives "".
        /// </summary>
        private string FormatPath(string Path)
        {
            if (!string.IsNullOrEmpty(Path) && Path.Contains("/"))
            {
                int index = Path.LastIndexOf("/");
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append("/Recordings");
                // The substring keeps the leading "/", and the leading slash of "/Recordings" is
                // removed next so the drive letter can be put in front.
                sb.Append(Path.Substring(index, Path.Length - index));
                Path = sb.ToString();
                if (Path.StartsWith("/"))
                {
                    Path = Path.Remove(0, 1);
                }

                Path = _zentevan.FileSystem.DriveLetter + Path;
                return Path;
            }
            return "";
        }

        /// <summary>
        /// Finds the recording's file name in the /Recordings listing and returns its size, or 0
        /// for an empty path, a missing listing or no match.
        /// </summary>
        private long RecordSize(string Path, List<IPhoneConnector.IPhoneFileInfo> FileList)
        {
            long size = 0;
            if (!string.IsNullOrEmpty(Path) && FileList != null && FileList.Count > 0)
            {
                string recordingName = Path.Replace(_zentevan.FileSystem.DriveLetter + "Recordings/", "");
                // Only listing entries whose names contain ".m4a" are compared, and the first
                // exact name match is used.
                var list = FileList.Where(p => p.Name.Contains(".m4a"));
                foreach (var item in list)
                {
                    if (recordingName == item.Name)
                    {
                        size = item.Size;
                        break;
                    }
                }
            }
            return size;
        }

        /// <summary>
        /// Turns a duration in seconds into text; DBNull and -1 give "0:00".
        /// </summary>
        private string FormatTime(object RecordLength)
        {
            if (RecordLength != DBNull.Value)
            {
                double seconds = Convert.ToDouble(RecordLength);

                if (seconds != -1)
                {
                    // 7.4 gives "0:07" and 30.6 gives "0:30"; 60 or more gives minutes rounded to
                    // two places, e.g. 125 gives "2.08"; exactly 9 matches neither of the first
                    // two tests and gives "0.15".
                    if (seconds < 9)
                        return "0:0" + Math.Floor(seconds);
                    else if (seconds > 9 && seconds < 60)
                        return "0:" + Math.Floor(seconds);
                    else
                        return Math.Round((seconds / 60), 2).ToString();
                }
                else
                {
                    return "0:00";
                }
            }
            return "0:00";
        }

        /// <summary>
        /// Returns "" for 0; otherwise the helper turns the stored timestamp into a date using the
        /// device's UTC offset, formatted as "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        public string GetDate(double date)
        {
            string time = "";
            if (date != 0)
            {
                // Without a ZenteVan the offset is 0.
                long timer = _zentevan != null ? _zentevan.DeviceInfo.TimeZoneOffsetFromUTC : 0;
                time = Helpers.GetDateTimeFromTimeStamp2001(date, timer).ToString("yyyy-MM-dd HH:mm:ss");
            }
           
            return time;
        }

    }
}
