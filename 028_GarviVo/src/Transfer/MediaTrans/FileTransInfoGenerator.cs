/*
 * Builds lists of FileTransInfo source and target pairs for copying media, voice memos, apps,
 * iTunes files and books between a connected device and a local folder, and turns local files into
 * device tracks for import. InitExportData must run first: it stores the _zenteVan device object
 * and creates the shared FileTransInfoList that most builders read and write. Most export builders
 * clear that shared list, check free space on the target drive, derive a cleaned file name, and
 * add one entry per accepted item. When classification is on, the track and iTunes builders also
 * nest each file under media type, artist and album folders. Import runs
 * CreateImportITunesFileTracks into CreateImportTracks into CreateTrack, with _selectedNode
 * carried between files by reference.
 */
using System;
using System.Collections.Generic;
using GarviVo;
using GarviVo.CommonEnum;
using GarviVo.Parsers.iTunesDB;
using GarviVo.Exceptions;
using System.IO;
using GarviVo.Transfer.Entity;
using ToolsHelper.Tool;
using GarviVo.Parsers.Recordings;
using ToolsHelper.SysLog;
using GarviVo.Converter.DeviceConfig;
using GarviVo.Applications;
using GarviVo.Transfer.Util;
using iTunesAnalyze.Entity;
using GarviVo.Parsers;
using CalrivioConnector;
using Track = GarviVo.Parsers.iTunesDB.Track;
using MediaType = GarviVo.Parsers.iTunesDB.MediaType;

namespace GarviVo.Transfer.MediaTrans
{
    /// <summary>
    /// Keeps state between calls: the device, the classify flag, the export path and a result list.
    /// The track, app and iTunes builders return FileTransInfoList itself, so a list a caller got
    /// earlier is emptied by the next of those calls.
    /// </summary>
    public class FileTransInfoGenerator
    {
        #region properity
        /// <summary>
        /// Stays null until InitExportData runs, and builders that add to it need that call first.
        /// </summary>
        public List<FileTransInfo> FileTransInfoList { get; set; }
        /// <summary>
        /// Receives progress text such as "Preparing Data 3/10..." and the free-space warning from
        /// CreateExportTrackInfoList.
        /// </summary>
        public delegate void PrepareMessageHandler(string message);

        //app info list
        public List<ApplicationEntry> DeviceAppList { get; set; }

        public bool IsToiTunes
        {
            get { return _isToiTunes; }
            set { _isToiTunes = value; }
        }
        private bool _isToiTunes = false;

        /// <summary>
        /// When true, track and iTunes exports place files under MediaType\Artist\Album folders
        /// below the export root. InitExportData also overwrites the backing field.
        /// </summary>
        public bool IsSupportClassify
        {
            get { return _isSupportClassify; }
            set { _isSupportClassify = value; }
        }
        /// <summary>
        /// Progress counters for CreateExportTrackInfoList, reset on each call. The current count
        /// is incremented before the message is raised, so the first message reads 1/N.
        /// </summary>
        private int _currCount;
        private int _totalCount;
        /// <summary>
        /// Root folder for CreateExportTrackInfoList. Its drive root is also used for that method's
        /// free-space check.
        /// </summary>
        public string ExportPath
        {
            get { return _exportPath; }
            set { _exportPath = value; }
        }
        /// <summary>
        /// Holds the instance created on the first CreateInstence call.
        /// </summary>
        private static FileTransInfoGenerator _instence = null;
        /// <summary>
        /// Device object set by InitExportData. The track, voice memo, app and import methods read
        /// its FileSystem, iPhoneObject or Tracks.
        /// </summary>
        private ZenteVan _zenteVan;
        private bool _isSupportClassify;
        protected ConfigPlist configPlist;
        /// <summary>
        /// Set by the import methods and passed by ref to UtilTools.AnalyCreateTrack, so whatever
        /// that call writes back carries over to the next file in the same import.
        /// </summary>
        private Nodes _selectedNode;
        private string _exportPath = "";

        /// <summary>
        /// Get&Set PrepareMessage
        /// </summary>
        public event PrepareMessageHandler PrepareMessageEvent;
        #endregion

        /// <summary>
        /// singleton
        /// </summary>
        /// <returns></returns>
        public static FileTransInfoGenerator CreateInstence()
        {
            // Creates the object on first use and returns that same object on every later call.
            if (_instence == null)
            {
                _instence = new FileTransInfoGenerator();
                return _instence;
            }
            return _instence;
        }

