using System;
using System.Data.SQLite;
using System.IO;
using GarviVo.DataTypes;
using GarviVo.Parsers.iTunesDB;

namespace GarviVo.Parsers.MediaDB
{
    /// <summary>
    /// Reads the tracks of an iOS device's media library (MediaLibrary.sqlitedb, copied to
    /// ZenteVan.MediaDBPath) into the music database's track list.
    /// </summary>
    public class MediaTrackOperation
    {
        private const string TrackQuery =
            "SELECT i.item_pid, i.media_type, e.title, e.location, e.file_size, e.total_time_ms, b.path " +
            "FROM item i LEFT JOIN item_extra e ON e.item_pid = i.item_pid " +
            "LEFT JOIN base_location b ON b.base_location_id = i.base_location_id";

        private readonly ZenteVan _zenteVan;

        public MediaTrackOperation(ZenteVan zenteVan)
        {
            _zenteVan = zenteVan;
        }

        /// <summary>
        /// Replaces the track list with the library's items; does nothing when no library was
        /// copied. A track's FileIsExist tells whether its file is on the device.
        /// </summary>
        public void GetTracks()
        {
            string dbPath = _zenteVan.MediaDBPath;
            TrackList tracks = _zenteVan.ITunesDB?.TracksList;
            if (string.IsNullOrEmpty(dbPath) || !File.Exists(dbPath) || tracks == null)
            {
                return;
            }
            tracks.BindingList.Clear();
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + dbPath + ";Version=3;Read Only=True;"))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(TrackQuery, connection))
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Track track = new Track
                        {
                            Id = Convert.ToInt64(reader[0]),
                            DBId = Convert.ToInt64(reader[0]),
                            MediaType = (MediaType)Convert.ToUInt32(reader.IsDBNull(1) ? 0 : reader[1]),
                            Title = reader.IsDBNull(2) ? "" : reader.GetString(2),
                        };
                        track._fileSize = new ZenteVanTrackSize(reader.IsDBNull(4) ? 0 : Convert.ToUInt32(reader[4]));
                        track._trackLength = new ZenteVanTrackLength(reader.IsDBNull(5) ? 0 : Convert.ToUInt32(reader[5]));
                        string location = reader.IsDBNull(3) ? "" : reader.GetString(3);
                        string folder = reader.IsDBNull(6) ? "" : reader.GetString(6);
                        track.FilePath = location.Length == 0 ? "" : "iTunes_Control/Music/" + (folder.Length == 0 ? "" : folder + "/") + location;
                        track.FileType = Path.GetExtension(location).TrimStart('.').ToUpperInvariant();
                        track.FileIsExist = track.FilePath.Length > 0 && _zenteVan.FileSystem.FileExists("/" + track.FilePath);
                        tracks.Add(track);
                    }
                }
            }
        }
    }
}
