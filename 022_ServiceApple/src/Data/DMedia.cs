/*
 * Collects music tracks whose file exists on the device, and adds purchased tracks when the
 * device's major iOS version is below 9.
 */
using GarviVo.Parsers.iTunesDB;
using System;
using System.Collections.Generic;

namespace Service.Apple.Data
{
    class DMedia : DBase<Track>
    {
        protected override List<Track> OnLoadData()
        {
            List<Track> tracks = new List<Track>();

            // Both refreshes run before Tracks is read, so the filter applies to freshly loaded
            // data.
            Device.RefreshMusic();
            Device.RefreshArtWork(false);
            var mediaTracks = Device.Tracks?.BindingList?.FindAll(p => p.FileIsExist);
            if (mediaTracks != null)
            {
               tracks.AddRange(mediaTracks);
            }

            Version deviceVersion;
            // Purchased tracks are added only when the version parses and its major part is under
            // 9: 8.4 qualifies, while 9.0 or an unparsable version does not.
            if (Device.Purchase?.PurchasesTracks != null && Version.TryParse(Device.DeviceInfo.Version, out deviceVersion)
                && deviceVersion.Major < 9)
            {
                tracks.AddRange(Device.Purchase.PurchasesTracks);
            }

            return tracks;
        }
    }
}