        #region public
        /// <summary>
        /// init export data ,inclide 'FileTransInfoGenerator' paremeters.
        /// </summary>
        public void InitExportData(ZenteVan pod,bool isSupportClassify)
        {
            // A new list replaces the old one, so lists returned before this call are no longer
            // cleared by later builder calls.
            FileTransInfoList = new List<FileTransInfo>();
            _zenteVan = pod;
            _isSupportClassify = isSupportClassify;

            DeviceAppList = null;
        }

        /// <summary>
        /// CreateExportTrackInfoList
        /// </summary>
        /// <param name="tracks"></param>
        /// <returns></returns>
        public List<FileTransInfo> CreateExportTrackInfoList(List<Track> tracks)
        {
            // The list is cleared rather than replaced, because the caller of a previous call may
            // still hold it.
            if (FileTransInfoList != null && FileTransInfoList.Count > 0) { FileTransInfoList.Clear(); }
            // Null or empty input returns null, not an empty list, and the shared list has already
            // been cleared at this point.
            if (tracks == null || tracks.Count == 0)
            {
                LogMessager.WriteInfo("Prepare Tracks Is Null.");
                return null;
            }
            _currCount = 0;
            _totalCount = tracks.Count;
            string rootPath = System.IO.Path.GetPathRoot(ExportPath);
            long freeSpace = 0;

            // If DriveInfo throws, for example because the root cannot be read as a drive,
            // freeSpace is set to -1.
            try
            {
                System.IO.DriveInfo pDriveInfo = new System.IO.DriveInfo(rootPath);
                freeSpace = pDriveInfo.AvailableFreeSpace;
            }
            catch { freeSpace = -1; }

            bool hasSpace = false;
            // A value of -1 means the free space is unknown, and that is treated as enough space
            // so no track is rejected.
            if (freeSpace == -1) { hasSpace = true; }

            string ext = "";
            string fileName, artist, album, exportDirectory;

            string targetFilePath = "";
            foreach (var t in tracks)
            {
                _currCount++;
                if(PrepareMessageEvent != null)
                {
                    PrepareMessageEvent(string.Format("Preparing Data {0}/{1}...", _currCount, _totalCount));
                }

                // hasSpace turns true at the first track whose size fits the free space and then
                // stays true, so later tracks are not checked and sizes are not added up. For
                // example, with 100 MB free and a first track of 5 MB, every later track is
                // accepted. If the first track is 200 MB instead, the warning is raised and the
                // loop stops with nothing added.
                if (!hasSpace && freeSpace > (long)t.FileSize.ByteCount)
                {
                    hasSpace = true;
                }
                else
                   if (!hasSpace)
                   {
                       if (PrepareMessageEvent != null)
                       {
                           PrepareMessageEvent("Device not enough free space");
                       }
                       LogMessager.WriteInfo("Device not enough free space");
                       break;
                   }

                if (hasSpace)
                {
                    string trackFilePath = System.IO.Path.Combine(_zenteVan.FileSystem.DriveLetter, t.FilePath);
                    FileTransInfo info = null;
                    // Books and PDF books are checked with DirectoryExists and flagged
                    // IsDirectory. Their extension comes from the media type rather than from the
                    // path.
                    if (t.MediaType == MediaType.Books || t.MediaType == MediaType.PDFBooks)
                    {
                        if (!_zenteVan.FileSystem.DirectoryExists(trackFilePath))
                        {
                            LogMessager.WriteInfo("directory not exist-------:" + trackFilePath);
                            continue;
                        }
                        info = new FileTransInfo();
                        switch (t.MediaType)
                        {
                            case MediaType.Books:
                                ext = ".epub";
                                break;
                            case MediaType.PDFBooks:
                                ext = ".pdf";
                                break;
                            default:
                                break;
                        }
                        info.IsDirectory = true;
                    }
                    else
                    {
                        // A missing file is logged and skipped, and the loop goes on to the next
                        // track. For other media, the extension is taken from the device path, for
                        // example ".m4a".
                        if (!_zenteVan.FileSystem.FileExists(trackFilePath))
                        {
                            LogMessager.WriteInfo("file not exist-------:" + trackFilePath);
                            continue;
                        }
                        info = new FileTransInfo();
                        info.IsDirectory = false;
                        ext = System.IO.Path.GetExtension(trackFilePath);
                    }

                    // The length cap is applied before the extension is appended, so a truncated
                    // name still keeps its extension.
                    fileName = (t.Title).CorrectFileName();
                    fileName = CheckFileNameIsSupport(fileName);
                    fileName = fileName + ext;

                    info.FileName = fileName;
                    info.FileSize = t.FileSize.ByteCount;
                    if (_isSupportClassify)
                    {
                        // Each folder part is cleaned, and it falls back to a fixed name if it is
                        // empty after cleaning. Otherwise its length is capped by
                        // CheckFileNameIsSupport.
                        string mediaType = (t.MediaTypeName).CorrectFileName();
                        artist = (t.Artist).CorrectFileName();
                        album = (t.Album).CorrectFileName();

                        if (string.IsNullOrEmpty(mediaType))
                        {
                            mediaType = "Unknowm MediaType";
                        }
                        else
                        {
                            mediaType = CheckFileNameIsSupport(mediaType);
                        }
                        if (string.IsNullOrEmpty(artist))
                        {
                            artist = "Unknown Artist";
                        }
                        else
                        {
                            artist = CheckFileNameIsSupport(artist);
                        }
                        if (string.IsNullOrEmpty(album))
                        {
                            album = "Unknown Album";
                        }
                        else
                        {
                            album = CheckFileNameIsSupport(album);
                        }

                        // Each level is created as it is formed. For example, "Music", "Artist A"
                        // and "Album B" give ExportPath\Music\Artist A\Album B.
                        exportDirectory = System.IO.Path.Combine(ExportPath, mediaType);

                        CheckCreateDirectory(exportDirectory);
                        exportDirectory = System.IO.Path.Combine(exportDirectory, artist);
                        CheckCreateDirectory(exportDirectory);
                        exportDirectory = System.IO.Path.Combine(exportDirectory, album);
                        CheckCreateDirectory(exportDirectory);
                    }
                    else
                    {
                        exportDirectory = ExportPath;
                    }
                    // This also makes sure the flat export root exists when classification is off.
                    // On the classify path it repeats the check on the album folder.
                    CheckCreateDirectory(exportDirectory);
                    // The target is not made unique here, so two tracks with the same title in the
                    // same folder get the same TargetPath.
                    targetFilePath = System.IO.Path.Combine(exportDirectory, fileName);
                    info.SourcePath = System.IO.Path.Combine(_zenteVan.FileSystem.DriveLetter, t.FilePath);
                    info.TargetPath = targetFilePath;
                    FileTransInfoList.Add(info);
                }
            }

            return FileTransInfoList;
        }

