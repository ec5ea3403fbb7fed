namespace GarviVo.Parsers.SyncPlaylist
{
    /// <summary>
    /// Writes the music database's playlists into the device's own playlist store; one
    /// implementation per iOS generation (SyncPlaylistFactory picks it).
    /// </summary>
    public interface ISyncPlaylistToCDB
    {
        void StartSync();

        void CleanUp();
    }
}
