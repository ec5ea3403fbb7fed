using System.Collections.Generic;
using System.IO;
using GarviVo.Databinding;
using GarviVo.DataTypes;
using GarviVo.Exceptions;

namespace GarviVo.Parsers.iTunesDB
{
    /// <summary>
    /// The tracks of the device's music database.
    /// </summary>
    public class TrackList
    {
        private readonly DataBoundList<Track> _tracks = new DataBoundList<Track>();
        private readonly ZenteVan _zenteVan;

        public TrackList()
        {
        }

        public TrackList(ZenteVan zenteVan)
        {
            _zenteVan = zenteVan;
        }

        /// <summary>
        /// Set when a track is added, until the database is saved.
        /// </summary>
        public bool IsDirty { get; set; }

        public DataBoundList<Track> BindingList
        {
            get { return _tracks; }
        }

        public int Count
        {
            get { return _tracks.Count; }
        }

        public void Add(Track track)
        {
            _tracks.Add(track);
        }

        /// <summary>
        /// Adds a track for the file about to be copied to the device and returns it, with its new
        /// id and device path; SrcFilePath is the file to copy. Throws TrackAlreadyExistsException
        /// for a track with the same title, artist, album and length (unless allowDuplicate), and
        /// OutOfDiskSpaceException when requiredSize bytes exceed the device's free space.
        /// </summary>
        public Track Add(NewTrack newTrack, bool allowDuplicate, long requiredSize)
        {
            Track track = NewTrackFor(newTrack.Title, newTrack.Artist, newTrack.Album, newTrack.Length, allowDuplicate, requiredSize, newTrack.FilePath);
            track.AlbumArtist = newTrack.AlbumArtist;
            track.Genre = newTrack.Genre;
            track.Composer = newTrack.Composer;
            track.Comment = newTrack.Comments;
            track.Year = newTrack.Year;
            track.TrackNumber = newTrack.TrackNumber;
            track.AlbumTrackCount = newTrack.AlbumTrackCount;
            track.DiscNumber = newTrack.DiscNumber;
            track.TotalDiscCount = newTrack.TotalDiscCount;
            track.Bitrate = newTrack.Bitrate;
            track.SampleRate = (uint)newTrack.SampleRate;
            track.PlayCount = newTrack.PlayCount;
            track.Rating = new ZenteVanRating(newTrack.Rating);
            track.MediaType = newTrack.DBMediaType;
            track.IsVideo = newTrack.IsVideo ?? false;
            track.ArtworkPath = newTrack.ArtworkFile;
            return Added(track);
        }

        /// <summary>
        /// Adds a copy of another device's track (its file is SrcFilePath on sourceZenteVan); the
        /// same checks as for a new file.
        /// </summary>
        public Track Add(Track source, long requiredSize, ZenteVan sourceZenteVan)
        {
            Track track = NewTrackFor(source.Title, source.Artist, source.Album, source.Length.MilliSeconds, false, requiredSize, source.FilePath);
            track.AlbumArtist = source.AlbumArtist;
            track.Genre = source.Genre;
            track.Composer = source.Composer;
            track.Comment = source.Comment;
            track.Year = source.Year;
            track.TrackNumber = source.TrackNumber;
            track.AlbumTrackCount = source.AlbumTrackCount;
            track.DiscNumber = source.DiscNumber;
            track.TotalDiscCount = source.TotalDiscCount;
            track.Bitrate = source.Bitrate;
            track.SampleRate = source.SampleRate;
            track.PlayCount = source.PlayCount;
            track.Rating = source.Rating;
            track.MediaType = source.MediaType;
            track.IsVideo = source.IsVideo;
            track.ArtworkPath = source.DeviceArtworkPath;
            return Added(track);
        }

        private Track NewTrackFor(string title, string artist, string album, uint length, bool allowDuplicate, long requiredSize, string sourceFile)
        {
            if (!allowDuplicate)
            {
                Track existing = _tracks.Find(t => t.Title == title && t.Artist == artist && t.Album == album && t.Length.MilliSeconds == length);
                if (existing != null)
                {
                    throw new TrackAlreadyExistsException("Ex_TrackAlreadyExists", existing, title);
                }
            }
            if (_zenteVan != null && requiredSize > _zenteVan.DeviceInfo.TotalDataAvailable)
            {
                throw new OutOfDiskSpaceException("Ex_OutOfDiskSpace");
            }
            long id = _zenteVan != null ? _zenteVan.IdGenerator.GetNewTrackId() : _tracks.Count + 1;
            string extension = Path.GetExtension(sourceFile ?? "");
            Track track = new Track
            {
                Id = id,
                DBId = _zenteVan != null ? _zenteVan.IdGenerator.GetNewDBId() : id,
                Title = title,
                Artist = artist,
                Album = album,
                SrcFilePath = sourceFile,
                FileType = extension.TrimStart('.').ToUpperInvariant(),
                FilePath = _zenteVan != null ? _zenteVan.IdGenerator.GetNewFileName(id, extension) : "iTunes_Control/Music/F00/" + id + extension,
            };
            track._trackLength = new ZenteVanTrackLength(length);
            return track;
        }

        private Track Added(Track track)
        {
            _tracks.Add(track);
            IsDirty = true;
            return track;
        }

        /// <summary>
        /// Takes the track out of the list; with deleteFile its file on the device goes too.
        /// </summary>
        public bool Remove(Track track, bool deleteFile)
        {
            bool removed = _tracks.Remove(track);
            if (removed)
            {
                IsDirty = true;
                if (deleteFile && _zenteVan != null && !string.IsNullOrEmpty(track.FilePath))
                {
                    _zenteVan.FileSystem.DeleteFile("/" + track.FilePath);
                }
            }
            return removed;
        }

        public bool Remove(Track track)
        {
            return _tracks.Remove(track);
        }

        public Track FindById(long id)
        {
            return _tracks.Find(t => t.Id == id);
        }

        public Track FindByDBId(long dbId)
        {
            return _tracks.Find(t => t.DBId == dbId);
        }

        /// <summary>
        /// The track's position in the list; -1 when it is not in it.
        /// </summary>
        public int GetTrackIndex(Track track)
        {
            return _tracks.IndexOf(track);
        }

        public IEnumerator<Track> GetEnumerator()
        {
            return _tracks.GetEnumerator();
        }
    }
}