        /// <summary>
        /// CreateExportVoiceMemoInfo
        /// </summary>
        /// <param name="recordList"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public List<FileTransInfo> CreateExportVoiceMemoInfo(List<RecordingEntry> recordList, string targetPath)
        {
            // Uses a new local list on each call, so FileTransInfoList is not touched.
            List<FileTransInfo> list = new List<FileTransInfo>();
            if (recordList != null && recordList.Count > 0)
            {
                foreach (RecordingEntry entry in recordList)
                {
                    if (_zenteVan.FileSystem.FileExists(entry.Path))
                    {
                        // Free space is read again for each entry but not reduced by entries
                        // already accepted. The first entry that does not fit ends the loop, and
                        // earlier entries stay in the list.
                        System.IO.DriveInfo pDriveInfo = new System.IO.DriveInfo(System.IO.Path.GetPathRoot(targetPath));
                        if (pDriveInfo.AvailableFreeSpace > entry.Sizelength)
                        {
                            FileTransInfo info = new FileTransInfo();
                            info.FileName = entry.Name;
                            info.SourcePath = entry.Path;
                            // The target file is named after the device file name, while FileName
                            // holds entry.Name.
                            info.TargetPath = System.IO.Path.Combine(targetPath, System.IO.Path.GetFileName(entry.Path));
                            info.FileSize = entry.Sizelength;
                            list.Add(info);
                        }
                        else
                        {
                            LogMessager.WriteInfo("export voiceMemo not enough free space" + entry.Path);
                            break;
                        }
                    }
                    else
                    {
                        LogMessager.WriteInfo("voiceMemo file not exist" + entry.Path);
                    }
                }
            }
            else
            {
                // Null or empty input returns an empty list, not null.
                LogMessager.WriteInfo("voice memo export list is null");
            }
            return list;
        }

