/*
 * Builds a list of purchased tracks from a device media library that has been copied to a local
 * SQLite database. GetPurchases is the entry point and the call that must come first: it records
 * the device version, the local database path, the device object and the listing of the Purchases
 * folder in fields. GetPurchaseLibraryData and the artwork helpers then read those fields. The
 * version picks one of three queries and one of two artwork sources: rows in the database's
 * artwork tables from version 9 on, or the download-info plist files in the Purchases folder below
 * 9. CheckForUpdate compares the modification times of the device library files against a given
 * time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using IPhoneConnector;
using GarviVo.DataTypes;
using GarviVo.Parsers.iTunesDB;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;
using System.Data.SQLite;
using Utilities.Plist;
using System.Text;
using System.Windows;
using System.Windows.Interop;

namespace GarviVo.Parsers.Purchases
{
    /// <summary>
    /// Class to read and analyze purchased files
    /// </summary>
    public class PurchaseOperation
    {
        /// <summary>
        /// Source of every device path, the file system, the device version and the local database
        /// path; when it is null, GetPurchases returns null.
        /// </summary>
        private ZenteVan _zenteVan;
        private IPhone iPhone;
        /// <summary>
        /// Listing of the device Purchases folder, filled by GetPurchases; GetPurchaseArtwork takes
        /// its plist files from here, so it only works after GetPurchases has run.
        /// </summary>
        public List<IPhoneFileInfo> FileList;
        /// <summary>
        /// Local SQLite file used in every connection string; it stays empty until GetPurchases
        /// assigns it.
        /// </summary>
        private string DestinationPath = "";
        /// <summary>
        /// Holds 5.0.0 until GetPurchases replaces it with the device version; its major number
        /// chooses the query (9 and up, 7 to 8, or below 7) and the artwork source.
        /// </summary>
        private System.Version _currVerion = new Version(5, 0, 0);

        public PurchaseOperation(ZenteVan zenteVan)
        {
            _zenteVan = zenteVan;
        }

        #region General Info

        /// <summary>
        /// Get Purchases
        /// </summary>
        public PurchasesInfo GetPurchases()
        {
            // Created before the checks, but every failed check returns null instead; an empty
            // Purchases folder returns this object with PurchasesTracks left unset.
            PurchasesInfo purchases = new PurchasesInfo();
            if (_zenteVan == null)
                return null;
            if (string.IsNullOrEmpty(_zenteVan.MediaDBPath))
                return null;
            // Has to be set before GetPurchaseLibraryData runs, because both the query text and
            // the artwork path depend on it.
            _currVerion = _zenteVan.DeviceInfo.Version.ConverStringToVersion();
            DestinationPath = _zenteVan.MediaDBPath;
            iPhone = _zenteVan.iPhoneObject as IPhone;
            if (iPhone == null)
                return null;
            // DriveLetter is joined with no separator here, as it is for the other device paths in
            // this class.
            string pPath = _zenteVan.FileSystem.DriveLetter + "Purchases";
            FileList = iPhone.GetItemsInDirectory(pPath);
            // Tracks are read only when the Purchases folder lists at least one item; otherwise
            // the method logs and returns the empty result.
            if (FileList != null && FileList.Count() > 0)
            {
                purchases.PurchasesTracks = GetPurchaseLibraryData();
            }
            else
            {
                LogMessager.WriteInfo("not have music store download files.");
            }

            return purchases;
        }
        /// <summary>
        /// Runs only when item_store has a sync_in_my_library column and the loaded track list is
        /// not empty; it reads the item_pid and sync_id of flagged rows and searches the tracks by
        /// DBId; any error is logged, not thrown.
        /// </summary>
        private void GetCloudMusicLibrary()
        {
            if(CheckTableFieldIsExist("item_store", "sync_in_my_library"))
            {
                // A null BindingList yields null here, which skips the query entirely.
                List<Track> trackList = _zenteVan.Tracks.BindingList != null ? _zenteVan.Tracks.BindingList.ToList() : null;
                if (trackList != null && trackList.Count > 0)
                {
                    string selectClause = "select item_pid,sync_id from item_store where sync_in_my_library =1";
                    using (SQLiteConnection libraryConnection = new SQLiteConnection("Data Source=" + DestinationPath + ";Version=3;"))
                    {
                        try
                        {
                            libraryConnection.Open();
                            using (SQLiteCommand cmd = new SQLiteCommand(selectClause, libraryConnection))
                            {
                                using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                                {
                                    while (dataReader.Read())
                                    {
                                        // The value is parsed from its string form; a value that
                                        // does not parse throws into the catch below, which ends
                                        // the loop.
                                        long syncid = dataReader["sync_id"] != null ? long.Parse(dataReader["sync_id"].ToString()) : 0;
                                        trackList.Find(t => t.DBId == syncid);

                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogMessager.WriteInfo("Get in_my_library music exception:" + ex.Message);
                        }
                        finally
                        {
                            // The finally block closes the connection whether the read succeeded
                            // or threw.
                            if (libraryConnection.State != ConnectionState.Closed)
                            {
                                libraryConnection.Close();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reports whether a table's stored CREATE statement mentions a field; empty arguments, a
        /// missing table or any error all give false.
        /// </summary>
        private bool CheckTableFieldIsExist(string tableName, string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName) || string.IsNullOrEmpty(tableName))
            {
                return false;
            }
            // The table name is passed as a parameter, and the match is on tbl_name in
            // sqlite_master where type is table.
            StringBuilder sqlBuilder = new StringBuilder("SELECT sql FROM sqlite_master WHERE type='table' and tbl_name = @tableName");
            string fieldString = "";
            using (SQLiteConnection libraryConnection = new SQLiteConnection("Data Source=" + this.DestinationPath + ";Version=3;"))
            {
                try
                {
                    libraryConnection.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder.ToString(), libraryConnection))
                    {
                        cmd.Parameters.AddWithValue("@tableName", tableName);
                        using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                // Only the first row is used; a NULL sql value leaves the string
                                // empty, which makes the result false.
                                fieldString = dataReader["sql"] != DBNull.Value ? dataReader["sql"].ToString() : "";
                                break;
                            }
                        }
                    }
                    
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Check table field exception:"+ ex.Message);
                }
                finally
                {
                    if (libraryConnection.State != ConnectionState.Closed)
                    {
                        libraryConnection.Close();
                    }
                }
            }
            // The test is a case-insensitive substring search of the whole CREATE text. For
            // example, tableName "item_store" and fieldName "sync_in_my_library" give true when
            // that text contains "SYNC_IN_MY_LIBRARY" in any letter case.
            if (!string.IsNullOrEmpty(fieldString))
            {
                fieldString = fieldString.ToLower();
                if (fieldString.Contains(fieldName.ToLower()))
                {
                    return true;
                }
                else return false;
            }
            else return false;
        }

        #endregion

        #region Purchases
        /// <summary>
        /// Get purchase play list.
        /// Read from sql
        /// </summary>
        private List<Track> GetPurchaseLibraryData()
        {
            // Returned even after an exception, so a failure partway through keeps the tracks
            // already added.
            List<Track> trackList = new List<Track>();
            try
            {
                // Artwork folder for version 9 and up; GetPurchaseArtworkFromSqlite trims its
                // leading slash before appending it to DriveLetter.
                string dbDirPath = @"/iTunes_Control/iTunes/Artwork/Originals/";
                string selectClause = "";
                if (_currVerion.Major >=9)
                {
                    // Version 9 and up has no WHERE filter, so every item row qualifies as long as
                    // its file lies under a Purchases or CloudAssets base path and exists.
                    selectClause = @"select item.item_pid,item_extra.title,item_extra.year,item.media_type,item_artist,album,genre,album_artist,item.disc_number,item.track_number,base_location.path,location,item_extra.total_time_ms,item_extra.file_size,item_stats.user_rating,item_stats.play_count_user,item_stats.has_been_played,item_stats.date_played,composer.composer,item_extra.disc_count,item_extra.track_count,item_extra.media_kind,is_ota_purchased 
from item left join item_extra on item_extra.item_pid = item.item_pid left join item_store on item_store.item_pid = item.item_pid left join item_stats on item_stats.item_pid = item.item_pid left join base_location on base_location.base_location_id = item.base_location_id left join item_artist on item.item_artist_pid = item_artist.item_artist_pid left join album on item.album_pid = album.album_pid left join album_artist 
on item.album_artist_pid = album_artist.album_artist_pid left join genre on genre.genre_id= item.genre_id left join composer on composer.composer_pid= item.composer_pid";
                }
                else if(_currVerion.Major >=7 && _currVerion.Major < 9)
                {
                    // Versions 7 and 8 use the same joins and columns, but only rows where
                    // is_ota_purchased is 1 are kept.
                    selectClause = @"select item.item_pid,item_extra.title,item_extra.year,item.media_type,item_artist,album,genre,album_artist,item.disc_number,item.track_number,base_location.path,location,item_extra.total_time_ms,item_extra.file_size,item_stats.user_rating,item_stats.play_count_user,item_stats.has_been_played,item_stats.date_played,composer.composer,item_extra.disc_count,item_extra.track_count,item_extra.media_kind,is_ota_purchased 
from item left join item_extra on item_extra.item_pid = item.item_pid left join item_store on item_store.item_pid = item.item_pid left join item_stats on item_stats.item_pid = item.item_pid left join base_location on base_location.base_location_id = item.base_location_id left join item_artist on item.item_artist_pid = item_artist.item_artist_pid left join album on item.album_pid = album.album_pid left join album_artist 
on item.album_artist_pid = album_artist.album_artist_pid left join genre on genre.genre_id= item.genre_id left join composer on composer.composer_pid= item.composer_pid where is_ota_purchased = 1";
                }
                else
                {
                    // Below version 7 the select list omits has_been_played and is_ota_purchased;
                    // the reader loop never reads those two columns, so the same mapping serves
                    // all three queries.
                    selectClause = @"select item.item_pid,item_extra.title,item_extra.year,item.media_type,item_artist,album,genre,album_artist,item.disc_number,item.track_number,base_location.path,location,item_extra.total_time_ms,item_extra.file_size,item_stats.user_rating,item_stats.play_count_user,item_stats.date_played,composer.composer,item_extra.disc_count,item_extra.track_count,item_extra.media_kind from item left join item_extra on item_extra.item_pid = item.item_pid left join item_stats on item_stats.item_pid = item.item_pid left join base_location on base_location.base_location_id = item.base_location_id left join item_artist on item.item_artist_pid = item_artist.item_artist_pid left join album_artist on item.album_artist_pid = album_artist.album_artist_pid left join album on item.album_pid = album.album_pid left join genre on genre.genre_id= item.genre_id left join composer on composer.composer_pid= item.composer_pid where is_ota_purchased = 1";
                }
                using (SQLiteConnection libraryConnection = new SQLiteConnection("Data Source=" + DestinationPath + ";Version=3;"))
                {
                    // The connection stays open through the whole loop because the version 9
                    // artwork lookup runs its own command on it for each track.
                    libraryConnection.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(selectClause, libraryConnection))
                    {
                        using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                string tFilePath = "";

                                // The file path is built from base_location.path plus this
                                // location, and a row missing either one is skipped.
                                string loc = dataReader["location"] != DBNull.Value ? dataReader["location"].ToString() : "";
                                // base_location.path
                                string basePath = dataReader["path"] != DBNull.Value ? dataReader["path"].ToString() : "";
                                if (!string.IsNullOrEmpty(loc) && !string.IsNullOrEmpty(basePath) )
                                {
                                    // Only base paths containing "Purchases" or "CloudAssets" are
                                    // accepted; all other rows are dropped silently.
                                    if (basePath.Contains("Purchases") || basePath.Contains(@"CloudAssets"))
                                    {
                                        // For example, DriveLetter "D:\", basePath "Purchases" and
                                        // loc "x.m4a" give "D:\Purchases/x.m4a", which the next
                                        // line turns into "D:/Purchases/x.m4a".
                                        tFilePath = _zenteVan.FileSystem.DriveLetter + basePath + @"/" + loc;
                                        tFilePath = tFilePath.Replace("\\", "/");
                                        // Rows whose file is not on the device produce no track.
                                        if (_zenteVan.FileSystem.FileExists(tFilePath))
                                        {
                                            Track track = new Track();
                                            track.FilePath = tFilePath;
                                            uint media_type = 0;
                                            track.IsPurchaseFile = true;
                                            // item_pid becomes DBId, the key that both artwork
                                            // lookups use to match a track.
                                            track.DBId = dataReader["item_pid"] != DBNull.Value ? Convert.ToInt64(dataReader["item_pid"]) : 0;
                                            track.Composer = dataReader["composer"] != DBNull.Value ? dataReader["composer"].ToString() : "";
                                            // Convert.ToUInt32 throws on negative or oversized
                                            // values; the exception goes to the outer catch, which
                                            // stops reading the remaining rows.
                                            track.TrackNumber = (uint)(dataReader["track_number"] != DBNull.Value ? Convert.ToUInt32(dataReader["track_number"]) : 0);
                                            track.Year = (uint)(dataReader["year"] != DBNull.Value ? Convert.ToUInt32(dataReader["year"]) : 0);
                                            track.DiscNumber =  (uint)(dataReader["disc_number"] != DBNull.Value ? Convert.ToUInt32(dataReader["disc_number"]) : 0);
                                            track.TotalDiscCount = (uint)(dataReader["disc_count"] != DBNull.Value ? Convert.ToUInt32(dataReader["disc_count"]) : 0);
                                            track.AlbumTrackCount =  (uint)(dataReader["track_count"] != DBNull.Value ? Convert.ToUInt32(dataReader["track_count"]) : 0);
                                            media_type = (uint)(dataReader["media_type"] != DBNull.Value ? Convert.ToUInt32(dataReader["media_type"]) : 0);
                                            track.Title = dataReader["title"] != DBNull.Value ? dataReader["title"].ToString() : "";
                                            track.Artist = dataReader["item_artist"] != DBNull.Value ? dataReader["item_artist"].ToString() : "";
                                            track.AlbumArtist = dataReader["album_artist"] != DBNull.Value ? dataReader["album_artist"].ToString() : "";
                                            track.Album = dataReader["album"] != DBNull.Value ? dataReader["album"].ToString() : "";
                                            track.Genre = dataReader["genre"] != DBNull.Value ? dataReader["genre"].ToString() : "";
                                            // A NULL date_played gives 0; the value is narrowed to
                                            // uint before it is wrapped.
                                            long timeStamp = dataReader["date_played"] != DBNull.Value ? Convert.ToInt64(dataReader["date_played"]) : 0;
                                            track.DateLastPlayed = new ZenteVanDateTime((uint)timeStamp);

                                            // The stored rating is mapped to a 0 to 5 scale by
                                            // ConvertRatingValue.
                                            int rating = dataReader["user_rating"] != DBNull.Value ? Convert.ToInt32(dataReader["user_rating"]):0;
                                            track.Rating = new ZenteVanRating(ConvertRatingValue(rating));
                                            track.PlayCount = dataReader["play_count_user"] != DBNull.Value ? Convert.ToInt32(dataReader["play_count_user"]) : 0;
                                            long fSize = dataReader["file_size"] != DBNull.Value ? Convert.ToInt64(dataReader["file_size"]) : 0;
                                            // File size and, below, length in milliseconds are
                                            // narrowed from long to uint before they are wrapped.
                                            track._fileSize = new ZenteVanTrackSize((uint)fSize);

                                            long _trackLength = dataReader["total_time_ms"] != DBNull.Value ? Convert.ToInt64(dataReader["total_time_ms"]): 0;
                                            track._trackLength= new ZenteVanTrackLength((uint)_trackLength);

                                            if(dataReader["media_kind"] != DBNull.Value)
                                            {
                                                long mk = Convert.ToInt64(dataReader["media_kind"]);
                                            }
                                            #region  MediaType
                                            // Converts the database media_type value into the
                                            // MediaType numbering. Traced: 2048 becomes 2, 2
                                            // becomes 8, and both 4352 and 32 become 2097153; a
                                            // value not listed, such as 16, passes through
                                            // unchanged.
                                            if (media_type == 2048)
                                            {
                                                media_type = 2;
                                            }
                                            else if (media_type == 2)
                                            {
                                                media_type = 8;
                                            }
                                            else if (media_type == 4)
                                            {
                                                media_type = 4;
                                            }
                                            else if (media_type == 8)
                                            {
                                                media_type = 1;
                                            }
                                            else if (media_type == 1032)
                                            {
                                                media_type = 32;
                                            }
                                            else if (media_type == 512)
                                            {
                                                media_type = 64;
                                            }
                                            else if (media_type == 4096)
                                            {
                                                media_type = 2097154;
                                            }
                                            else if (media_type == 4352 || media_type == 32)
                                            {
                                                media_type = 2097153;
                                            }
                                            // Cast through int, so the 2097153 and 2097154 results
                                            // keep their full value.
                                            track.MediaType = (MediaType)(int)media_type;
                                            #endregion
                                            // From version 9 on, artwork is looked up per track,
                                            // in the middle of the read, using the same open
                                            // connection.
                                            if (_currVerion.Major >=9)
                                            {
                                                GetPurchaseArtworkFromSqlite(libraryConnection, track, dbDirPath);
                                            }
                                            // Set without a further check because the existence
                                            // test above already passed.
                                            track.FileIsExist = true;
                                            track.Extension = Tools.TryGetExtension(track.FilePath);
                                            track.AvailablePath = track.FilePath.Replace("\\", "/");
                                            // The file name comes from the title passed through
                                            // CorrectFileName.
                                            track.AvailableName = Tools.CorrectFileName(track.Title);
                                            trackList.Add(track);
                                        }
                                    }
                                }  
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Any query or mapping error ends the read; it is logged, and the tracks gathered
                // so far are kept.
                LogMessager.WriteInfo(ex.Message);
                LogMessager.WriteInfo("Parsing sql for purchase cause a error.");
            }
            try
            {
                // Below version 9, artwork comes from the plist files once the read is finished;
                // this is guarded on its own, so a failure here still returns the tracks.
                if (_currVerion.Major < 9)
                {
                    GetPurchaseArtwork(trackList);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(ex.Message);
                LogMessager.WriteInfo("Parsing plist for purchase's artwork cause a error.");
            }

            return trackList;
        }

        /// <summary>
        /// Sets IsVideo from the media type and returns true for the listed audio and video kinds;
        /// any other kind returns false and leaves IsVideo unchanged.
        /// </summary>
        private bool CheckMediaTypeCorrect(Track track)
        {
            switch (track.MediaType)
            {
                case MediaType.AudioAndVideo:
                case MediaType.Audio:
                case MediaType.Podcast:
                case MediaType.Audiobook:
                case MediaType.Ringtone:
                case MediaType.iTunesUGroup:
                case MediaType.iTunesU:
                case MediaType.Books:
                case MediaType.PDFBooks:
                    {
                        track.IsVideo = false;
                        return true;
                    }
                case MediaType.Video:
                case MediaType.VideoPodcast:
                case MediaType.MusicVideo:
                case MediaType.TVShow:
                case MediaType.TVAndMusic:
                case MediaType.iTunesUVideo:
                    {
                        track.IsVideo = true;
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Maps ratings stored in steps of 20 to 0 to 5 stars, and only exact matches count: 80
        /// gives 4, while 90 or 0 gives 0.
        /// </summary>
        private int ConvertRatingValue(int value)
        {
            if (value == 100)
            {
                return 5;
            }
            else if (value == 80)
            {
                return 4;
            }
            else if (value == 60)
            {
                return 3;
            }
            else if (value == 40)
            {
                return 2;
            }
            else if (value == 20)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Get album artwork path of purchase items from the download info of the purchase plist files.
        /// Vesion below 9.0.
        /// </summary>
        /// <param name="tracklist">purchase items</param>
        private void GetPurchaseArtwork(List<Track> tracklist)
        {
            // An empty or null track list ends the method, since there would be nothing to attach
            // artwork to.
            if (tracklist == null || tracklist.Count() == 0)
            {
                LogMessager.WriteInfo("Get purchase artwork list, get purchase track is null.");
                return;
            }
            if (FileList != null && FileList.Count() > 0)
            {
                // Only non-empty files ending in ".plist" from the Purchases listing are read.
                List<IPhoneFileInfo> plistFiles = FileList.FindAll(f => f.Name.EndsWith(".plist") && f.Size > 0);
                if (plistFiles == null)
                {
                    LogMessager.WriteInfo("Get purchase file plist not exist!");
                    return;
                }
                foreach (IPhoneFileInfo plistFile in plistFiles)
                {
                    // Any earlier copy in the temp folder is deleted first so an outdated file is
                    // never parsed.
                    string trackFileTemp = Path.Combine(_zenteVan.Session.TempFilesPath, plistFile.Name);
                    if (File.Exists(trackFileTemp))
                    {
                        File.Delete(trackFileTemp);
                    }
                    _zenteVan.FileSystem.CopyFileFromDevice(plistFile.Path, trackFileTemp);
                    if (File.Exists(trackFileTemp))
                    {
                        // The root is cast outside the inner try; a root that is not a dictionary
                        // throws to GetPurchaseLibraryData's catch, and the remaining plists are
                        // skipped.
                        Dictionary<string, object> rootDic = (Dictionary<string, object>)PListReadWrite.readPlist(trackFileTemp);
                        if (rootDic != null && rootDic.ContainsKey("com.apple.iTunesStore.downloadInfo"))
                        {
                            try
                            {
                                Dictionary<string, object> dlDic = (Dictionary<string, object>)rootDic["com.apple.iTunesStore.downloadInfo"];
                                // Both the artwork file name and the track persistent ID are
                                // needed; an entry missing either one is ignored.
                                if (dlDic != null && dlDic.ContainsKey("artworkAssetFilename") && dlDic.ContainsKey("trackPersistentID"))
                                {
                                    string artPath = dlDic["artworkAssetFilename"] != null ? dlDic["artworkAssetFilename"].ToString() : "";
                                    // The artwork file name is taken as relative to the device
                                    // Purchases folder.
                                    string fPath = _zenteVan.FileSystem.DriveLetter + "Purchases/" + artPath;
                                    if (_zenteVan.FileSystem.FileExists(fPath))
                                    {
                                        // The persistent ID is unboxed as long and matched against
                                        // DBId; if no track matches, or the value is not a long,
                                        // the exception is logged and the next plist is processed.
                                        tracklist.Find(t => t.DBId == (long)dlDic["trackPersistentID"]).PurchasesArtworkPath = fPath;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogMessager.WriteInfo("Get Purchase Artwork Exception:" + ex.Message);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Get albumart via table artwork of zenteVan.
        /// </summary>
        private void GetPurchaseArtworkFromSqlite(SQLiteConnection libraryConnection, Track trackItem, string directoryPath)
        {
            // Attaches the first existing artwork file to the track; errors are logged and leave
            // the track without artwork, and the caller's shared connection is left open.
            try
            {
                // Joins artwork to artwork_token by token and selects rows whose entity_pid equals
                // the track's DBId; several rows may match.
                using (SQLiteCommand awcmd = new SQLiteCommand(@"select relative_path from artwork_token,artwork where  artwork.artwork_token =  artwork_token.artwork_token and  entity_pid = @entity_pid", libraryConnection))
                {
                    awcmd.Parameters.AddWithValue("@entity_pid", trackItem.DBId);
                    using (SQLiteDataReader awdataReader = awcmd.ExecuteReader())
                    {
                        while (awdataReader.Read())
                        {
                            string artPath = awdataReader["relative_path"] != null ? awdataReader["relative_path"].ToString() : "";
                            // Builds DriveLetter + "iTunes_Control/iTunes/Artwork/Originals/" +
                            // relative_path; rows are tried in order, and the first file that
                            // exists is used.
                            string fPath = _zenteVan.FileSystem.DriveLetter + directoryPath.TrimStart('/') + artPath;
                            if (_zenteVan.FileSystem.FileExists(fPath))
                            {
                                trackItem.PurchasesArtworkPath = fPath;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Read device artwork exception:" + ex.Message);
            }
        }
        #endregion
        #region Check
        /// <summary>
        /// Returns true when the media library database or its -shm or -wal file was last edited
        /// after LastUpdateTime, checked in that order; the first newer file decides the result.
        /// </summary>
        public bool CheckForUpdate(DateTime LastUpdateTime)
        {
            if (_zenteVan != null && _zenteVan.FileSystem.GetProvider()!= null)
            {
                // The provider is cast directly, so a provider of another type throws here.
                IPhone iPhone = (IPhone)_zenteVan.FileSystem.GetProvider();

                // The iTunes folder has to exist as a directory under DriveLetter before the
                // device listing is requested.
                string ituneFPath = _zenteVan.FileSystem.DriveLetter + @"iTunes_Control/iTunes";
                if (Directory.Exists(ituneFPath))
                {
                    List<IPhoneFileInfo> ituneDirs = iPhone.GetItemsInDirectory(ituneFPath, DirectoryItems.Files);
                    if (ituneDirs != null && ituneDirs.Count() > 0)
                    {
                        // Names are compared in lowercase, so any letter case of the database and
                        // its two companion files matches.
                        IPhoneFileInfo mlibfile = ituneDirs.Find(f => f.Name.ToLower() == "medialibrary.sqlitedb");
                        IPhoneFileInfo mlibShmfile = ituneDirs.Find(f => f.Name.ToLower() == "medialibrary.sqlitedb-shm");
                        IPhoneFileInfo mlibWalfile = ituneDirs.Find(f => f.Name.ToLower() == "medialibrary.sqlitedb-wal");
                        // Only the main database also has to pass File.Exists on its path; the
                        // -shm and -wal files need only a non-empty path.
                        if (mlibfile != null && !string.IsNullOrEmpty(mlibfile.Path) && File.Exists(mlibfile.Path))
                        {
                            string time = mlibfile.LastEdited.ToString();
                            if (!string.IsNullOrEmpty(time) && time != "0")
                            {
                                // The edit time is cut to its first 10 digits and read as seconds
                                // since 1970, shifted by the device UTC offset; for example,
                                // 1234567890123 becomes 1234567890.
                                time = time.Length > 10 ? time.Substring(0, 10) : time;
                                // Only a time strictly later than LastUpdateTime counts as an
                                // update.
                                if (Helpers.GetDateTimeFromTimeStamp1970(long.Parse(time), _zenteVan.DeviceInfo.TimeZoneOffsetFromUTC) > LastUpdateTime)
                                {
                                    return true;
                                }
                            }
                        }
                        // The shared-memory companion file is checked the same way, and on its own
                        // it can report an update.
                        if (mlibShmfile != null && !string.IsNullOrEmpty(mlibShmfile.Path))
                        {
                            string time = mlibShmfile.LastEdited.ToString();
                            if (!string.IsNullOrEmpty(time) && time != "0")
                            {
                                time = time.Length > 10? time.Substring(0,10):time;
                                if (Helpers.GetDateTimeFromTimeStamp1970(long.Parse(time), _zenteVan.DeviceInfo.TimeZoneOffsetFromUTC) > LastUpdateTime)
                                {
                                    return true;
                                }
                            }
                        }
                        if (mlibWalfile != null && !string.IsNullOrEmpty(mlibWalfile.Path))
                        {
                            string time = mlibWalfile.LastEdited.ToString();
                            if (!string.IsNullOrEmpty(time) && time != "0")
                            {
                                time = time.Length > 10 ? time.Substring(0, 10) : time;
                                if (Helpers.GetDateTimeFromTimeStamp1970(long.Parse(time), _zenteVan.DeviceInfo.TimeZoneOffsetFromUTC) > LastUpdateTime)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            // Reached when no file is newer, or when the device object, the provider, the folder
            // or the listing is missing.
            return false;
        }
        #endregion
    }
}
