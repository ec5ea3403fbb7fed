/*
 * Sync actions with fixed codes declared out of order: None is -1, and Playlists is 4 although it
 * is listed second.
 */
namespace GarviVo
{
    public enum SyncCtrType
    { 
        None=-1,
        AddFile=0,
        Playlists=4,
        DelFile=1,
        Other=2,
        Refresh=3
    }
}
