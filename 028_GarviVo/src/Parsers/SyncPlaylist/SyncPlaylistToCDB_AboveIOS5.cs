/*
 * Applies playlist plists found in the device's iTunes folder to the in-memory playlist
 * collection, logging each stage. Files starting with "Playlist_", and the fixed Playlist.plist,
 * go to SnycDeletedPlaylist, which only removes playlists. Files starting with "OnTheGoPlaylist_",
 * and the fixed OnTheGoPlaylist.plist, go to SnycOnTheGoPlaylist, which creates a playlist or
 * rebuilds its tracks by persistent ID. Every handled path is recorded in filePaths, and CleanUp
 * later deletes each one together with its ".cig" companion.
 */
using System;
using System.IO;
using System.Collections.Generic;
using IPhoneConnector;
using GarviVo.Parsers.iTunesDB;


namespace GarviVo.Parsers.SyncPlaylist
{
    /// <summary>
    /// The factory returns this class for every AirSync device, whatever its iOS version.
    /// </summary>
    class SyncPlaylistToCDB_AboveIOS5 : ISyncPlaylistToCDB
    {
        protected ZenteVan _zenteVan;

        /// <summary>
        /// Device paths handled by StartSync, kept for CleanUp; repeated StartSync calls keep
        /// appending to it.
        /// </summary>
        protected List<string> filePaths = new List<string>();

        public SyncPlaylistToCDB_AboveIOS5(ZenteVan zenteVan)
        {
            _zenteVan = zenteVan;
        }

