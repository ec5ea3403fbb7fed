/*
 * Copies the device's Dynamic.itdb database from the iTunes Library.itlp folder into the session
 * temp folder as dynamic.itdb and opens a SQLite connection on that copy. It then reads play
 * statistics from the item_stats table. The constructor refuses to start when the temp drive's
 * free space is not larger than the device file. It retries the copy up to three times until the
 * local size matches. Any exception during copying is logged and rethrown. GetPlayCoutsAndRating
 * relies on the connection opened by the constructor.
 */
using GarviVo.Exceptions;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;

namespace GarviVo.Parsers.PlayCounts.Sqlite
{
    /// <summary>
    /// class for reading sqlite database on iOS device.
    /// </summary>
    public class IOSSqlite : SqliteTables
    {
        /// <summary>
        /// Local temp path of the copied database; the connection opens on it.
        /// </summary>
        protected string _localDynamicFile;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="pod"></param>
        public IOSSqlite(ZenteVan pod)
            : base(pod)
        {
            // Free space is measured on the root of the temp folder's drive, where the copy is
            // written.
            DriveInfo driveInfo = new DriveInfo(new DirectoryInfo(_zenteVan.Session.TempFilesPath).Root.ToString());
            long lDestFreeSize = driveInfo.AvailableFreeSpace;
            long lSrcFileSize = 0;
            long lDynamicFileSize = 0;
            // If the device file is missing, its size stays 0, so the space check needs only more
            // than 0 free bytes.
            if (_zenteVan.FileSystem.FileExists(_zenteVan.FileSystem.ITunesFolderPath + @"\iTunes Library.itlp\Dynamic.itdb"))
            {
                lDynamicFileSize = _zenteVan.FileSystem.GetFileLength(_zenteVan.FileSystem.ITunesFolderPath + @"\iTunes Library.itlp\Dynamic.itdb");
            }
            lSrcFileSize = lDynamicFileSize;
            if (lDestFreeSize > lSrcFileSize)
            {
                // The local copy is named in lower case, unlike the device file.
                _localDynamicFile = Path.Combine(_zenteVan.Session.TempFilesPath, "dynamic.itdb");

                // An exception during the copy is logged and rethrown, so no connection is
                // opened on a missing or partial file.
                try
                {
                    // At most three attempts; after three size mismatches, the loop ends without
                    // throwing and the connection is still opened.
                    int i = 3;
                    for (; i > 0; i--)
                    {
                        // An old copy is deleted first, so it cannot pass the size check; a failed
                        // delete is logged and the copy still runs.
                        if (File.Exists(_localDynamicFile))
                        {
                            try
                            {
                                File.Delete(_localDynamicFile);
                            }
                            catch (Exception ex)
                            {
                                ToolsHelper.SysLog.LogMessager.Write(ex.Message, ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                            }
                        }
                        _zenteVan.FileSystem.CopyFileFromDevice(_zenteVan.FileSystem.ITunesFolderPath + @"\iTunes Library.itlp\Dynamic.itdb", _localDynamicFile);
                        // A copy counts as done when its length equals the device length, for
                        // example 2,097,152 bytes on both sides.
                        if (File.Exists(_localDynamicFile) && new FileInfo(_localDynamicFile).Length == lDynamicFileSize)
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.Write(ex.Message, ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                    // The rethrow keeps the original stack trace and ends construction, so no
                    // connection is created.
                    throw;
                }

                // Initialize sqlite connection.
                _dynamicConnection = new SQLiteConnection("Data Source=" + _localDynamicFile + ";Version=3;");
                // Opening here makes the object ready for queries as soon as construction returns.
                _dynamicConnection.Open();
            }
            else
            {
                // Raised without copying anything, and the message names the drive that lacks
                // space.
                throw new OutOfDiskSpaceException("MSG_COM_System_Out_Of_Space", new string[] { driveInfo.Name });
            }
        }

        /// <summary>
        /// Read Data form dynamic.itdb.
        /// </summary>
        /// <returns></returns>
        public override List<Entry> GetPlayCoutsAndRating()
        {
            // The device's UTC offset is applied to every play date, and 0 is used when there is
            // no device object.
            long timeZoneOffsetFromUTC = _zenteVan != null ? _zenteVan.DeviceInfo.TimeZoneOffsetFromUTC : 0;
            List<Entry> entries = new List<Entry>();
            // Unlike the MediaLibrary reader, there is no join with an item table, so every
            // statistics row is read, sorted by item_pid.
            using (SQLiteCommand cmd = new SQLiteCommand("select item_pid, date_played, play_count_user, user_rating from item_stats order by item_pid", _dynamicConnection))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    Entry entry = null;
                    while (reader.Read())
                    {
                        try
                        {
                            entry = new Entry
                            {
                                PersistentID = reader.GetInt64(0).ToString(), //  persistent_id
                            };
                            try
                            {
                                // The date is read as a decimal, rounded, and converted to a
                                // 32-bit unsigned value; a NULL or out-of-range value throws here
                                // and leaves DateLastPlayed unset, while the row is still kept.
                                entry.DateLastPlayed = Helpers.GetDateTimeFromTimeStamp2001(Convert.ToUInt32(Math.Round(reader.GetDecimal(1))), timeZoneOffsetFromUTC);
                            }
                            catch
                            { }
                            // A NULL or non-integer count or rating throws, and the outer catch
                            // drops the row.
                            entry.PlayCount = reader.GetInt32(2);
                            entry.Rating = reader.GetInt32(3);
                            entries.Add(entry);
                        }
                        catch (Exception ex)
                        {
                            // The failed row is logged and skipped, and reading continues.
                            ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                        }
                    }
                }
            }
            // The list keeps query order and leaves out only the rows that failed.
            return entries;
        }
    }
}
