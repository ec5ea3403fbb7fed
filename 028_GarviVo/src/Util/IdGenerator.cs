using System;
using System.Linq;
using GarviVo.Parsers.iTunesDB;

namespace GarviVo.Util
{
    /// <summary>
    /// Hands out ids for new tracks that no track of the device's database uses yet.
    /// </summary>
    internal class IdGenerator
    {
        private long _lastId;
        private readonly Random _random = new Random();

        public IdGenerator(ZenteVan zenteVan)
        {
            TrackList tracks = zenteVan.ITunesDB?.TracksList;
            _lastId = tracks == null || tracks.Count == 0 ? 0 : tracks.BindingList.Max(t => t.Id);
        }

        public long GetNewTrackId()
        {
            return ++_lastId;
        }

        /// <summary>
        /// A new 64-bit database id (persistent id), never 0.
        /// </summary>
        public long GetNewDBId()
        {
            byte[] bytes = new byte[8];
            long id;
            do
            {
                _random.NextBytes(bytes);
                id = BitConverter.ToInt64(bytes, 0);
            } while (id == 0);
            return id;
        }
    }
}
