/*
 * Adds media to a device's track database and copies the files onto it, in one of three modes
 * chosen by the constructor: a flat track list (optionally also put into one existing playlist), a
 * set of named playlists each with its own tracks, or tracks and playlists taken from another
 * device. PrepareData must run first: it picks the target device, checks the input and the
 * database, starts the sync session and hooks copy progress. StartTransfer then creates all
 * database entries up front, copies each file, removes the entries whose copy failed, saves, and
 * updates the ringtone list. On cancel or failure it deletes the copied files instead. Results are
 * recorded in the shared ResultDataManager, and progress is reported through the base class
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections;


using GarviVo.CommonEnum;
using GarviVo.Converter;
using GarviVo.Exceptions;
using GarviVo.ZenteVanDevice;
using GarviVo.Parsers.iTunesDB;
using GarviVo.Transfer.MediaTrans;
using GarviVo.Converter.DeviceConfig;
using GarviVo.Transfer;
using ToolsHelper.ResultData;
using GarviVo.ZenteVanDevice.FileSystems;
using Utilities.Plist;
using ToolsHelper.SysLog;
using SysLog = ToolsHelper.SysLog;

namespace GarviVo.Transfer.MediaTrans
{
    /// <summary>
    /// currPod, threadBreak, CurrentItem, TotalItem, transTotalSize, OperateTypeDict and the
    /// On...Event methods are not declared here and come from AbstractProgress. The mode flags
    /// IsToDevice and IsAddPlaylist are fixed by the constructor, and each method branches on them
    /// in the same order: device-to-device first, then playlists, then the flat track list.
    /// </summary>
    public class FileImporter : AbstractProgress
    {
        protected Nodes _nodes;
        /// <summary>
        /// Only the second constructor sets this. The default 0 means there is no target playlist,
        /// and PrepareData skips the lookup in that case.
        /// </summary>
        protected long _playlistID;
        /// <summary>
        /// Resolved from _playlistID in PrepareData. When it is non-null, AddNewTrackToTracks adds
        /// every newly created track to this playlist.
        /// </summary>
        protected Playlist _plItem;
        private ConfigPlist _configPlist;
        /// <summary>
        /// Holds each track whose file copy finished without an exception. VerifyImportTracks, the
        /// ringtone update and ResetImportData all work from this list, so it must be complete
        /// before the copy loop ends.
        /// </summary>
        private List<Track> _successTracks = new List<Track>();
        private List<NewTrack> _tracks;
        /// <summary>
        /// Each key is the name of a playlist to create on the device, and its value is the list of
        /// files to import into that playlist.
        /// </summary>
        private Dictionary<string, List<NewTrack>> _playlists;
        /// <summary>
        /// Read under the keys "playlist" (a List&lt;Playlist&gt;) and "media" (a
        /// List&lt;Track&gt;), both taken from the source device.
        /// </summary>
        private Dictionary<string, object> _syncDatas;
        //2016.7.6-SYNC 设备->设备
        ZenteVan sourcePod; //源设备
        /// <summary>
        /// Set only in device-to-device mode. PrepareData then makes it currPod, while sourcePod
        /// supplies the files and the source paths.
        /// </summary>
        ZenteVan targetPod; //目标设备
        /// <summary>
        /// When true, currPod is targetPod and files are copied between devices. Otherwise currPod
        /// is sourcePod and files are copied from the local disk.
        /// </summary>
        bool IsToDevice;//是否导入设备
        //自定义专辑导入
        bool IsAddPlaylist;
        
        private SyncCtrType _syncCtrType = SyncCtrType.None;

        /// <summary>
        /// Flat track list mode. The tracks are created in the database but are not added to any
        /// playlist.
        /// </summary>
        public FileImporter(ZenteVan zentevan, SyncCtrType ctrType, Nodes nodes, List<NewTrack> tracks)
        {
            sourcePod = zentevan;
            this._syncCtrType = ctrType;
            _nodes = nodes;
            _tracks = tracks;
            IsToDevice = false;
            IsAddPlaylist = false;
        }

        /// <summary>
        /// Same as the flat list mode, but each created track is also added to the existing
        /// playlist with this ID, provided PrepareData finds it.
        /// </summary>
        public FileImporter(ZenteVan zentevan, SyncCtrType ctrType, Nodes nodes, List<NewTrack> tracks, long playlistID)
        {
            sourcePod = zentevan;
            this._syncCtrType = ctrType;
            _nodes = nodes;
            _tracks = tracks;
            _playlistID = playlistID;
            IsToDevice = false;
            IsAddPlaylist = false;
        }

        /// <summary>
        /// Playlist mode. One playlist is created per dictionary key, and that key's tracks are
        /// added to it.
        /// </summary>
        public FileImporter(ZenteVan zentevan, SyncCtrType ctrType, Nodes nodes, Dictionary<string, List<NewTrack>> playlists)
        {
            sourcePod = zentevan;
            this._syncCtrType = ctrType;
            _nodes = nodes;
            _playlists = playlists;
            IsToDevice = false;
            IsAddPlaylist = true;
        }

        /// <summary>
        /// Device-to-device mode. Tracks and playlists described by syncDatas on zentevan are
        /// recreated on tPod, which becomes the device written to.
        /// </summary>
        public FileImporter(ZenteVan zentevan, ZenteVan tPod, SyncCtrType ctrType, Nodes nodes, Dictionary<string, object> syncDatas)
        {
            sourcePod = zentevan;
            this.targetPod = tPod;
            this.CtrType = ctrType;
            _nodes = nodes;
            _syncDatas = syncDatas;
            IsToDevice = true;
            IsAddPlaylist = false;
        }

        /// <summary>
        /// Returns the runtime type's full name in lower case. For this class that is
        /// "garvivo.transfer.mediatrans.fileimporter", which does not end with "airsync", so the
        /// base progress handler gets hooked. PrepareData and StartTransfer both make the same
        /// test, so the subscribe and the unsubscribe stay paired.
        /// </summary>
        private string GetExecuteClssName()
        {
            string clssName = "";
            try
            {
                clssName = this.GetType().ToString();                
            }
            catch
            {
                clssName = "FileImporter";
            }
            return clssName.ToLower();
        }


        /// <summary>
        /// Returns false, and reports a file count of 0 on the early exits, when there is no
        /// device, its media database is flagged as damaged, or the input for the current mode is
        /// null or empty. StartTransfer relies on currPod being set and the sync session being
        /// started here.
        /// </summary>
        public override bool PrepareData()
        {

            // The device-to-device mode writes to the target. The other modes write to the device
            // passed first to the constructor.
            if (IsToDevice)
                currPod = targetPod; //2016-07-06-SYNC-to Device
            else
                currPod = sourcePod; //2016.07.06-SYNC-To AirSync || DLL

            if (currPod == null)
            {
                LogMessager.WriteInfo("currPod is null when FileImporter preparedata .");
                OnTransferFileCountEvent(0);
                return false;
            }

            //DataBase Damage
            if (currPod.MediaDamage)
            {
                // A damaged database stops the import before anything is created. The error
                // message carries the device name.
                OnTransferFileCountEvent(0);
                OnFileErrorMessageEvent("MSG_COM_Device_Database_Damaged"
                    , new object[] { currPod.DeviceInfo.DeviceName });
                LogMessager.WriteInfo("FileImporter preparedata method .Device Media DataBase Damage.");
                return false;
            }

            // Only the input belonging to the current mode is checked. The other collections stay
            // null in that mode.
            if (IsToDevice)
            {
                if (_syncDatas == null || _syncDatas.Count == 0)
                {
                    LogMessager.WriteInfo("Prepare Import Data Is Null.");
                    OnTransferFileCountEvent(0);
                    return false;
                } 
            }
            else if (IsAddPlaylist)
            {
                if (_playlists == null || _playlists.Count == 0)
                {
                    LogMessager.WriteInfo("Prepare Import Data Is Null.");
                    OnTransferFileCountEvent(0);
                    return false;
                }
            }
            else
            {
                if (_tracks == null || _tracks.Count == 0)
                {
                    LogMessager.WriteInfo("Prepare Import Data Is Null.");
                    OnTransferFileCountEvent(0);
                    return false;
                } 
            }
            

            try
            {
                // The playlist is resolved only when an ID was given. If it is not found, _plItem
                // is left without a playlist and tracks are imported without one.
                if (_playlistID != 0 && currPod.Playlists != null)
                    _plItem = currPod.Playlists.GetPlaylistById(_playlistID);

                // Opens the device sync session that StartTransfer closes with EndSync after
                // saving.
                currPod.StartSync();

                // Hooks the base class handler to the device file system for the whole session.
                // StartTransfer removes it again under the same name test.
                if (!GetExecuteClssName().EndsWith("airsync"))
                {
                    currPod.FileSystem.FileCopyProgress += base.OnFileCopyProgress;
                }

                _configPlist = new ConfigPlist(currPod);
                
            }
            catch (Exception e)
            {
                LogMessager.WriteInfo(e.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs in three phases. First, one of the Add...ToTracks methods creates the database
        /// entries and returns the tracks to copy. Next, each file is copied and the tracks that
        /// copied cleanly are collected in _successTracks. Last, the database is saved, or the
        /// copied files are removed if the run was cancelled or the save failed. It always ends
        /// with EndSync and OnDispose.
        /// </summary>
        public override void StartTransfer()
        {
            //Devices->DLL,SYNC
            List<Track> completedTracks = new List<Track>();
            // Database entries are created before any file is copied. Entries whose copy later
            // fails are removed again by VerifyImportTracks.
            if (IsToDevice)
            {
                LogMessager.WriteInfo("Is Transfer To Device:" + IsToDevice.ToString());
                completedTracks = AddTrackToTracks();
            }
            else if (IsAddPlaylist)
            {
                completedTracks = AddPlaylistToTracks();
            }
            else
            {
                completedTracks = AddNewTrackToTracks();
            }


            OnStartProgressEvent();
            string transFileName = "";
            CurrentItem = 0;
            // The total counts only the tracks that made it into the database, so items skipped
            // while their entries were created do not show up in the progress. For example, 10
            // requested with 2 already present gives a TotalItem of 8.
            TotalItem = completedTracks.Count;
            LogMessager.WriteInfo("CompletedTracks Count:" + completedTracks.Count.ToString());
            OnTransferFileCountEvent(TotalItem);
            // Once threadBreak is set, the remaining items are passed over without copying, but
            // the loop still runs to its end.
            foreach (var item in completedTracks)
            {
                transFileName = GetFileName(item.SrcFilePath, item.Title);
                if (!threadBreak)
                {
                    CurrentItem += 1;
                    OnProgressFileNameEvent(transFileName);
                    try
                    {
                        //Devices->DLL,SYNC

                        if (IsToDevice)
                        {
                            //2016.09.13-SYNC-Device->Device
                            if (sourcePod.DeviceInfo.IsIosDevice)
                            {
                                // For an iOS source, the source path is built on its drive and
                                // backslashes are turned into forward slashes before the existence
                                // check and the copy.
                                string path = Path.Combine(sourcePod.DriveLetter, item.SrcFilePath).Replace(@"\", "/");
                                if (sourcePod.FileSystem.FileExists(path))
                                {
                                    // The per-file handler forwards chunk sizes to
                                    // OnProgressValueEvent for as long as this copy runs, and it
                                    // is removed straight after it.
                                    targetPod.FileSystem.FileCopyProgress += OnFileCopyProgress;
                                    targetPod.FileSystem.CopyFileDeviceBetween(path, Path.Combine(currPod.FileSystem.DriveLetter, item.FilePath),
                                        sourcePod.DriveLetter, targetPod.DriveLetter, sourcePod.FileSystem.GetProvider());
                                    targetPod.FileSystem.FileCopyProgress -= OnFileCopyProgress;
                                }
                                else
                                {
                                    throw new FileNotFoundException("source file not exist", path);
                                }
                            }
                            else
                            {
                                // For other sources, the existence check uses the combined path,
                                // while the copy call is given the relative SrcFilePath and the
                                // source drive letter separately.
                                string parh = Path.Combine(sourcePod.DriveLetter, item.SrcFilePath);
                                if (sourcePod.FileSystem.FileExists(parh))
                                {
                                    targetPod.FileSystem.FileCopyProgress += OnFileCopyProgress;
                                    targetPod.FileSystem.CopyFileDeviceBetween(item.SrcFilePath, Path.Combine(currPod.FileSystem.DriveLetter, item.FilePath),
                                        sourcePod.DriveLetter, targetPod.DriveLetter, sourcePod.FileSystem.GetProvider());
                                    targetPod.FileSystem.FileCopyProgress -= OnFileCopyProgress;
                                }
                                else
                                {
                                    LogMessager.WriteInfo("between device error:source file not exist:" + item.SrcFilePath);
                                    throw new FileNotFoundException("source file not exist", item.SrcFilePath);
                                }
                            }
                            
                        }
                        else
                        {
                            // In the local modes, SrcFilePath is a path on the local disk, and the
                            // destination is the device-relative FilePath chosen when the track
                            // was created.
                            if (File.Exists(item.SrcFilePath))
                            {
                                currPod.FileSystem.FileCopyProgress += OnFileCopyProgress;
                                currPod.FileSystem.AsyncCopyFileToDevice(item.SrcFilePath, Path.Combine(currPod.FileSystem.DriveLetter, item.FilePath));
                                currPod.FileSystem.FileCopyProgress -= OnFileCopyProgress;
                            }
                            else 
                            {
                                LogMessager.WriteInfo("import file to device error:source file not exist:" + item.SrcFilePath);
                                throw new FileNotFoundException("source file not exist", item.SrcFilePath);
                            }

                        }
                        // A track is recorded as a success only when the copy returned without
                        // throwing. Any exception skips this line, so its database entry gets
                        // removed in VerifyImportTracks.
                        _successTracks.Add(item);

                        item.FileIsExist = true;
                        OnTrackCreateCompletedEvent(item);
                    }
                    catch (Exception e)
                    {
                        // Copy failures are only logged. The loop goes on with the next track, and
                        // the total progress message below is still sent.
                        SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message));
                    }
                    OnFileTotalProgressMessageEvent("MSG_COM_Total_Progress", new object[] { CurrentItem, TotalItem });
                }
            }
            bool success = false;
            OnFileProgressMessageEvent("MSG_COM_Update_DataBase", null);
            try
            {
                if (!threadBreak)
                {
                    // Must run before SaveChanges, so that tracks whose copy failed are removed
                    // from the in-memory database and are never saved.
                    VerifyImportTracks(completedTracks);
                    // When no file copied successfully, nothing is saved and the ringtone list is
                    // left alone.
                    if (_successTracks.Count > 0)
                    {
                        currPod.SaveChanges();

                        // The ringtone list is updated only when ringtones are among the media
                        // types for this operation. A failure here is logged but does not mark the
                        // whole import as failed.
                        if (OperateTypeDict.ContainsKey(MediaType.Ringtone.ToString()))
                        {
                            try
                            {
                                SaveRingtonePlist(_successTracks);
                            }
                            catch (Exception rex)
                            {
                                SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", rex.StackTrace, rex.Message));
                            }
                        }
                    }
                }
                else
                {
                    // After a cancel, the database is not saved, and the files already copied are
                    // deleted and reported as skipped rather than failed.
                    ResetImportData(true);
                }

                success = true;
            }
            catch (SQLiteOperationException ex)
            {
                success = false;
                SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
            catch (Exception ex)
            {
                success = false;
                SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
            // Any exception during verify or save deletes every copied file and reports it as
            // failed. The database changes already made in memory are not rolled back here.
            if (!success)
                ResetImportData(false);

            // The completion event is raised on every path, including after a cancel or a failure.
            OnFileProgressCompleteEvent("MSG_COM_Transfer_Completed", false, null);

            // Removes the base handler that PrepareData hooked, under the same type name test.
            if (!GetExecuteClssName().EndsWith("airsync"))
            {
                currPod.FileSystem.FileCopyProgress -= base.OnFileCopyProgress;
            }

            // Closes the session that PrepareData started, then clears the importer's state
            // through OnDispose.
            EndSync();
            OnDispose();
        }

        /// <summary>
        /// Clears the shared success results, then deletes from the device every copied file that
        /// still exists. Each of those files is recorded as skipped when isSkip is true (a cancel)
        /// and as failed otherwise. A delete that throws is logged, and the loop moves on.
        /// </summary>
        private void ResetImportData(bool isSkip)
        {
            //清除传输结果数据
            ResultDataManager resultCol = ResultDataManager.getInstence();
            // Clears the whole shared success collection, not just this run's entries, before the
            // copied files are recorded as skipped or failed.
            resultCol.SuccessCollection.Clear();
            if (_successTracks.Count > 0)
            {
                foreach (var item in _successTracks)
                {
                    // Tracks whose file is no longer on the device are passed over and do not
                    // appear in the results.
                    string file = Path.Combine(currPod.FileSystem.DriveLetter, item.FilePath);
                    if (currPod.FileSystem.FileExists(file))
                    {
                        string fileName = GetFileName(item.FilePath, item.Title);
                        if (isSkip) resultCol.AddSkipToCollection(fileName);
                        else resultCol.AddFailedToCollection(fileName);
                        try
                        {
                            currPod.FileSystem.DeleteFile(file);
                        }
                        catch (Exception e)
                        {
                            SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message));
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Compares each created track with _successTracks by DBId and removes any that have no
        /// match from currPod.Tracks. For example, if 5 tracks were created and the copies of 2 of
        /// them threw, those 2 entries are removed before the save.
        /// </summary>
        private void VerifyImportTracks(List<Track> completedTracks)
        {
            List<Track> failedTrack = new List<Track>();
            foreach (var item in completedTracks)
            {
                // Matching is by DBId. The copy loop adds the very Track objects from
                // completedTracks, so each successful copy finds its own entry here.
                if (_successTracks.Find(t => t.DBId == item.DBId) == null)
                    failedTrack.Add(item);
            }
            foreach (var item in failedTrack)
            {
                // Removal happens in a second pass, after the failed tracks have been collected.
                currPod.Tracks.Remove(item, false);
            }
            failedTrack.Clear();
        }

        /// <summary>
        /// Forwards only the size of the latest chunk (copysize) to the base progress value. The
        /// total and copied sizes are ignored here.
        /// </summary>
        private void OnFileCopyProgress(long totalsize, long copiedsize, int copysize)
        {
            OnProgressValueEvent(copysize);
        }

        /// <summary>
        /// Only the tracks whose MediaType is Ringtone are written. If there are none, the device
        /// list is neither read nor written.
        /// </summary>
        protected void SaveRingtonePlist(List<Track> completedTracks)
        {
            if (completedTracks.Count > 0)
            {
                List<Track> rtTracks = completedTracks.FindAll(t => t.MediaType == MediaType.Ringtone);
                if (rtTracks != null && rtTracks.Count > 0)
                {
                    // The device's ringtone list is copied to the session temp folder, the tracks
                    // from this import are added to it there, and it is copied back over the
                    // device's list.
                    string plistPath = Path.Combine(currPod.Session.TempFilesPath, "Ringtones.plist");
                    // Built by string concatenation, so DriveLetter has to end with a separator
                    // for this to give a valid device path.
                    string devicePlistPath = currPod.FileSystem.DriveLetter + @"iTunes_Control/iTunes/Ringtones.plist";
                    // When the device has no list, or copying it off fails, the temp file is
                    // deleted so that WriteRingtongPlist starts from an empty list instead of an
                    // old temp copy.
                    if (!currPod.FileSystem.FileExists(devicePlistPath) || !currPod.FileSystem.CopyFileFromDevice(devicePlistPath, plistPath)) File.Delete(plistPath);
                    WriteRingtongPlist(plistPath, rtTracks);
                    // Copies the temp file back to the device, overwriting its ringtone list.
                    currPod.FileSystem.CopyFileToDevice(plistPath, devicePlistPath);
                }
            }

        }

        /// <summary>
        /// Adds one entry to the Ringtones dictionary for each track, keyed by the file name of the
        /// track's device path. Each entry holds its GUID, Name, Purchased and Total Time. The
        /// updated root is then written back to Path as XML.
        /// </summary>
        private void WriteRingtongPlist(string Path, List<Track> RtTracks)
        {
            // Ringtones already in the list at Path are kept.
            Dictionary<string, object> RootDict = File.Exists(Path) ? (Dictionary<string, object>)PListReadWrite.readPlist(Path) : new Dictionary<string, object>();
            // When the file exists, its root must be a dictionary and any Ringtones value must be
            // a dictionary too, or the casts throw.
            Dictionary<string, object> RingtonesDict = RootDict.ContainsKey("Ringtones") ? (Dictionary<string, object>)RootDict["Ringtones"] : new Dictionary<string, object>();
            foreach (var item in RtTracks)
            {
                Dictionary<string, object> RingDict = new Dictionary<string, object>();
                string GUID = "";
                try
                {
                    // The GUID is the database ID in lower-case hexadecimal, so an ID of 255
                    // becomes "ff". If the conversion fails, the entry is still added with an
                    // empty GUID.
                    GUID = Convert.ToString(item.DBId, 16);
                }
                catch
                {
                    SysLog.LogMessager.WriteInfo("Convert DBID 16 Is Failed.");
                    GUID = "";
                }
                RingDict.Add("GUID", GUID);
                RingDict.Add("Name", item.Title);
                RingDict.Add("Purchased", false);
                // Total Time is the track length in milliseconds.
                RingDict.Add("Total Time", item.Length.MilliSeconds);
                try
                {
                    // The key is the text after the last backslash, so
                    // "iTunes_Control\Ringtones\ABCD.m4r" gives "ABCD.m4r". A path with no
                    // backslash is not added. A key already in the list makes Add throw, which is
                    // logged, and the existing entry stays as it was.
                    int index = item.FilePath.LastIndexOf(@"\");
                    if (index > 0)
                        RingtonesDict.Add(item.FilePath.Substring(index + 1), RingDict);
                }
                catch (Exception)
                {
                    SysLog.LogMessager.WriteInfo("Get tong File Name Is Failed.");
                }
            }
            // If the list ends with no ringtone, no file is written. The copy in SaveRingtonePlist
            // then still runs against the temp path.
            if (RingtonesDict.Count > 0)
            {
                RootDict["Ringtones"] = RingtonesDict;
                try
                {
                    PListReadWrite.writeXml(RootDict, Path);
                }
                catch (Exception ex)
                {
                    SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                }
            }
            else
            {
                SysLog.LogMessager.WriteInfo("Create Ringtong Dictionary Is Null.");
            }

        }


        /// <summary>
        /// Drops the config object, clears the input track list and forces a garbage collection
        /// before the base dispose runs.
        /// </summary>
        protected override void OnDispose()
        {
            _configPlist = null;
            // _tracks is the same list object that was passed to the constructor, so clearing it
            // also empties the caller's list.
            if (_tracks != null) _tracks.Clear();
            GC.Collect();
            base.OnDispose();
        }

        //自定义专辑导入
        private List<Track> AddPlaylistToTracks()
        {
            // Creates one playlist per dictionary key and adds a database entry for each of that
            // playlist's tracks, putting each entry into the new playlist. It returns every track
            // created, across all the playlists. If a playlist cannot be created, that playlist's
            // tracks are not imported at all.
            List<Track> completedTracks = new List<Track>();
            foreach (KeyValuePair<string, List<NewTrack>> pl in _playlists)
            {
                // Cancellation is checked once per playlist. A playlist already being processed
                // runs to its end.
                if (!threadBreak)
                {
                    Playlist playlist = currPod.Playlists.Add(pl.Key);
                    if (playlist != null)
                    {
                        foreach (NewTrack item in pl.Value)
                        {
                            string filePath = "";
                            try
                            {
                                filePath = item.FileName;
                                // Each file goes through the media type check and the size check
                                // before its entry is created. An exception from any of these
                                // three calls is sorted by the catch blocks below, and the loop
                                // moves on to the next file.
                                CheckImportFileType(item.DBMediaType.ToString());
                                CalculateFileSize(item.Length);
                                Track newTrack = currPod.Tracks.Add(item, false, this.transTotalSize);
                                if (newTrack != null)
                                {
                                    if (!string.IsNullOrEmpty(newTrack.ArtworkPath))
                                    {
                                        try
                                        {
                                            // Artwork failures are logged only. The track is still
                                            // imported without its artwork.
                                            newTrack.SetArtwork(newTrack.ArtworkPath);
                                        }
                                        catch (Exception e)
                                        {
                                            SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message));
                                        }
                                    }
                                    if (playlist != null)
                                        playlist.AddTrack(newTrack);
                                    completedTracks.Add(newTrack);
                                }

                            }
                            catch (OutOfDiskSpaceException osde)
                            {
                                // Out of space is recorded as a skip under the device name rather
                                // than the file name, and the next file is still tried.
                                string deviceName = currPod.DeviceInfo.DeviceName;
                                ResultDataManager.getInstence().AddSkipToCollection(deviceName, "Ex_OutOfDiskSpace");
                                LogMessager.WriteInfo(string.Format("Your device {0} does not have enough free space.Stack:{1},Message:{2}"
                                    , deviceName, osde.StackTrace, osde.Message));
                                this.OnFileErrorMessageEvent("Ex_OutOfDiskSpace", new object[] { deviceName });

                            }
                            catch (TrackAlreadyExistsException taee)
                            {
                                string deviceName = currPod.DeviceInfo.DeviceName;
                                // A track that is already on the device is recorded as skipped
                                // under its file name.
                                ResultDataManager.getInstence().AddSkipToCollection(filePath, "MSG_TranResult_Skiped_Existed");
                                LogMessager.WriteInfo(string.Format("Your device {0} does not have enough free space.Stack:{1},Message:{2}"
                                    , deviceName, taee.StackTrace, taee.Message));
                                this.OnFileErrorMessageEvent("MSG_TranResult_Skiped_Existed", new object[] { filePath });

                            }
                            catch (OperationNotAllowedException opnae)
                            {
                                string deviceName = currPod.DeviceInfo.DeviceName;
                                ResultDataManager.getInstence().AddSkipToCollection(filePath, "Ex_Op_NotAllowed_File_Invalided");
                                LogMessager.WriteInfo(string.Format("Your device {0} does not have enough free space.Stack:{1},Message:{2}"
                                    , deviceName, opnae.StackTrace, opnae.Message));
                                this.OnFileErrorMessageEvent("MSG_TranResult_Skiped_Existed", new object[] { filePath });

                            }
                            catch (Exception e)
                            {
                                // Any other error records the file as failed, and the loop
                                // continues.
                                ResultDataManager.getInstence().AddFailedToCollection(filePath);
                                this.OnFileErrorMessageEvent("MSG_TranResult_UnknownFailed", null);
                                LogMessager.WriteInfo("Create AirSync Track Is Failed! Exception:" + e.Message + e.StackTrace);

                            }
                        }
                    }

                }
            }
            return completedTracks;
        }


        /// <summary>
        /// Creates a database entry for each input file, with the same checks and the same error
        /// handling as AddPlaylistToTracks. Each created track is added to _plItem if PrepareData
        /// found one. Cancellation is checked before each file. The return value lists only the
        /// tracks that were actually created.
        /// </summary>
        private List<Track> AddNewTrackToTracks()
        {
            List<Track> completedTracks = new List<Track>();
            foreach (NewTrack item in _tracks)
            {
                if (!threadBreak)
                {
                    string filePath = "";
                    try
                    {
                        filePath = item.FileName;
                        CheckImportFileType(item.DBMediaType.ToString());
                        CalculateFileSize(item.Length);
                        // FileName is kept before the checks run, so the catch blocks can report
                        // which file failed.
                        Track newTrack = currPod.Tracks.Add(item, false, this.transTotalSize);
                        if (newTrack != null)
                        {
                            if (!string.IsNullOrEmpty(newTrack.ArtworkPath))
                            {
                                try
                                {
                                    newTrack.SetArtwork(newTrack.ArtworkPath);
                                }
                                catch (Exception e)
                                {
                                    SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message));
                                }
                            }
                            // With no playlist ID, or one that was not found, tracks are only
                            // added to the library.
                            if (_plItem != null)
                                _plItem.AddTrack(newTrack);
                            completedTracks.Add(newTrack);
                        }

                    }
                    catch (OutOfDiskSpaceException osde)
                    {
                        // This error is recorded per file but under the device name, so repeated
                        // out-of-space failures all report the same name.
                        string deviceName = currPod.DeviceInfo.DeviceName;
                        ResultDataManager.getInstence().AddSkipToCollection(deviceName, "Ex_OutOfDiskSpace");
                        LogMessager.WriteInfo(string.Format("Your device {0} does not have enough free space.Stack:{1},Message:{2}"
                            , deviceName, osde.StackTrace, osde.Message));
                        this.OnFileErrorMessageEvent("Ex_OutOfDiskSpace", new object[] { deviceName });

                    }
                    catch (TrackAlreadyExistsException taee)
                    {
                        string deviceName = currPod.DeviceInfo.DeviceName;
                        ResultDataManager.getInstence().AddSkipToCollection(filePath, "MSG_TranResult_Skiped_Existed");
                        LogMessager.WriteInfo(string.Format("Your device {0} does not have enough free space.Stack:{1},Message:{2}"
                            , deviceName, taee.StackTrace, taee.Message));
                        this.OnFileErrorMessageEvent("MSG_TranResult_Skiped_Existed", new object[] { filePath });

                    }
                    catch (OperationNotAllowedException opnae)
                    {
                        string deviceName = currPod.DeviceInfo.DeviceName;
                        ResultDataManager.getInstence().AddSkipToCollection(filePath, "Ex_Op_NotAllowed_File_Invalided");
                        LogMessager.WriteInfo(string.Format("Your device {0} does not have enough free space.Stack:{1},Message:{2}"
                            , deviceName, opnae.StackTrace, opnae.Message));
                        this.OnFileErrorMessageEvent("MSG_TranResult_Skiped_Existed", new object[] { filePath });

                    }
                    catch (Exception e)
                    {
                        // Unexpected errors mark the file as failed, and processing goes on with
                        // the next one.
                        ResultDataManager.getInstence().AddFailedToCollection(filePath);
                        this.OnFileErrorMessageEvent("MSG_TranResult_UnknownFailed", null);
                        LogMessager.WriteInfo("Create AirSync Track Is Failed! Exception:" + e.Message + e.StackTrace);

                    }
                }
            }

            return completedTracks;
        }

        /// <summary>
        /// Recreates the source device's playlists on the target by name, then creates a target
        /// entry for each source track with a new database ID. Each new entry is placed in every
        /// recreated playlist whose source playlist holds a track with the same Title, Artist and
        /// Genre. The returned tracks carry SrcFilePath so that StartTransfer can find their files
        /// on the source device.
        /// </summary>
        private List<Track> AddTrackToTracks()
        {
            List<Track> completedTracks = new List<Track>();


            // Maps each newly created target playlist to the source playlist it was made from.
            // Only the source playlists that were created successfully are included.
            Dictionary<Playlist, Playlist> dictPlaylist = new Dictionary<Playlist, Playlist>();
            if (this._syncDatas.ContainsKey("playlist"))
            {
                List<Playlist> listPlaylist = this._syncDatas["playlist"] as List<Playlist>;
                LogMessager.WriteInfo(string.Format("PlayList Count:{0}", listPlaylist.Count()));
                //取得播放列表
                foreach (var item in listPlaylist)
                {

                    // A null result leaves this source playlist out of the map, so none of its
                    // tracks are placed in a playlist.
                    Playlist newPlaylist = currPod.Playlists.Add(item.Name);
                    if (newPlaylist != null)
                    {
                        dictPlaylist.Add(newPlaylist, item);
                    }
                }
            }

            if (this._syncDatas.ContainsKey("media"))
            {
                List<Track> listTrack = _syncDatas["media"] as List<Track>;
                LogMessager.WriteInfo(string.Format("Media TrackList Count:{0}", listTrack.Count()));
                foreach (Track item in listTrack)
                {
                    string filePath = "";
                    try
                    {

                        string extension = "";

                        if (!string.IsNullOrEmpty(item.FilePath))
                        {
                            extension = Path.GetExtension(item.FilePath);
                        }

                        // The name used in results is the title plus the source file's extension.
                        // For example, title "Song" with FilePath "...\a.mp3" gives "Song.mp3",
                        // and a track with no FilePath gives just "Song".
                        filePath = item.Title + extension;

                        CalculateFileSize(item.FileSize.ByteCount);

                        // The source Track object itself receives a new ID from the target's
                        // generator, so its DBId no longer refers to the source database after
                        // this line.
                        item.DBId = currPod.IdGenerator.GetNewDBId();
                        
                        //文件传输类型类型验证
                        CheckImportFileType(item.MediaType.ToString());
                        
                        //专辑图片传输
                        item.DeviceArtworkPath = item.GetTrackArtworkPath();

                        // Unlike the local modes, the entry is created from an existing Track and
                        // the source device, and FileSize.ByteCount feeds the size check.
                        Track newTrack = currPod.Tracks.Add(item, transTotalSize, sourcePod);
                        if (newTrack != null)
                        {
                            // Keeps the source device's relative path. The new entry's FilePath is
                            // the destination on the target, and the copy loop reads both.
                            newTrack.SrcFilePath = item.FilePath;
                            if (dictPlaylist != null && dictPlaylist.Count > 0)
                            {
                                foreach (KeyValuePair<Playlist, Playlist> pll in dictPlaylist)
                                {
                                    if (pll.Value.Tracks != null && pll.Value.Tracks.Count() > 0)
                                    {
                                        // Playlist membership is matched on Title, Artist and
                                        // Genre, not on ID. A source track that matches in several
                                        // playlists is added to each of them.
                                        if (pll.Value.Tracks.ToList().Find(p => (p.Title == item.Title && p.Artist == item.Artist &&
                                           p.Genre == item.Genre)) != null)
                                        {
                                            pll.Key.AddTrack(newTrack);
                                        }
                                    }
                                }

                            }
                            completedTracks.Add(newTrack);
                        }
                        else
                        {
                            // When no track is returned, only a general error message is raised.
                            // Nothing is recorded in the result collection.
                            OnFileErrorMessageEvent("MSG_SystemError_Unknown_Error");
                        }

                    }
                    catch (OutOfDiskSpaceException osde)
                    {
                        string deviceName = currPod.DeviceInfo.DeviceName;
                        ResultDataManager.getInstence().AddSkipToCollection(deviceName, "Ex_OutOfDiskSpace");
                        LogMessager.WriteInfo(string.Format("Your device {0} does not have enough free space.Stack:{1},Message:{2}"
                            , deviceName, osde.StackTrace, osde.Message));
                        this.OnFileErrorMessageEvent("Ex_OutOfDiskSpace", new object[] { deviceName });

                    }
                    catch (TrackAlreadyExistsException taee)
                    {
                        string deviceName = currPod.DeviceInfo.DeviceName;
                        ResultDataManager.getInstence().AddSkipToCollection(filePath, "MSG_TranResult_Skiped_Existed");
                        LogMessager.WriteInfo(string.Format("Your device {0} does not have enough free space.Stack:{1},Message:{2}",
                            deviceName, taee.StackTrace, taee.Message));
                        this.OnFileErrorMessageEvent("MSG_TranResult_Skiped_Existed", new object[] { filePath });

                    }
                    catch (OperationNotAllowedException opnae)
                    {
                        string deviceName = currPod.DeviceInfo.DeviceName;
                        ResultDataManager.getInstence().AddSkipToCollection(filePath, "Ex_Op_NotAllowed_File_Invalided");
                        LogMessager.WriteInfo(string.Format("Your device {0} does not have enough free space.Stack:{1},Message:{2}"
                            , deviceName, opnae.StackTrace, opnae.Message));
                        this.OnFileErrorMessageEvent("MSG_TranResult_Skiped_Existed", new object[] { filePath });

                    }
                    catch (Exception e)
                    {
                        ResultDataManager.getInstence().AddFailedToCollection(filePath);
                        this.OnFileErrorMessageEvent("MSG_TranResult_UnknownFailed", null);
                        LogMessager.WriteInfo("Create AirSync Track Is Failed! Exception:" + e.Message + e.StackTrace);

                    }

                }
                // Runs once after all media has been processed, and only when the "media" key was
                // present.
                if(currPod.IdGenerator!=null)
                {
                    currPod.IdGenerator.CleanNewFileNames();
                }
            }

            return completedTracks;
        }
    }
}