        /// <summary>
        /// CreateExportAppInfoList
        /// </summary>
        /// <param name="appExportList"></param>
        /// <param name="archiveType"></param>
        /// <param name="exportDirectory"></param>
        /// <returns></returns>
        public List<FileTransInfo> CreateExportAppInfoList(List<ApplicationEntry> appExportList, IPhoneConnector.ArchiveTypeEnum archiveType, string exportDirectory)
        {
            // A null appExportList makes the foreach throw after the shared list has been cleared.
            if (FileTransInfoList != null && FileTransInfoList.Count > 0) { FileTransInfoList.Clear(); }
            DriveInfo driveInfo = new DriveInfo(Path.GetPathRoot(exportDirectory));
            string targetFilePath = "";
            foreach (ApplicationEntry app in appExportList)
            {
                FileTransInfo info = new FileTransInfo();
                // Each app is compared alone against free space, and sizes are not added up. The
                // first app that does not fit ends the loop.
                if (driveInfo.AvailableFreeSpace <= app.AppSize)
                {
                    break;
                }
                // Even while only building the list, this creates any missing Documents, Library
                // or tmp folder for the app on the device, and also the /ApplicationArchives
                // folder, once per app.
                if (_zenteVan.iPhoneObject.CheckAppDirExsit(app.AppKey,"/Documents") == false)
                {
                    _zenteVan.iPhoneObject.CreateAppDir(app.AppKey, "/Documents");
                }
                if (_zenteVan.iPhoneObject.CheckAppDirExsit(app.AppKey, "/Library") == false)
                {
                    _zenteVan.iPhoneObject.CreateAppDir(app.AppKey, "/Library");
                }
                if (_zenteVan.iPhoneObject.CheckAppDirExsit(app.AppKey, "/tmp") == false)
                {
                    _zenteVan.iPhoneObject.CreateAppDir(app.AppKey, "/tmp");
                }
                if (!_zenteVan.FileSystem.DirectoryExists(@"/ApplicationArchives"))
                {
                        _zenteVan.FileSystem.CreateDirectory(@"/ApplicationArchives");
                }
                string fileType = "";
                // The archive type picks one of two labels that go into the exported file name.
                if (archiveType == IPhoneConnector.ArchiveTypeEnum.appWithDocs || archiveType == IPhoneConnector.ArchiveTypeEnum.appWithoutDocs)
                {
                    fileType = "including docs";
                }
                else
                {
                    fileType = "app only";
                }
                // For example, AppName "Notes", Version "2.1" and the label "app only" give
                // "Notes(v2.1-app only).ipa" in exportDirectory.
                targetFilePath = Path.Combine(exportDirectory, string.Format("{0}(v{1}-{2}).ipa", app.AppName.CorrectFileName(), app.Version, fileType));
                // The source is a zip under /ApplicationArchives named by AppKey. AppKey and
                // archiveType are carried in the entry for the later transfer step.
                string sourreFilePath = string.Format(@"/ApplicationArchives/{0}.zip", app.AppKey);
                info.FileName = app.AppName;
                info.SourcePath = sourreFilePath;
                info.TargetPath = targetFilePath;
                info.AppKey = app.AppKey;
                info.archiveType = archiveType;
                FileTransInfoList.Add(info);
            }
            return FileTransInfoList;
        }

