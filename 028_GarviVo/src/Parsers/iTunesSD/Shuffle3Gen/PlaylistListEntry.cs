/*
 * Writes the hphs section: a small header, a table of absolute file offsets to each playlist
 * entry, then the lphs entries themselves. The constructor turns each playlist with at least one
 * track into a PlaylistEntry and tallies master, podcast and audiobook playlists; every other
 * playlist counts as normal.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GarviVo.Parsers.iTunesSD.Shuffle3Gen
{
    internal class PlayListListEntry : BaseDatabaseElement
    {
        private Databinding.DataBoundList<GarviVo.Parsers.iTunesDB.Playlist> _pll;
        private int _playlistcnt;
        private int _podcastscnt;
        private int _mastercnt;
        private int _audiobookscnt;
        private int _normalcnt;
        private List<PlaylistEntry> _playlistEntrys = new List<PlaylistEntry>();

        public PlayListListEntry(GarviVo.Parsers.iTunesDB.TrackList tl, Databinding.DataBoundList<GarviVo.Parsers.iTunesDB.Playlist> pll)
        {
            _pll = pll;
            foreach (GarviVo.Parsers.iTunesDB.Playlist pl in _pll)
            {
                if (pl.Tracks != null && pl.Tracks.Count() != 0)
                {
                    _playlistcnt += 1;
                    _playlistEntrys.Add(new PlaylistEntry(tl, pl));
                    if (pl.IsMaster)
                        _mastercnt = _mastercnt + 1;

                    else if (pl.IsPodcastPlaylist)
                        _podcastscnt = _podcastscnt + 1;

                    else if (pl.IsAudiobookPlaylist)
                        _audiobookscnt = _audiobookscnt + 1;
                }
            }
            _normalcnt = _playlistcnt - _podcastscnt - _audiobookscnt - _mastercnt;
        }

        internal override int GetSectionSize()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        internal override void Read(ZenteVan zenteVan, BinaryReader reader)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        internal override void Write(BinaryWriter writer)
        {
            writer.Write("hphs".ToCharArray());  // Magic
            writer.Write((int)28); // Header size
            writer.Write((ushort)_playlistcnt);  // Total number of playlist
            writer.Write((ushort)0x00);  // Unknown
            // The podcast and audiobook indices assume the master, normal, podcast, audiobook
            // order built by NewITunesSD. For example, 1 master, 2 normal, 1 podcast and 1
            // audiobook put the first podcast at index 3 and the first audiobook at index 4;
            // 0xFFFF marks a kind that is absent.
            if (_podcastscnt > 0)
                writer.Write((ushort)(_playlistcnt - _podcastscnt - _audiobookscnt));  // First podcast playlist             
            else
                writer.Write(new byte[] { 0xFF, 0xFF });
            // Normal playlists start at index 1, just after the master.
            if (_normalcnt > 0) // At least one normal playlists
                writer.Write((ushort)0x01);
            else
                writer.Write(new byte[] { 0xFF, 0xFF });
            if (_audiobookscnt > 0)
                writer.Write((ushort)(_playlistcnt - _audiobookscnt));  // First audio playlist             
            else
                writer.Write(new byte[] { 0xFF, 0xFF });

            writer.Write((ushort)0x00); // Unknown

            // Offsets are absolute stream positions, so the writer must have started at the
            // beginning of the file.
            long offsetCurrntPlHphs = writer.BaseStream.Position;
            int offsetStartPl = _playlistcnt * 4;
            // The first entry follows the offset table of 4 bytes per playlist; for example,
            // position 512 with 3 playlists puts it at 524, and each later entry starts EntrySize
            // bytes after the one before.
            int lastOffSet = (int)(offsetCurrntPlHphs) + offsetStartPl;  // Position of the first  playlists

            foreach (PlaylistEntry pe in _playlistEntrys)
            {
                writer.Write((int)(lastOffSet));
                int peSize = pe.EntrySize;
                lastOffSet += peSize;
            }
            // Entries are written in the same order as the offsets, so each one lands where its
            // offset points.
            foreach (PlaylistEntry pe in _playlistEntrys)
            {
                pe.Write(writer);
            }
        }
    }
}
