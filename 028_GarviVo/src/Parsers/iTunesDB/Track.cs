using System.Collections.Generic;
using GarviVo.DataTypes;
using GarviVo.Entity;

namespace GarviVo.Parsers.iTunesDB
{
    /// <summary>
    /// One media item on the device (a song, video, podcast, book, ...), as the music database or
    /// the media library lists it. FilePath is the device path relative to the media root.
    /// </summary>
    public class Track
    {
        internal ZenteVanTrackLength _trackLength = new ZenteVanTrackLength(0);
        internal ZenteVanTrackSize _fileSize = new ZenteVanTrackSize(0);

        public long Id { get; set; }
        public long DBId { get; set; }
        public string Title { get; set; } = "";
        public string Artist { get; set; } = "";
        public string AlbumArtist { get; set; } = "";
        public string Album { get; set; } = "";
        public string Genre { get; set; } = "";
        public string Composer { get; set; } = "";
        public string Comment { get; set; } = "";
        public string FilePath { get; set; } = "";
        public string FileType { get; set; } = "";
        public string Extension { get; set; } = "";
        public string AvailablePath { get; set; } = "";
        public string AvailableName { get; set; } = "";
        public string PurchasesArtworkPath { get; set; } = "";
        public uint Year { get; set; }
        public uint TrackNumber { get; set; }
        public uint AlbumTrackCount { get; set; }
        public uint DiscNumber { get; set; }
        public uint TotalDiscCount { get; set; }
        public uint Bitrate { get; set; }
        public uint SampleRate { get; set; }
        public int PlayCount { get; set; }
        public ZenteVanRating Rating { get; set; } = new ZenteVanRating(0);
        public ZenteVanDateTime DateLastPlayed { get; set; }
        public int StartTime { get; set; }
        public int VolumeAdjustment { get; set; }
        public int BookmarkTime { get; set; }
        public bool RememberPlaybackPosition { get; set; }
        public MediaType MediaType { get; set; } = MediaType.Audio;
        public bool IsVideo { get; set; }
        public bool IsPurchaseFile { get; set; }
        public ZenteVanDateTime DateAdded { get; set; }
        public List<ArtworkEntity> ArtworkList { get; } = new List<ArtworkEntity>();
        public byte[] ArtworkByteData { get; set; }

        /// <summary>
        /// A book's persistent id, package hash, size in bytes, collection and asset id, as the
        /// device's book list names them.
        /// </summary>
        public string PersistentID { get; set; } = "";
        public string PackageHash { get; set; } = "";
        public long BookSize { get; set; }
        public int CollectionKey { get; set; }
        public string PluginassetID { get; set; } = "";

        /// <summary>
        /// Whether the track's file is on the device.
        /// </summary>
        public bool FileIsExist { get; set; }

        /// <summary>
        /// The picture file set as the track's artwork when it is added.
        /// </summary>
        public string ArtworkPath { get; set; } = "";

        /// <summary>
        /// The artwork's path on the device the track is copied from.
        /// </summary>
        public string DeviceArtworkPath { get; set; } = "";

        /// <summary>
        /// The file the track is copied to the device from (a local path, or a path on the source
        /// device).
        /// </summary>
        public string SrcFilePath { get; set; } = "";

        /// <summary>
        /// Sets the picture the track shows; the artwork database (see ArtworkDB) keeps it by path.
        /// </summary>
        public void SetArtwork(string imagePath)
        {
            ArtworkPath = imagePath ?? "";
        }

        /// <summary>
        /// The track's artwork path: the one set, else the first of its artwork list.
        /// </summary>
        public string GetTrackArtworkPath()
        {
            if (!string.IsNullOrEmpty(ArtworkPath) || ArtworkList.Count == 0)
            {
                return ArtworkPath;
            }
            return ArtworkList[0].FilePath;
        }

        /// <summary>
        /// The kind's name, e.g. for the folder exported tracks go in.
        /// </summary>
        public string MediaTypeName
        {
            get { return MediaType.ToString(); }
        }

        public ZenteVanTrackLength Length
        {
            get { return _trackLength; }
        }

        public ZenteVanTrackSize FileSize
        {
            get { return _fileSize; }
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
