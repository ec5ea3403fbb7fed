using GarviVo.DataTypes;
using GarviVo.Parsers.iTunesDB;

namespace GarviVo.ParsesSqlite
{
    /// <summary>
    /// A track as read from a media library database row: Path is its folder, Location its file.
    /// </summary>
    public class TrackFromSqlite
    {
        public string Path { get; set; } = "";
        public string Location { get; set; } = "";
        public string Title { get; set; } = "";
        public string Artist { get; set; } = "";
        public string AlbumArtist { get; set; } = "";
        public string Album { get; set; } = "";
        public string Genre { get; set; } = "";
        public string Composer { get; set; } = "";
        public string Comment { get; set; } = "";
        public string Kind { get; set; } = "";
        public uint Year { get; set; }
        public uint TrackNumber { get; set; }
        public uint TrackCount { get; set; }
        public uint DiscNumber { get; set; }
        public uint DiscCount { get; set; }
        public uint Bitrate { get; set; }
        public uint SampleRate { get; set; }
        public ZenteVanTrackLength TrackLength { get; set; } = new ZenteVanTrackLength(0);
        public int PlayCountUser { get; set; }
        public int UserRating { get; set; }
        public ZenteVanDateTime DatePlayed { get; set; }
        public MediaType Mediakind { get; set; } = MediaType.Audio;
    }
}
