using System.Collections.Generic;
using GarviVo.Databinding;

namespace GarviVo.Parsers.iTunesDB
{
    /// <summary>
    /// The tracks of the device's music database.
    /// </summary>
    public class TrackList
    {
        private readonly DataBoundList<Track> _tracks = new DataBoundList<Track>();

        public DataBoundList<Track> BindingList
        {
            get { return _tracks; }
        }

        public int Count
        {
            get { return _tracks.Count; }
        }

        public void Add(Track track)
        {
            _tracks.Add(track);
        }

        public bool Remove(Track track)
        {
            return _tracks.Remove(track);
        }

        public Track FindById(long id)
        {
            return _tracks.Find(t => t.Id == id);
        }

        public Track FindByDBId(long dbId)
        {
            return _tracks.Find(t => t.DBId == dbId);
        }

        /// <summary>
        /// The track's position in the list; -1 when it is not in it.
        /// </summary>
        public int GetTrackIndex(Track track)
        {
            return _tracks.IndexOf(track);
        }

        public IEnumerator<Track> GetEnumerator()
        {
            return _tracks.GetEnumerator();
        }
    }
}
