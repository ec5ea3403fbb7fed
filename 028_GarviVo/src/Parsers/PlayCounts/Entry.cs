using System;

namespace GarviVo.Parsers.PlayCounts
{
    /// <summary>
    /// Play count, rating and last play of one track, as the device's play statistics hold them,
    /// keyed by the track's persistent id.
    /// </summary>
    public class Entry
    {
        public string PersistentID { get; set; }

        public DateTime DateLastPlayed { get; set; }

        public int PlayCount { get; set; }

        public int Rating { get; set; }
    }
}
