/*
 * Builds a PurchasesInfo from the purchase .plist files listed in a PurchaseOperation by copying
 * each file from the device to the temp folder and turning its keys into a Track. GetPurchases
 * loops over the file list and hands each file to ReadTrackPlist. It keeps a track only if no
 * earlier track has the same title, and it sets HasPurchases once any track is held.
 * CheckForUpdate compares the device edit time of StorePurchasesInfo.plist with a given time. It
 * needs the iPhone field, which the first constructor sets and the second constructor leaves null
 * until GetPurchases runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IPhoneConnector;
using GarviVo.DataTypes;
using GarviVo.Exceptions;
using GarviVo.Parsers.iTunesDB;
using Utilities.Plist;
using ToolsHelper.SysLog;

namespace GarviVo.Parsers.Purchases
{
    public class Purchases
    {
         
        private ZenteVan _zenteVan;
        /// <summary>
        /// Device connection used by CheckForUpdate for file times; it stays null after the
        /// three-argument constructor until GetPurchases assigns it.
        /// </summary>
        private IPhone iPhone = null;
        /// <summary>
        /// Result object; it can come in through the constructor, so tracks from an earlier run are
        /// kept and new ones are added to them.
        /// </summary>
        private PurchasesInfo _pInfo;

        /// <summary>
        /// The file system operation object which records purchases information of Connected Device/zenteVan.
        /// </summary>
        private PurchaseOperation _operation;

        /// <summary>
        /// This constructor sets no operation, so GetPurchases on such an instance returns null; it
        /// is suited to CheckForUpdate.
        /// </summary>
        public Purchases(ZenteVan zenteVan)
        {
            _zenteVan = zenteVan;
            iPhone = _zenteVan.iPhoneObject;
        }

        /// <summary>
        /// The instance used for parsing, which supplies the file list and any existing result.
        /// </summary>
        public Purchases(ZenteVan zenteVan, PurchasesInfo pInfo, PurchaseOperation purchaseOperation)
        {
            _zenteVan = zenteVan;
            _pInfo = pInfo;
            _operation = purchaseOperation;
        }

        /// <summary>
        /// Parse the purchase plist files to get purchases.
        /// </summary>
        /// <returns>purchases tracks</returns>
        public PurchasesInfo GetPurchases()
        {
            // The result is created before the null checks, so even a call that returns null
            // leaves an empty PurchasesInfo in the instance.
            if (_pInfo == null)
            {
                _pInfo = new PurchasesInfo();
            }

            if (_zenteVan == null || _operation == null)
            {
                return null;
            }

            // Assigned here so that a later CheckForUpdate call works on instances built with the
            // three-argument constructor.
            iPhone = _zenteVan.iPhoneObject;

            if (_operation.FileList != null && _operation.FileList.Count > 0)
            {
                // Only non-empty files whose names end in ".plist" are read; the name match is
                // case-sensitive, so ".PLIST" files are skipped.
                var fileList = _operation.FileList.FindAll(f => f.Name.EndsWith(".plist") && f.Size > 0);
                if (fileList == null)
                {
                    LogMessager.WriteInfo("Get purchase file plist not exist!");
                    return null;
                }
                try
                {
                    foreach (var fileInfo in fileList)
                    {
                        // Each call copies one file from the device, so the time taken grows with
                        // the number of purchases.
                        Track track = ReadTrackPlist(fileInfo.Name, fileInfo.Path);
                        // Duplicates are found by title alone: a second purchase titled "Intro" by
                        // another artist is dropped.
                        if (track != null && _pInfo.PurchasesTracks.Find(p => p.Title == track.Title) == null)
                        {
                            _pInfo.PurchasesTracks.Add(track);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // One exception ends the whole loop; tracks added before it stay in the
                    // result.
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
                // This only ever sets the flag to true and never clears it, so a result passed in
                // with the flag set keeps it.
                if (_pInfo.PurchasesTracks.Count > 0)
                {
                    _pInfo.HasPurchases = true;
                }
            }
            // When the file list is null or empty, the result is returned unchanged with no tracks
            // added.
            return _pInfo;
        }

        /// <summary>
        /// Read Purchases File /iTunes_Control/Purchases/
        /// </summary>
        /// <param name="fileName">Name of the *.plist file.</param>
        /// <param name="filePath">Path of the *.plist file on the device.</param>
        /// <returns>Track</returns>
        private Track ReadTrackPlist(string fileName, string filePath)
        {
            // The copy goes to the temp folder under the plist's own name, so a file of the same
            // name from an earlier run is overwritten.
            string file = Path.Combine(_zenteVan.Session.TempFilesPath, fileName);
            _zenteVan.FileSystem.CopyFileFromDevice(filePath, file);
            if (File.Exists(file))
            {
                Dictionary<string, object> dict = null;
                try
                {
                    // A root that is not a dictionary fails this cast, and the catch treats it
                    // like an unreadable file.
                    dict = (Dictionary<string, object>) PListReadWrite.readPlist(file);
                }
                catch
                {
                    dict = null;
                    LogMessager.WriteInfo("Read Purchases.plist File Is Error.");
                }
                if (dict != null)
                {
                    Track track = new Track();
                    // Read itemName.
                    if (dict.ContainsKey("itemName"))
                    {
                        // itemName is the only required key; if it is missing the file yields no
                        // track, and if its value is null the title becomes "".
                        track.Title = dict["itemName"] != null ? (string)dict["itemName"] : "";
                    }
                    else
                    {
                        return null;
                    }
                    // Read artist name.
                    if (dict.ContainsKey("artistName"))
                    {
                        // Optional text keys keep the Track defaults when missing, give "" when
                        // null, and throw out of this method when the value is not a string.
                        track.Artist = dict["artistName"] != null ? (string)dict["artistName"] : "";
                    }
                    // Read albumArtist.
                    if (dict.ContainsKey("playlistArtistName"))
                    {
                        track.AlbumArtist = dict["playlistArtistName"] != null ? (string)dict["playlistArtistName"] : "";
                    }
                    // Read album name.
                    if (dict.ContainsKey("playlistName"))
                    {
                        track.Album = dict["playlistName"] != null ? (string)dict["playlistName"] : "";
                    }
                    // Read genre.
                    if (dict.ContainsKey("genre"))
                    {
                        track.Genre = dict["genre"] != null ? (string)dict["genre"] : "";
                    }
                    // Read file-size.
                    if (dict.ContainsKey("asset-info"))
                    {
                        Dictionary<string, object> assetDict = null;
                        try
                        {
                            // A non-dictionary asset-info value is ignored, and the file size is
                            // simply not set.
                            assetDict = (Dictionary<string, object>)dict["asset-info"];
                        }
                        catch
                        {
                            assetDict = null;
                        }
                        if (assetDict != null && assetDict.ContainsKey("file-size"))
                        {
                            try
                            {
                                // The unboxing works only when the value is stored as a long; any
                                // other stored type throws, and the empty catch leaves the size
                                // unset.
                                long fileSize = assetDict["file-size"] != null ? (long)assetDict["file-size"] : 0;
                                track._fileSize = new ZenteVanTrackSize((uint)fileSize);
                            }
                            catch { }
                        }
                    }
                    // read duration
                    if (dict.ContainsKey("duration"))
                    {
                        try
                        {
                            // Duration follows the same rule: it is set only from a value stored
                            // as a long, and any failure is swallowed.
                            long duration = dict["duration"] != null ? (long)dict["duration"] : 0;
                            track._trackLength = new ZenteVanTrackLength((uint)duration);
                        }
                        catch { }
                    }
                    // read mediaAssetFilename
                    if (dict.ContainsKey("com.apple.iTunesStore.downloadInfo"))
                    {
                        try
                        {
                            var iTunesStoreDownloadInfoDict = (Dictionary<string, object>)dict["com.apple.iTunesStore.downloadInfo"];
                            if (iTunesStoreDownloadInfoDict.ContainsKey("mediaAssetFilename"))
                            {
                                // FilePath is relative to the device drive, for example
                                // "Purchases\\track.m4a", and it is set even when that file turns
                                // out to be absent.
                                track.FilePath =
                                    Path.Combine("Purchases",
                                        (string) iTunesStoreDownloadInfoDict["mediaAssetFilename"]);
                                // FileIsExist is set only when the media file is found under the
                                // device drive letter.
                                if(_zenteVan.FileSystem.FileExists(Path.Combine(_zenteVan.FileSystem.DriveLetter, track.FilePath)))
                                {
                                    track.FileIsExist = true;
                                }

                            }
                            if (iTunesStoreDownloadInfoDict.ContainsKey("artworkAssetFilename"))
                            {
                                // The artwork path is kept only when the file exists; otherwise
                                // PurchasesArtworkPath keeps its default.
                                string artworkFilePath = Path.Combine("Purchases",
                                    (string) iTunesStoreDownloadInfoDict["artworkAssetFilename"]);
                                if (_zenteVan.FileSystem.FileExists(Path.Combine(_zenteVan.FileSystem.DriveLetter, artworkFilePath)))
                                {
                                    track.PurchasesArtworkPath = artworkFilePath;
                                }
                            }
                        }
                        catch { }
                    }
                    // Read kind.
                    string kind = "";
                    if (dict.ContainsKey("kind"))
                    {
                        kind = dict["kind"] != null ? (string)dict["kind"] : "";
                    }
                    // Exact matches are checked in lower case, so "Song" and "song" both map to
                    // Audio.
                    switch (kind.ToLower())
                    {
                        case "song":
                            track.MediaType = MediaType.Audio;
                            break;
                        case "book":
                            track.MediaType = MediaType.Audiobook;
                            break;
                        case "music-video":
                            track.MediaType = MediaType.MusicVideo;
                            break;
                        default:
                            // The substring checks use the kind as written, in this order:
                            // "ringtone" gives Ringtone, "feature-movie" gives Video, and
                            // "tv-episode" gives TVShow, while "TV-Episode" matches none of them.
                            if (kind.Contains("tone"))
                            {
                                track.MediaType = MediaType.Ringtone;
                            }
                            else if (kind.Contains("movie"))
                            {
                                track.MediaType = MediaType.Video;
                            }
                            else if (kind.Contains("tv"))
                            {
                                track.MediaType = MediaType.TVShow;
                            }
                            else
                            {
                                // With no kind match and no file path, MediaType keeps its default
                                // value.
                                if(track.FilePath != null)
                                {
                                    string extension = Path.GetExtension(track.FilePath);
                                    // The extension match is case-sensitive, but unknown ones such
                                    // as ".MP3" still fall to Audio through the default branch.
                                    switch (extension)
                                    {
                                        case ".mp3":
                                        case ".m4a":
                                            track.MediaType = MediaType.Audio;
                                            break;
                                        case ".mov":
                                        case ".mp4":
                                        case ".m4v":
                                        case ".m4p":
                                            track.MediaType = MediaType.Video;
                                            break;
                                        default:
                                            track.MediaType = MediaType.Audio;
                                            break;
                                    }
                                }
                            }
                            break;
                    }
                    // Every track that reaches this point has a title, even when other keys are
                    // missing.
                    return track;
                }
            }
            // Reached when the copy left no local file or the plist could not be read as a
            // dictionary.
            return null;
        }

        /// <summary>
        /// Checks whether StorePurchasesInfo.plist was edited after the given time.
        /// </summary>
        /// <param name="LastUpdateTime">Time of the last update.</param>
        /// <returns>True if the plist was edited later.</returns>
        public bool CheckForUpdate(DateTime LastUpdateTime)
        {
            // With no device connection, the answer is always false.
            if(iPhone != null)
            {
                
                string plistPath = Path.Combine(_zenteVan.FileSystem.ITunesFolderPath, "Purchases/StorePurchasesInfo.plist");
                if (_zenteVan.FileSystem.FileExists(plistPath))
                {
                    // The device edit time is taken as text so that it can be trimmed before
                    // parsing.
                    string sTimeStamp = iPhone.GetFileInfo(plistPath).LastEdited.ToString();
                    if(!string.IsNullOrEmpty(sTimeStamp) && sTimeStamp != "0")
                    {
                        // Only the first 10 digits are kept: "1234567890123" becomes "1234567890",
                        // and a value with 10 or fewer characters stays as it is.
                        sTimeStamp = sTimeStamp.Length > 10 ? sTimeStamp.Substring(0, 10) : sTimeStamp;
                        // long.Parse throws on non-digit text, and the exception goes to the
                        // caller; the edit time must be strictly later than LastUpdateTime for the
                        // method to return true.
                        if (Helpers.GetDateTimeFromTimeStamp1970(long.Parse(sTimeStamp), _zenteVan.DeviceInfo.TimeZoneOffsetFromUTC) > LastUpdateTime)
                        {
                            return true;
                        }
                    }
                }
            }
            // A missing plist, an empty time or a zero time all give false.
            return false;
        }
    }
}