        /// <summary>
        /// CreateExportiTunesFileInfoList
        /// </summary>
        /// <param name="tracks"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public List<FileTransInfo> CreateExportiTunesFileInfoList(List<iTunesAnalyze.Entity.Track> tracks, string targetPath)
        {
            if (FileTransInfoList != null && FileTransInfoList.Count > 0) { FileTransInfoList.Clear(); }

            string ext, fileName, artist, album, exportDirectory;
            string targetFilePath = "";
            // A null tracks list throws here, after the shared list has been cleared.
            foreach (var t in tracks)
            {
                // Free space is read fresh for each track and compared against that track's size
                // alone. The first track that does not fit ends the loop.
                System.IO.DriveInfo pDriveInfo = new System.IO.DriveInfo(System.IO.Path.GetPathRoot(targetPath));
                if (pDriveInfo.AvailableFreeSpace > t.Size)
                {
                    FileTransInfo info = new FileTransInfo();
                    try
                    {
                        // The source is checked on the local file system through System.IO, not on
                        // the device.
                        if (System.IO.File.Exists(t.Location))
                        {
                            ext = System.IO.Path.GetExtension(t.Location);
                            fileName = (t.Name).CorrectFileName();
                            // The name is capped at 30 characters before the extension is added.
                            // For example, a 40-character name becomes its first 30 characters
                            // plus ".mp3".
                            fileName = fileName.Length > 30 ? fileName.Substring(0, 30)
                                : fileName;
                            fileName = fileName + ext;

                            if (_isSupportClassify)
                            {

                                // Media type, artist and album are each capped at 30 characters,
                                // and the emptiness checks run after that cut.
                                string mediaType = (t.MediaType).ToString().CorrectFileName();
                                mediaType = mediaType.Length > 30 ? mediaType.Substring(0, 30) : mediaType;
                                artist = (t.Artist).CorrectFileName();
                                artist = artist.Length > 30 ? artist.Substring(0, 30) : artist;
                                album = (t.Album).CorrectFileName();
                                album = album.Length > 30 ? album.Substring(0, 30) : album;

                                if (string.IsNullOrEmpty(mediaType))
                                {
                                    mediaType = "Unknowm MediaType";
                                }
                                if (string.IsNullOrEmpty(artist))
                                {
                                    artist = "Unknown Artist";
                                }
                                if (string.IsNullOrEmpty(album))
                                {
                                    album = "Unknown Album";
                                }

                                exportDirectory = System.IO.Path.Combine(targetPath, mediaType);
                                // If Combine throws for the artist or album part, the fixed
                                // fallback folder name is used in its place.
                                try
                                {
                                    exportDirectory = System.IO.Path.Combine(exportDirectory, artist);
                                }
                                catch
                                {
                                    exportDirectory = System.IO.Path.Combine(exportDirectory, "Unknown Artist");
                                }
                                try
                                {
                                    exportDirectory = System.IO.Path.Combine(exportDirectory, album);
                                }
                                catch
                                {
                                    exportDirectory = System.IO.Path.Combine(exportDirectory, "Unknown Album");
                                }
                            }
                            else
                            {
                                exportDirectory = targetPath;
                            }
                            // Directory.CreateDirectory creates the whole MediaType\Artist\Album
                            // chain in one call.
                            if (!System.IO.Directory.Exists(exportDirectory)) { System.IO.Directory.CreateDirectory(exportDirectory); }

                            // The combined path is passed through CommonTools.GetAvailablePath
                            // before it is stored. FileName and FileSize are not set in this
                            // builder.
                            targetFilePath = CommonTools.GetAvailablePath(System.IO.Path.Combine(exportDirectory, fileName));

                            info.SourcePath = t.Location;
                            info.TargetPath = targetFilePath;
                            FileTransInfoList.Add(info);
                        }
                        else
                        {
                            LogMessager.WriteInfo("iTunes file not exist" + t.Location);
                        }
                    }
                    catch (IOException ex)
                    {
                        LogMessager.WriteInfo("iTunes file exception+" + ex.ToString());
                        throw;
                    }
                }
                else
                {
                    LogMessager.WriteInfo("not enough free space");
                    break;
                }
            }
            return FileTransInfoList;

        }

        /// <summary>
        /// CreateExportiBooksInfoList
        /// </summary>
        /// <param name="iBooks"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public List<FileTransInfo> CreateExportiBooksInfoList(List<IBookEntity> iBooks, string targetPath)
        {
            if (FileTransInfoList != null && FileTransInfoList.Count > 0) { FileTransInfoList.Clear(); }

            // The same entries go into the cleared shared list and into a new local list, and the
            // local list is returned. No existence or free-space check is made here.
            List<FileTransInfo> trackInfoList = new List<FileTransInfo>();
            foreach (var track in iBooks)
            {
                FileTransInfo info = new FileTransInfo();
                info.SourcePath = track.FullPath;
                string ext = System.IO.Path.GetExtension(track.FullPath);
                string fileName = (track.Name).CorrectFileName() + ext;
                info.TargetPath = System.IO.Path.Combine(targetPath, fileName);
                info.FileName = fileName;
                info.FileSize = track.BookSize;
                info.FileType = track.IBookType;
                FileTransInfoList.Add(info);
                trackInfoList.Add(info);
            }
            return trackInfoList;
        }

