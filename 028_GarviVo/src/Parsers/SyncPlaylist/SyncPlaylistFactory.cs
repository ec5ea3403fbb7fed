/*
 * Picks the playlist sync class for a device. AirSync devices get SyncPlaylistToCDB_AboveIOS5
 * whatever their version; other iOS devices get SnycPlaylistToCDB_BelowIOS4 below version 4.0 and
 * SyncPlaylistToCDB_BelowIOS5 otherwise.
 */
using System;

namespace  GarviVo.Parsers.SyncPlaylist
{
    public class SyncPlaylistFactory
    {
        public static ISyncPlaylistToCDB GetSyncInstance(ZenteVan _zenteVan)
        {
            if (_zenteVan != null)
            {
                if (_zenteVan.DeviceInfo.IsAirSync)
                {
                    return new SyncPlaylistToCDB_AboveIOS5(_zenteVan);
                }
                else if (_zenteVan.DeviceInfo.IsIosDevice)
                {
                    // System.Version compares field by field, so "3.1.3" counts as below "4.0"; a
                    // string it cannot parse throws.
                    if (new Version(_zenteVan.DeviceInfo.Version) < new Version("4.0"))
                    {
                        return new SnycPlaylistToCDB_BelowIOS4(_zenteVan);
                    }
                    else
                    {
                        return new SyncPlaylistToCDB_BelowIOS5(_zenteVan);
                    }
                }
            }
            // Returned for a null device or a device that is neither AirSync nor iOS, so callers
            // must check.
            return null;
        }
    }
}
