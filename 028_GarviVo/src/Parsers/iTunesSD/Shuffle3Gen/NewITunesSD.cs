/*
 * Builds the playlist list and writes the whole track index file. The constructor collects
 * ZenteVan's playlists into _pll in a fixed order of master, ordinary, podcast, then audiobook,
 * and PlayListListEntry relies on that order when it records where podcast and audiobook playlists
 * begin. Generate writes a 64-byte bdhs header, the hths track section from TrackListEntry and the
 * hphs playlist section from PlayListListEntry, back to back. The header's offsets are computed
 * from TrackListEntry.TotalSize before anything is written, so the sections must be written in
 * that order.
 */
using System;
using System.IO;
using System.Linq;

namespace GarviVo.Parsers.iTunesSD.Shuffle3Gen
{
    internal class NewITunesSD
    {
        private ZenteVan _zenteVan;
        private int _normaltrackcnt;
        private int _offsetHths;
        private int _offsetHphs;

        /// <summary>
        /// Ordered playlists to write, filled only by the constructor; it stays empty when ZenteVan
        /// has no playlists, and Generate then writes zero playlists.
        /// </summary>
        private Databinding.DataBoundList<GarviVo.Parsers.iTunesDB.Playlist> _pll =
            new Databinding.DataBoundList<GarviVo.Parsers.iTunesDB.Playlist>();

        public NewITunesSD(ZenteVan zenteVan)
        {
            _zenteVan = zenteVan;

            if (_zenteVan.Playlists == null)
            {
                return;
            }
            // Add the Master playlist first
            foreach (GarviVo.Parsers.iTunesDB.Playlist pl in _zenteVan.Playlists)
            {
                // A master playlist is kept only if it holds at least one track that is not an
                // audiobook, podcast or video podcast, since those kinds go to their own
                // playlists.
                if (pl.IsMaster && pl.Tracks != null)
                {
                    int cnt = pl.Tracks.Count(t => t.MediaType != GarviVo.Parsers.iTunesDB.MediaType.Audiobook
                    && t.MediaType != GarviVo.Parsers.iTunesDB.MediaType.Podcast
                    && t.MediaType != GarviVo.Parsers.iTunesDB.MediaType.VideoPodcast);
                    if (cnt > 0)
                        _pll.Add(pl);
                }
            }

            // Add the normal playlist
            foreach (GarviVo.Parsers.iTunesDB.Playlist pl in _zenteVan.Playlists)
            {
                // Ordinary playlists exclude the special kinds and, like the master, need at least
                // one non-podcast, non-audiobook track.
                if (!pl.IsMaster && !pl.IsPodcastPlaylist && !pl.IsAudiobookPlaylist && pl.Tracks != null)
                {
                    int cnt = pl.Tracks.Count(t => t.MediaType != GarviVo.Parsers.iTunesDB.MediaType.Audiobook
                    && t.MediaType != GarviVo.Parsers.iTunesDB.MediaType.Podcast
                    && t.MediaType != GarviVo.Parsers.iTunesDB.MediaType.VideoPodcast);
                    if (cnt > 0)
                    {
                        _pll.Add(pl);
                    }
                }
            }

            // Add the Podcast playlist
            foreach (GarviVo.Parsers.iTunesDB.Playlist pl in _zenteVan.Playlists)
            {
                // Only the first podcast playlist with tracks is handled, because every path
                // inside this branch ends in break.
                if (pl.IsPodcastPlaylist && pl.Tracks != null)
                {
                    // Gen4 devices get one playlist per podcast group instead of the single
                    // podcast playlist, built from the database's V2 playlist list.
                    if (_zenteVan.DeviceInfo.Family == ZenteVanFamily.zenteVan_Shuffle_Gen4)
                    {
                        GarviVo.Parsers.iTunesDB.PlaylistList pll = _zenteVan.ITunesDB.DatabaseRoot.GetPlaylistListV2();
                        // Without a V2 list, no podcast playlists are added.
                        if (pll == null)
                            break;
                        foreach (GarviVo.Parsers.iTunesDB.Playlist pl1 in pll)
                        {
                            if (pl1.IsPodcastPlaylist)
                            {
                                foreach (GarviVo.Parsers.iTunesDB.PlaylistItem item in pl1.Items())
                                {
                                    if (item.IsPodcastGroup)
                                    {
                                        // The built playlist takes the group's database id, which
                                        // PlaylistEntry writes into its lphs entry.
                                        GarviVo.Parsers.iTunesDB.Playlist newpodcastpl = new GarviVo.Parsers.iTunesDB.Playlist(_zenteVan);
                                        newpodcastpl.Id = item.GroupDBId;
                                        newpodcastpl.IsPodcastPlaylist = true;
                                        foreach (GarviVo.Parsers.iTunesDB.PlaylistItem pi in pl1.Items())
                                        {
                                            // Items whose parent id matches this group's id are
                                            // its episodes; each is resolved to its Track before
                                            // being added, and a group without episodes yields no
                                            // playlist.
                                            if (pi.PodcastGroupParentId == item.GroupId)
                                            {
                                                pi.ResolveTrack(_zenteVan);
                                                newpodcastpl.AddTrack(pi.Track);
                                            }
                                        }
                                        if (newpodcastpl.TrackCount > 0)
                                            _pll.Add(newpodcastpl);
                                    }
                                }
                                // Only the first podcast playlist in the V2 list is expanded.
                                break;
                            }
                        }
                        break;
                    }
                    else
                    {
                        // Other families keep the podcast playlist as it is if it contains any
                        // podcast or video podcast track.
                        int cnt = pl.Tracks.Count(t => t.MediaType == GarviVo.Parsers.iTunesDB.MediaType.Podcast
                        || t.MediaType == GarviVo.Parsers.iTunesDB.MediaType.VideoPodcast);
                        if (cnt > 0)
                        {
                            _pll.Add(pl);
                        }
                        break;
                    }
                }
            }

            // Add the Audiobook playlist
            foreach (GarviVo.Parsers.iTunesDB.Playlist pl in _zenteVan.Playlists)
            {
                if (pl.IsAudiobookPlaylist && pl.Tracks != null)
                {
                    // Every audiobook playlist with at least one audiobook track is added, in
                    // ZenteVan's order.
                    int cnt = pl.Tracks.Count(t => t.MediaType == GarviVo.Parsers.iTunesDB.MediaType.Audiobook);
                    if (cnt > 0)
                    {
                        _pll.Add(pl);
                    }
                }
            }
        }