        /// <summary>
        /// CreateImportTracks
        /// </summary>
        /// <param name="importedFiles"></param>
        /// <param name="selectedNode"></param>
        /// <param name="alreadyExistTracks"></param>
        /// <returns></returns>
        public List<Track> CreateImportTracks(List<FileInfo> importedFiles, Nodes selectedNode, out List<NewTrack> alreadyExistTracks)
        {
            // alreadyExistTracks stays null unless some file turns out to be a duplicate, so
            // callers must check it for null.
            alreadyExistTracks = null;
            List<Track> newTracks = new List<Track>();
            _selectedNode = selectedNode;
            Track track = null;
            foreach (var fileInfo in importedFiles)
            {
                NewTrack newTrack = CreateTrack(fileInfo);
                // A null result is logged and skipped. An exception from CreateTrack is not caught
                // here and ends the whole import.
                if (newTrack == null) { LogMessager.WriteInfo("mediaInfo analysis media fail------------");continue; }
                try
                {
                    // A full disk stops the loop and keeps the tracks added so far. A duplicate is
                    // collected and skipped. Any other error is logged and rethrown.
                    track = _zenteVan.Tracks.Add(newTrack, false, fileInfo.Length);
                }
                catch (OutOfDiskSpaceException ex)
                {
                    LogMessager.WriteInfo("out of disk space EX----------"+ex.ToString());
                    break;
                }
                catch (TrackAlreadyExistsException)
                {
                    if (alreadyExistTracks == null) { alreadyExistTracks = new List<NewTrack>(); }
                    alreadyExistTracks.Add(newTrack);
                    continue;
                }
                catch (Exception exception)
                {
                    LogMessager.WriteInfo("add track EX-------------" + exception.ToString());
                    throw;
                }
                newTracks.Add(track);
            }
            return newTracks;
        }
        /// <summary>
        /// Compares every existing device track with every new track and counts a match when Album,
        /// Artist and Title are all equal as strings. A new track that matches several existing
        /// tracks is added once per match.
        /// </summary>
        public List<NewTrack> GetRepeatedNewTrack(List<NewTrack> insertedNewTrack)
        {
            List<NewTrack> repeatedTrackList = new List<NewTrack>();
            foreach (var track in this._zenteVan.Tracks.BindingList)
            {
                foreach (var newTrack in insertedNewTrack)
                {
                    if (track.Album == newTrack.Album && track.Artist == newTrack.Artist && track.Title == newTrack.Title)
                    {
                        repeatedTrackList.Add(newTrack);
                    }
                }
            }
            return repeatedTrackList;
        }
        /// <summary>
        /// Builds an import entity for the file with IsVideo false and MediaTypeInt 0. It returns
        /// whatever UtilTools.AnalyCreateTrack produces, which may be null, and it logs and
        /// rethrows any error.
        /// </summary>
        private NewTrack CreateTrack(FileInfo fileInfo)
        {
            NewTrack track = new NewTrack();

            TrackImportEntity trackInfo = new TrackImportEntity
            {
                FilePath = fileInfo.FullName,
                IsVideo = false,
                MediaTypeInt = 0
            };

            try
            {
                track = UtilTools.AnalyCreateTrack(trackInfo, ref _selectedNode);
            }
            catch (Exception e)
            {
                LogMessager.WriteInfo("get media info ex-------------" + e.ToString());
                throw e;
            }
            return track;
        }

        /// <summary>
        /// CreateImportITunesFileTracks
        /// </summary>
        /// <param name="tracks"></param>
        /// <param name="selectedNode"></param>
        /// <param name="alreadyExistTracks"></param>
        /// <returns></returns>
        public List<Track> CreateImportITunesFileTracks(List<iTunesAnalyze.Entity.Track> tracks, Nodes selectedNode, out List<NewTrack> alreadyExistTracks)
        {
            alreadyExistTracks = null;
            _selectedNode = selectedNode;
            List<FileInfo> importInfo = new List<FileInfo>();
            foreach (iTunesAnalyze.Entity.Track track in tracks)
            {
                // FileInfo does not require the file to exist, so a missing Location only fails
                // later, inside CreateImportTracks.
                FileInfo fileInfo = new FileInfo(track.Location);
                importInfo.Add(fileInfo);
            }
            return CreateImportTracks(importInfo, _selectedNode, out alreadyExistTracks);
        }
        #endregion

        #region private method
        /// <summary>
        /// Names longer than 255 characters are cut to their first 200, and shorter ones are
        /// returned unchanged. For example, 300 characters become 200, while 255 stay 255. A null
        /// name throws.
        /// </summary>
        private string CheckFileNameIsSupport(string fileName)
        {
            if (fileName.Length > 255)
            {
                return fileName.Substring(0, 200);
            }
            else
            {
                return fileName;
            }
        }
        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders, so nested paths can
        /// be passed here directly.
        /// </summary>
        private void CheckCreateDirectory(string folderPath)
        {
            if (!System.IO.Directory.Exists(folderPath))
            {
                System.IO.Directory.CreateDirectory(folderPath);
            }
        }
        #endregion

    }
}
