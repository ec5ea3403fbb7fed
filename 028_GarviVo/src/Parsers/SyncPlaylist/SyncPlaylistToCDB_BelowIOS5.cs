/*
 * Applies playlist plists found in the device's iTunes folder to the in-memory playlist
 * collection. StartSync picks files whose names start with "Playlist_", then the fixed
 * Playlist.plist, and records each device path in filePaths. SnycPlaylist copies each file into
 * the session temp folder and reads it as a plist dictionary. A record with a name rebuilds that
 * playlist's tracks by persistent ID, and a record without one can delete a playlist. CleanUp
 * deletes every recorded device file afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IPhoneConnector;
using GarviVo.Parsers.iTunesDB;

namespace GarviVo.Parsers.SyncPlaylist
{
    /// <summary>
    /// The factory returns this class for non-AirSync iOS devices at version 4.0 or above.
    /// </summary>
    class SyncPlaylistToCDB_BelowIOS5 : ISyncPlaylistToCDB
    {
        protected ZenteVan _zenteVan;

        /// <summary>
        /// Device paths handled by StartSync, kept for CleanUp; repeated StartSync calls keep
        /// appending to it.
        /// </summary>
        protected List<string> filePaths = new List<string>();

        public SyncPlaylistToCDB_BelowIOS5(ZenteVan zenteVan)
        {
            _zenteVan = zenteVan;
        }

        public void StartSync()
        {
            if (_zenteVan.FileSystem.GetProvider() != null)
            {
                List<IPhoneFileInfo> fileList = ((IPhone)_zenteVan.FileSystem.GetProvider()).GetItemsInDirectory(_zenteVan.FileSystem.ITunesFolderPath, DirectoryItems.FilesOnly);
                foreach (IPhoneFileInfo file in fileList)
                {
                    // Any name containing "cig" is skipped, so ".cig" companions are never parsed.
                    if (file.Name.StartsWith("Playlist_") && file.Name.LastIndexOf("cig") < 0)
                    {
                        // The path is recorded before parsing, so CleanUp deletes it even when the
                        // file held a SYNC_MARKER.
                        filePaths.Add(file.Path);
                        SnycPlaylist(file.Name, file.Path);
                    }
                }
                // Playlist.plist runs last, so its record is the one kept for any playlist the
                // numbered files also touched.
                if (_zenteVan.FileSystem.FileExists(Path.Combine(_zenteVan.FileSystem.ITunesFolderPath, "Playlist.plist")))
                {
                    string file = Path.Combine(_zenteVan.FileSystem.ITunesFolderPath, "Playlist.plist");
                    filePaths.Add(file);
                    SnycPlaylist("Playlist.plist", file);
                }
            }
        }


        private void SnycPlaylist(string fileName, string path)
        {
            if (_zenteVan.FileSystem.FileExists(path))
            {
                // The temp copy takes the device file name, so a later file with the same name
                // overwrites it.
                string tempFile = Path.Combine(_zenteVan.Session.TempFilesPath, fileName);
                _zenteVan.FileSystem.CopyFileFromDevice(path, tempFile);
                Dictionary<string, object> dictPlist = (Dictionary<string, object>)Utilities.Plist.PListReadWrite.readPlist(tempFile);
                String name = "";
                if (dictPlist.ContainsKey("name"))
                {
                    name = (String)dictPlist["name"];
                    if ("SYNC_MARKER".Equals(name))
                    {
                        return;
                    }
                    else
                    {
                        // A missing "playlistPersistentID" key throws, and the value must be
                        // stored as a long to unbox.
                        long playlistPersistentID = (long)dictPlist["playlistPersistentID"];
                        // Left null when the key is absent; the loop below substitutes an empty
                        // list, so the playlist is just emptied.
                        List<object> trackPersistentIDs = null;
                        if (dictPlist.ContainsKey("trackPersistentIDs") && dictPlist["trackPersistentIDs"] != null)
                        {
                            trackPersistentIDs = (List<object>)dictPlist["trackPersistentIDs"];
                        }
                        // Unlike SnycPlaylistToCDB_BelowIOS4, the lookup is by ID, so a renamed
                        // playlist keeps its identity and its old name.
                        Playlist playlist1 = _zenteVan.Playlists.GetPlaylistById(Convert.ToInt64(playlistPersistentID));
                        if (playlist1 == null)
                        {
                            playlist1 = _zenteVan.Playlists.Add(playlistPersistentID, name);
                        }
                        else
                        {
                            playlist1.RemoveAllItems();
                        }
                        // Unknown IDs are dropped. For IDs [1, 2, 3] with 3 not in Tracks, the
                        // playlist holds 1 then 2.
                        foreach (long dbid in trackPersistentIDs ?? new List<object>())
                        {
                            Track track = _zenteVan.Tracks.FindByDBId(dbid);
                            if (track != null)
                            {
                                playlist1.AddTrack(track);
                            }
                        }
                    }
                }
                else if (dictPlist.ContainsKey("playlistDeleted"))
                {
                    bool playlistDeleted = (bool)dictPlist["playlistDeleted"];
                    long playlistPersistentID = (long)dictPlist["playlistPersistentID"];
                    if (playlistDeleted)
                    {
                        Playlist playlist = _zenteVan.Playlists.GetPlaylistById(playlistPersistentID);
                        if (playlist != null)
                        {
                            _zenteVan.Playlists.Remove(playlist, false);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Deletes the device files only; temp copies and ".cig" companions are left in place.
        /// </summary>
        public void CleanUp()
        {
            foreach (string file in filePaths)
            {
                _zenteVan.FileSystem.DeleteFile(file);
            }
        }
    }
}
