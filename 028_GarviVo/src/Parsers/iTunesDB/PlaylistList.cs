using System.Collections.Generic;
using GarviVo.Databinding;

namespace GarviVo.Parsers.iTunesDB
{
    /// <summary>
    /// The playlists of the device's music database.
    /// </summary>
    public class PlaylistList
    {
        private readonly DataBoundList<Playlist> _playlists = new DataBoundList<Playlist>();

        public DataBoundList<Playlist> BindingList
        {
            get { return _playlists; }
        }

        public int Count
        {
            get { return _playlists.Count; }
        }

        public IEnumerator<Playlist> GetEnumerator()
        {
            return _playlists.GetEnumerator();
        }

        public void Add(Playlist playlist)
        {
            _playlists.Add(playlist);
        }

        /// <summary>
        /// Adds a new empty playlist with this id and name and returns it.
        /// </summary>
        public Playlist Add(long id, string name)
        {
            Playlist playlist = new Playlist { Id = id, Name = name };
            _playlists.Add(playlist);
            return playlist;
        }

        /// <summary>
        /// Adds a new empty playlist with this name and an id no other playlist has.
        /// </summary>
        public Playlist Add(string name)
        {
            long id = 1;
            foreach (Playlist playlist in _playlists)
            {
                if (playlist.Id >= id)
                {
                    id = playlist.Id + 1;
                }
            }
            return Add(id, name);
        }

        /// <summary>
        /// Removes the playlist; the master playlist stays unless removeMaster is set.
        /// </summary>
        public bool Remove(Playlist playlist, bool removeMaster)
        {
            if (playlist == null || (playlist.IsMaster && !removeMaster))
            {
                return false;
            }
            return _playlists.Remove(playlist);
        }

        public Playlist GetPlaylistById(long id)
        {
            return _playlists.Find(p => p.Id == id);
        }

        public Playlist GetPlaylistByName(string name)
        {
            return _playlists.Find(p => p.Name == name);
        }

        public Playlist GetMasterPlaylist()
        {
            return _playlists.Find(p => p.IsMaster);
        }
    }
}
