namespace GarviVo.Parsers.iTunesDB
{
    /// <summary>
    /// A track about to be added to the device: the tags read from its file (or copied from a
    /// library or another device's track) before it gets an id in the music database.
    /// </summary>
    public class NewTrack
    {
        public string FilePath { get; set; } = "";

        /// <summary>
        /// The file's name, from FilePath.
        /// </summary>
        public string FileName
        {
            get { return System.IO.Path.GetFileName(FilePath ?? ""); }
        }
        public string Title { get; set; } = "";
        public string Artist { get; set; } = "";
        public string AlbumArtist { get; set; } = "";
        public string Album { get; set; } = "";
        public string Genre { get; set; } = "";
        public string Composer { get; set; } = "";
        public string Comments { get; set; } = "";
        public string ArtworkFile { get; set; } = "";
        public uint Year { get; set; }
        public uint TrackNumber { get; set; }
        public uint AlbumTrackCount { get; set; }
        public uint DiscNumber { get; set; }
        public uint TotalDiscCount { get; set; }
        public uint Bitrate { get; set; }
        public int SampleRate { get; set; }

        /// <summary>
        /// Play length in milliseconds.
        /// </summary>
        public uint Length { get; set; }

        public int PlayCount { get; set; }
        public int Rating { get; set; }
        public uint LastPlayedInt { get; set; }
        public bool? IsVideo { get; set; }
        public MediaType DBMediaType { get; set; } = MediaType.Audio;
    }
}
