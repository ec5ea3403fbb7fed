/*
 * Writes one lphs playlist entry: a 44-byte header followed by one 4-byte track index per listed
 * track. The constructor decides which tracks count and fixes EntrySize from that number.
 * PlayListListEntry reads EntrySize to compute offsets before calling Write, so the filter in
 * Write must pick the same tracks that the constructor counts.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviVo.Parsers.iTunesDB;


namespace GarviVo.Parsers.iTunesSD.Shuffle3Gen
{
    internal class PlaylistEntry : BaseDatabaseElement
    {
        private int _entrySize;
        private Playlist _pl; //the playlist   
        private int _podcastTrackcnt;
        private int _audiobookTrackcnt;
        private int _trackcnt;
        private int _totalcnt;
        private int _normalcnt;
        private TrackList _tl;

        public int EntrySize { 
            get { return _entrySize; } 
            set { _entrySize = value; } 
        }
        public Playlist Playlist { 
            get { return _pl; }
        }
        
        public PlaylistEntry(TrackList tl, Playlist pl)
        {
            _tl = tl;
            _pl = pl;
            // Tracks must be non-null here; PlayListListEntry creates entries only for playlists
            // that have tracks.
            _podcastTrackcnt = _pl.Tracks.Count(p => 
                (p.MediaType == MediaType.Podcast || p.MediaType == MediaType.VideoPodcast));
            _audiobookTrackcnt = _pl.Tracks.Count(p => p.MediaType == MediaType.Audiobook);
            _trackcnt = _pl.Tracks.Count();
            // _totalcnt is the number of indices written: podcast and video podcast tracks for a
            // podcast playlist, audiobook tracks for an audiobook playlist, and the remaining
            // tracks otherwise. For example, 10 tracks with 2 podcasts and 1 audiobook give 7 in
            // an ordinary playlist.
            if (_pl.IsPodcastPlaylist)
            {
                _totalcnt = _podcastTrackcnt;
                _normalcnt = _trackcnt - _podcastTrackcnt;
            }
            else if (_pl.IsAudiobookPlaylist)
            {
                _totalcnt = _audiobookTrackcnt;
                _normalcnt = _trackcnt - _audiobookTrackcnt;
            }
            else
            {
                _totalcnt = _trackcnt - _podcastTrackcnt - _audiobookTrackcnt;
                _normalcnt = _totalcnt;
            }
            // 44 fixed header bytes plus 4 bytes per index, so 3 tracks give 56.
            _entrySize = 44 + _totalcnt * 4;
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
            // Type codes are 1 for master, 2 for ordinary, 3 for podcast and 4 for audiobook;
            // master is tested first, so a master playlist that also carries another flag still
            // gets 1.
            uint plListType = 0x00;
            if (_pl.IsMaster)
                plListType = 1;
            else if (_pl.IsPodcastPlaylist)
                plListType = 3;
            else if (_pl.IsAudiobookPlaylist)
                plListType = 4;
            else
            {
                plListType = 2;
            }
            writer.Write("lphs".ToCharArray());
            writer.Write(_entrySize); //Entry size
            writer.Write(_totalcnt);
            writer.Write(_normalcnt);
            if (_pl.IsMaster)
                writer.Write(0L); // Don't know the meaning of this ID
            else
                writer.Write(_pl.Id);
            writer.Write((uint)plListType); // Playlist type
            writer.Write((int)(0x00000000));
            writer.Write((int)(0x00000000));
            writer.Write((int)(0x00000000));
            writer.Write((int)(0x00000000));
            List<int> trackIndicesList = new List<int>();
            foreach (Track t in _pl.Tracks)
            {
                // Uses the same three cases as the constructor's counts, so the number of indices
                // written equals _totalcnt.
                if ((_pl.IsPodcastPlaylist && (t.MediaType == MediaType.Podcast || t.MediaType == MediaType.VideoPodcast)) ||
                    (_pl.IsAudiobookPlaylist && t.MediaType == MediaType.Audiobook) ||
                    (!_pl.IsPodcastPlaylist && !_pl.IsAudiobookPlaylist && 
                    t.MediaType != MediaType.Podcast && t.MediaType != MediaType.VideoPodcast && t.MediaType != MediaType.Audiobook))
                {
                    int idx = _tl.GetTrackIndex(t);
                    trackIndicesList.Add(idx);
                }
            }
            // Indices are written in ascending track-list order rather than playlist order.
            trackIndicesList.Sort();
            foreach (int idx in trackIndicesList)
                writer.Write((int)(idx));
        }
    }
}