        public void Backup()
        {
            string path = _zenteVan.FileSystem.ITunesSDPath;
            if (_zenteVan.FileSystem.FileExists(path))
            {
                // Overwrites any earlier .imbackup copy.
                File.Copy(path, path + ".imbackup", true);
            }
        }

        public void Generate()
        {
            // FileMode.Create truncates an existing file, so the whole file is rebuilt each time.
            BinaryWriter writer = new BinaryWriter(new FileStream(_zenteVan.FileSystem.ITunesSDPath, FileMode.Create, FileAccess.Write));
            writeSD(writer);

            writer.Flush();
            writer.Close();
        }

        private void writeSD(BinaryWriter writer)
        {
            // The bdhs header written by writeBdhs is 64 bytes, so the track section starts at
            // offset 64.
            _offsetHths = 4 * 16;
            TrackListEntry trackListEntry = new TrackListEntry(_zenteVan.Tracks);
            // The header's normalTrackCnt counts the tracks written that are not podcasts,
            // video podcasts or audiobooks.
            _normaltrackcnt = _zenteVan.Tracks.BindingList.Count(t => t.MediaType != GarviVo.Parsers.iTunesDB.MediaType.Audiobook
            && t.MediaType != GarviVo.Parsers.iTunesDB.MediaType.Podcast
            && t.MediaType != GarviVo.Parsers.iTunesDB.MediaType.VideoPodcast);
            // The playlist section follows the track section directly; for example, 2 tracks give
            // a TotalSize of 772 and an hphs offset of 836.
            _offsetHphs = _offsetHths + trackListEntry.TotalSize;

            writeBdhs(writer);

            trackListEntry.Write(writer);

            PlayListListEntry playListListEntry = new PlayListListEntry(_zenteVan.Tracks, _pll);
            playListListEntry.Write(writer);
        }

        private void writeBdhs(BinaryWriter writer)
        {
            // The fields below add up to 64 bytes (0x40), matching the header size written next
            // and the value of _offsetHths; writeSD must set the count and both offsets first.
            writer.Write("bdhs".ToCharArray()); //Magic
            writer.Write((int)0x02000003);
            writer.Write((int)0x40); // HeaderSize
            writer.Write(_zenteVan.Tracks.Count); //trackCnt
            writer.Write(_pll.Count);  //playListCnt
            writer.Write((int)0x00);
            writer.Write((int)0x00);
            writer.Write((byte)0x00);
            writer.Write((byte)0x00);
            writer.Write((Int16)0x00);
            writer.Write(_normaltrackcnt);  //normalTrackCnt
            writer.Write(_offsetHths);
            writer.Write(_offsetHphs);
            writer.Write((int)0x00);
            writer.Write((int)0x00);
            writer.Write((int)0x00);
            writer.Write((int)0x00);
            writer.Write((int)0x00);
        }
    }
}
