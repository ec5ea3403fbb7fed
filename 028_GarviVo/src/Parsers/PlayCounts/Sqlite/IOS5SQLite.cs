/*
 * Copies a device's MediaLibrary.sqlitedb database, with its "-shm" and "-wal" companion files,
 * into the session temp folder and opens a SQLite connection on the local copy. It then reads
 * per-item play statistics from that copy. The constructor first checks that the temp drive has
 * more free space than the three device files together, and throws OutOfDiskSpaceException
 * otherwise. Each file is copied with up to three attempts, and an attempt counts as done when the
 * local size matches the device size. GetPlayCoutsAndRating must run after a successful
 * construction, because it queries the connection that the constructor opens.
 */
using GarviVo.Exceptions;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;

namespace GarviVo.Parsers.PlayCounts.Sqlite
{
    /// <summary>
    /// class for reading sqlite database on iOS5 device.
    /// </summary>
    public class IOS5Sqlite : SqliteTables
    {
        /// <summary>
        /// Local temp path of the main database copy, which is the file the connection opens; it is
        /// set only when the free-space check passes.
        /// </summary>
        protected string _localLibraryFile;
        /// <summary>
        /// Local path of the "-shm" copy, named after the main copy so that SQLite finds it in the
        /// same folder.
        /// </summary>
        protected string _localLibrarySHMFile;
        /// <summary>
        /// Local path of the "-wal" copy; SQLite looks for it beside the main file under the same
        /// base name, so any changes still held in the device's WAL are seen.
        /// </summary>
        protected string _localLibraryWALFile;
        protected string _localArtWorkDatFile;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="pod"></param>
        public IOS5Sqlite(ZenteVan pod)
            : base(pod)
        {
            // Free space is measured on the root of the drive that holds the session temp folder,
            // because that is where all three copies are written.
            DriveInfo driveInfo = new DriveInfo(new DirectoryInfo(_zenteVan.Session.TempFilesPath).Root.ToString());
            long lDestFreeSize = driveInfo.AvailableFreeSpace;
            long lSrcFileSize = 0;
            long lLibraryFileSize = 0;
            long lLibrarySHMSize = 0;
            long lLibraryWALSize = 0;
            // A device file that does not exist counts as size 0, so a database without companion
            // files still passes the space check.
            if (_zenteVan.FileSystem.FileExists(_zenteVan.FileSystem.ITunesFolderPath + @"\MediaLibrary.sqlitedb"))
            {
                lLibraryFileSize = _zenteVan.FileSystem.GetFileLength(_zenteVan.FileSystem.ITunesFolderPath + @"\MediaLibrary.sqlitedb");
            }
            if (_zenteVan.FileSystem.FileExists(_zenteVan.FileSystem.ITunesFolderPath + @"\MediaLibrary.sqlitedb-shm"))
            {
                lLibrarySHMSize = _zenteVan.FileSystem.GetFileLength(_zenteVan.FileSystem.ITunesFolderPath + @"\MediaLibrary.sqlitedb-shm");
            }
            if (_zenteVan.FileSystem.FileExists(_zenteVan.FileSystem.ITunesFolderPath + @"\MediaLibrary.sqlitedb-wal"))
            {
                lLibraryWALSize = _zenteVan.FileSystem.GetFileLength(_zenteVan.FileSystem.ITunesFolderPath + @"\MediaLibrary.sqlitedb-wal");
            }
            // Needed space is the sum of the three files, for example 40 MB + 32 KB + 4 MB, which
            // is about 44 MB.
            lSrcFileSize = lLibraryFileSize + lLibrarySHMSize + lLibraryWALSize;
            // The comparison is strict, so free space exactly equal to the total is refused.
            if (lDestFreeSize > lSrcFileSize)
            {
                _localLibraryFile = Path.Combine(_zenteVan.Session.TempFilesPath, "MediaLibrary.sqlitedb");
                _localLibrarySHMFile = Path.Combine(_zenteVan.Session.TempFilesPath, "MediaLibrary.sqlitedb-shm");
                _localLibraryWALFile = Path.Combine(_zenteVan.Session.TempFilesPath, "MediaLibrary.sqlitedb-wal");

                // Up to three copy attempts; the counter only limits retries, and if all three
                // fail the loop ends without an error and the code goes on with whatever file is
                // present.
                int i = 3;
                for (; i > 0; i--)
                {
                    // A stale copy from an earlier run is removed first, so an old file of the
                    // right size cannot pass as a fresh copy; a failed delete is logged and the
                    // copy is still attempted.
                    if (File.Exists(_localLibraryFile))
                    {
                        try
                        {
                            File.Delete(_localLibraryFile);
                        }
                        catch (Exception ex)
                        {
                            ToolsHelper.SysLog.LogMessager.Write(ex.Message, ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                        }
                    }
                    _zenteVan.FileSystem.CopyFileFromDevice(_zenteVan.FileSystem.ITunesFolderPath + @"\MediaLibrary.sqlitedb", _localLibraryFile);
                    // Success means the file exists and its length equals the size read from the
                    // device; for example, 41,943,040 local bytes against 41,943,040 on the device
                    // stops the loop.
                    if (File.Exists(_localLibraryFile) && new FileInfo(_localLibraryFile).Length == lLibraryFileSize)
                    {
                        break;
                    }
                }
                i = 3;
                for (; i > 0; i--)
                {
                    if (File.Exists(_localLibrarySHMFile))
                    {
                        try
                        {
                            File.Delete(_localLibrarySHMFile);
                        }
                        catch (Exception ex)
                        {
                            ToolsHelper.SysLog.LogMessager.Write(ex.Message, ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                        }
                    }
                    // Same copy-and-verify steps as for the main file, here for the "-shm" file;
                    // when the device has none, the expected size is 0.
                    _zenteVan.FileSystem.CopyFileFromDevice(_zenteVan.FileSystem.ITunesFolderPath + @"\MediaLibrary.sqlitedb-shm", _localLibrarySHMFile);
                    if (File.Exists(_localLibrarySHMFile) && new FileInfo(_localLibrarySHMFile).Length == lLibrarySHMSize)
                    {
                        break;
                    }
                }
                i = 3;
                for (; i > 0; i--)
                {
                    if (File.Exists(_localLibraryWALFile))
                    {
                        try
                        {
                            File.Delete(_localLibraryWALFile);
                        }
                        catch (Exception ex)
                        {
                            ToolsHelper.SysLog.LogMessager.Write(ex.StackTrace, ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                        }
                    }
                    // The "-wal" file is copied last, with the same three-attempt size check.
                    _zenteVan.FileSystem.CopyFileFromDevice(_zenteVan.FileSystem.ITunesFolderPath + @"\MediaLibrary.sqlitedb-wal", _localLibraryWALFile);
                    if (File.Exists(_localLibraryWALFile) && new FileInfo(_localLibraryWALFile).Length == lLibraryWALSize)
                    {
                        break;
                    }
                }

                // Initialize sqlite connection.
                _mediaLibraryConnection = new SQLiteConnection("Data Source=" + _localLibraryFile + ";Version=3;");
                // The connection string names only the main copy, so SQLite picks up the companion
                // files by their shared base name.
                _mediaLibraryConnection.Open();
            }
            else
            {
                // Raised before any file is copied, naming the drive that lacks space.
                throw new OutOfDiskSpaceException("MSG_COM_System_Out_Of_Space", new string[] { driveInfo.Name });
            }
        }

        /// <summary>
        /// iOS5 and above, read data from MediaLibrary.sqlitedb
        /// </summary>
        /// <returns></returns>
        public override List<Entry> GetPlayCoutsAndRating()
        {
            // The device's UTC offset is applied to every play date, and 0 is used when there is
            // no device object.
            long timeZoneOffsetFromUTC = _zenteVan != null ? _zenteVan.DeviceInfo.TimeZoneOffsetFromUTC : 0;

            List<Entry> entries = new List<Entry>();
            // The inner join keeps only statistics rows whose item_pid also exists in the item
            // table, and the rows come back sorted by item_pid.
            using (SQLiteCommand cmd = new SQLiteCommand("select a.item_pid, date_played, play_count_user, user_rating "
                                                        + "from item_stats as a inner join item as b on a.item_pid=b.item_pid order by a.item_pid", _mediaLibraryConnection))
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
                                // The play date is read as a decimal, rounded, and converted to an
                                // unsigned 32-bit value; a NULL, negative or too-large value
                                // throws here and only leaves DateLastPlayed unset.
                                entry.DateLastPlayed = Helpers.GetDateTimeFromTimeStamp2001(Convert.ToUInt32(Math.Round(reader.GetDecimal(1))), timeZoneOffsetFromUTC);
                            }
                            catch
                            { }
                            // A NULL or non-integer play count or rating throws, which sends the
                            // row to the outer catch.
                            entry.PlayCount = reader.GetInt32(2);
                            entry.Rating = reader.GetInt32(3);
                            entries.Add(entry);
                        }
                        catch (Exception ex)
                        {
                            // A row that fails is logged and left out, and reading continues with
                            // the next row.
                            ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                        }
                    }
                }
            }
            // Rows that failed are absent from the result, so the list can be shorter than the
            // number of rows in the query.
            return entries;
        }
    }
}