        public void StartSync()
        {
            ToolsHelper.SysLog.LogMessager.WriteInfo("Begin Sync PlayListToCDB");
            // This is the only one of the three sync classes that checks for a missing device
            // before using FileSystem.
            if (_zenteVan == null)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Current Device NotExist!");
                return;
            }
            if (_zenteVan.FileSystem.GetProvider() != null)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Sync File is exist，get information from iTunes");
                List<IPhoneFileInfo> fileList = ((IPhone)_zenteVan.FileSystem.GetProvider()).GetItemsInDirectory(_zenteVan.FileSystem.ITunesFolderPath, DirectoryItems.FilesOnly);
                // A null listing skips only the numbered files; the two fixed-name files below are
                // still checked.
                if (fileList != null)
                {
                    foreach (IPhoneFileInfo file in fileList)
                    {
                        // Any name containing "cig" is skipped, so ".cig" companions are never
                        // parsed and are deleted only in CleanUp.
                        if (file.Name.StartsWith("Playlist_") && file.Name.LastIndexOf("cig") < 0)
                        {
                            filePaths.Add(file.Path);
                            // Files starting with "Playlist_" only ever delete playlists here; any
                            // track list they hold is ignored.
                            SnycDeletedPlaylist(file.Name, file.Path);
                        }
                        else if (file.Name.StartsWith("OnTheGoPlaylist_") && file.Name.LastIndexOf("cig") < 0)
                        {
                            filePaths.Add(file.Path);
                            SnycOnTheGoPlaylist(file.Name, file.Path);
                        }
                    }
                }
                // The order is numbered files in listing order, then OnTheGoPlaylist.plist, then
                // Playlist.plist, so a deletion in Playlist.plist takes effect after any rebuild
                // of the same playlist.
                if (_zenteVan.FileSystem.FileExists(Path.Combine(_zenteVan.FileSystem.ITunesFolderPath, "OnTheGoPlaylist.plist")))
                {
                    string file = Path.Combine(_zenteVan.FileSystem.ITunesFolderPath, "OnTheGoPlaylist.plist");
                    filePaths.Add(file);
                    SnycOnTheGoPlaylist("OnTheGoPlaylist.plist", file);
                }
                if (_zenteVan.FileSystem.FileExists(Path.Combine(_zenteVan.FileSystem.ITunesFolderPath, "Playlist.plist")))
                {
                    string file = Path.Combine(_zenteVan.FileSystem.ITunesFolderPath, "Playlist.plist");
                    filePaths.Add(file);
                    SnycDeletedPlaylist("Playlist.plist", file);
                }
                ToolsHelper.SysLog.LogMessager.WriteInfo("Sync PlayListToCDB Completed!");
            }
        }

        private void SnycDeletedPlaylist(string fileName, string path)
        {
            if (_zenteVan.FileSystem.FileExists(path))
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Check isExist {0} File!", path)); ;
                // The temp copy takes the device file name, so a later file with the same name
                // overwrites it.
                string tempFile = Path.Combine(_zenteVan.Session.TempFilesPath, fileName);
                _zenteVan.FileSystem.CopyFileFromDevice(path, tempFile);
                ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Copy file from {0} to {1}", path, tempFile)); ;
                // The cast requires the plist root to be a dictionary and throws otherwise.
                Dictionary<string, object> dictPlist = (Dictionary<string, object>)Utilities.Plist.PListReadWrite.readPlist(tempFile);
                if (dictPlist.ContainsKey("name"))
                {
                    string name = (string)dictPlist["name"];
                    // A SYNC_MARKER record ends handling; any other name falls through to the
                    // deletion check below.
                    if ("SYNC_MARKER".Equals(name))
                    {
                        return;
                    }
                }
                if (dictPlist.ContainsKey("playlistDeleted"))
                {
                    bool playlistDeleted = (bool)dictPlist["playlistDeleted"];
                    // A missing persistent ID makes the record a no-op instead of throwing, unlike
                    // SnycOnTheGoPlaylist.
                    if (dictPlist.ContainsKey("playlistPersistentID"))
                    {
                        long playlistPersistentID = (long)dictPlist["playlistPersistentID"];
                        if (playlistDeleted)
                        {
                            Playlist playlist = _zenteVan.Playlists.GetPlaylistById(playlistPersistentID);
                            if (playlist != null)
                            {
                                // Removal happens only when the flag is true and the ID matches an
                                // existing playlist; otherwise nothing changes.
                                _zenteVan.Playlists.Remove(playlist, false);
                            }
                        }
                    }
                }
            }
        }


        private void SnycOnTheGoPlaylist(string fileName, string path)
        {
            if (_zenteVan.FileSystem.FileExists(path))
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Check {0} File isExist and AddorDelete Music!", path));
                string tempFile = Path.Combine(_zenteVan.Session.TempFilesPath, fileName);
                _zenteVan.FileSystem.CopyFileFromDevice(path, tempFile);
                Dictionary<string, object> dictPlist = (Dictionary<string, object>)Utilities.Plist.PListReadWrite.readPlist(tempFile);
                // A record without "name" leaves this empty, so a newly created playlist gets an
                // empty name.
                String name = "";
                if (dictPlist.ContainsKey("name"))
                {
                    name = (String)dictPlist["name"];
                    if ("SYNC_MARKER".Equals(name))
                    {
                        return;
                    }
                }
                // Required: a missing key throws, and the value must be stored as a long to unbox.
                long playlistPersistentID = (long)dictPlist["playlistPersistentID"];
                List<object> trackPersistentIDs = new List<object>();
                if (dictPlist.ContainsKey("trackPersistentIDs") && dictPlist["trackPersistentIDs"] != null)
                {
                    trackPersistentIDs = (List<object>)dictPlist["trackPersistentIDs"];
                }
                // The match is by persistent ID; an existing playlist is emptied so the plist's
                // list fully replaces its tracks.
                Playlist playlist1 = _zenteVan.Playlists.GetPlaylistById(Convert.ToInt64(playlistPersistentID));
                if (playlist1 == null)
                {
                    playlist1 = _zenteVan.Playlists.Add(playlistPersistentID, name);
                }
                else
                {
                    playlist1.RemoveAllItems();
                }
                ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Add Music"));
                // Unknown IDs are dropped. For IDs [5, 7] with 7 not in Tracks, the playlist holds
                // only 5.
                foreach (long dbid in trackPersistentIDs)
                {
                    Track track = _zenteVan.Tracks.FindByDBId(dbid);
                    if (track != null)
                    {
                        playlist1.AddTrack(track);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes device files only; the temp copies stay in the session folder.
        /// </summary>
        public void CleanUp()
        {
            foreach (string file in filePaths)
            {
                _zenteVan.FileSystem.DeleteFile(file);
                // For "Playlist_3.plist" this also deletes "Playlist_3.plist.cig", which the
                // StartSync filter skipped.
                _zenteVan.FileSystem.DeleteFile(file + ".cig");
            }
        }
    }
}
