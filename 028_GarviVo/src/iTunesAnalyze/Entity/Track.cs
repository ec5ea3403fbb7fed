using GarviVo.Parsers.iTunesDB;

namespace iTunesAnalyze.Entity
{
    /// <summary>
    /// A track of the computer's iTunes library (read from its library file), as the import to
    /// the device takes it. Location is the file's local path.
    /// </summary>
    public class Track
    {
        public string Location { get; set; } = "";
        public string Name { get; set; } = "";
        public string Title { get; set; } = "";
        public string Artist { get; set; } = "";
        public string Album { get; set; } = "";
        public string Genre { get; set; } = "";
        public int Year { get; set; }
        public int Bitrate { get; set; }
        public int Samplerate { get; set; }

        /// <summary>
        /// Size in bytes.
        /// </summary>
        public long Size { get; set; }

        public int Playcount { get; set; }
        public int Rating { get; set; }

        /// <summary>
        /// Last play time as a device database timestamp.
        /// </summary>
        public long Lastplaydate { get; set; }

        public bool IsVideo { get; set; }
        public MediaType MediaType { get; set; } = MediaType.Audio;
    }
}
