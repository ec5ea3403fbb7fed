using System.Collections.Generic;

namespace GarviVo.Parsers.iTunesDB
{
    /// <summary>
    /// A playlist of the device's music database: its name and its items, in order.
    /// </summary>
    public class Playlist
    {
        private readonly List<PlaylistItem> _items = new List<PlaylistItem>();

        public Playlist()
        {
        }

        public Playlist(ZenteVan zenteVan)
        {
        }

        public long Id { get; set; }
        public string Name { get; set; } = "";
        public bool IsMaster { get; set; }
        public bool IsPodcastPlaylist { get; set; }

        /// <summary>
        /// An audiobook list: every track in it is an audiobook.
        /// </summary>
        public bool IsAudiobookPlaylist
        {
            get
            {
                List<Track> tracks = Tracks;
                return tracks.Count > 0 && tracks.TrueForAll(t => t.MediaType == MediaType.AudioBook);
            }
        }

        public List<Track> Tracks
        {
            get
            {
                List<Track> tracks = new List<Track>();
                foreach (PlaylistItem item in _items)
                {
                    if (item.Track != null)
                    {
                        tracks.Add(item.Track);
                    }
                }
                return tracks;
            }
        }

        public int TrackCount
        {
            get { return Tracks.Count; }
        }

        public IEnumerable<PlaylistItem> Items()
        {
            return _items;
        }

        public void AddTrack(Track track)
        {
            _items.Add(new PlaylistItem { Track = track, TrackId = track.Id });
        }

        public void RemoveAllItems()
        {
            _items.Clear();
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// One entry of a playlist: a track (by id), or in a podcast list the group a podcast's
    /// episodes sit under.
    /// </summary>
    public class PlaylistItem
    {
        public long TrackId { get; set; }
        public Track Track { get; set; }
        public bool IsPodcastGroup { get; set; }
        public long GroupId { get; set; }
        public long GroupDBId { get; set; }
        public long PodcastGroupParentId { get; set; }

        /// <summary>
        /// Finds the entry's track in the device's track list by TrackId.
        /// </summary>
        public void ResolveTrack(ZenteVan zenteVan)
        {
            if (Track == null)
            {
                Track = zenteVan.Tracks?.FindById(TrackId);
            }
        }
    }
}
