using GarviVo.Parsers.iTunesDB;

namespace GarviVo.Parsers.PlayCounts
{
    /// <summary>
    /// Part of the music database stand-in (MusicDatabase): the device's play-count changes are
    /// merged into the binary database sections, which the stand-in does not hold, so there is
    /// nothing to merge.
    /// </summary>
    internal class PlayCounts
    {
        private readonly MusicDatabase _database;

        public PlayCounts(MusicDatabase database)
        {
            _database = database;
        }

        public void MergeChanges()
        {
        }
    }
}
