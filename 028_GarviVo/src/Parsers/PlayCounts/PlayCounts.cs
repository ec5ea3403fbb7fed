using GarviVo.Parsers.iTunesDB;

namespace GarviVo.Parsers.PlayCounts
{
    /// <summary>
    /// Part of the music database stand-in (MusicDatabase): the device's play-count changes are
    /// merged into the binary database sections, which the stand-in does not hold: a device with
    /// play-count changes makes the merge throw.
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
            ZenteVan device = _database.ZenteVan;
            if (device.FileSystem.FileExists(device.FileSystem.ITunesFolderPath + "/Play Counts"))
            {
                throw new GarviVo.Exceptions.OperationNotAllowedException("Ex_OperationNotAllowed_NotWritable");
            }
        }
    }
}
