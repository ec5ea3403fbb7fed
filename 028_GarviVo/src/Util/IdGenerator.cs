using System;
using System.Collections.Generic;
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
        private readonly HashSet<string> _newFileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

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
        /// A device path for a new track's file (iTunes_Control/Music/Fnn/XXXX.ext) that no other
        /// name handed out since CleanNewFileNames has.
        /// </summary>
        public string GetNewFileName(long trackId, string extension)
        {
            string name;
            do
            {
                name = string.Format("iTunes_Control/Music/F{0:00}/{1}{2}", trackId % 50, GarviVo.Transfer.Util.UtilTools.GenerateRandomID(), extension);
            } while (!_newFileNames.Add(name));
            return name;
        }

        /// <summary>
        /// Forgets the file names handed out, once an import is over.
        /// </summary>
        public void CleanNewFileNames()
        {
            _newFileNames.Clear();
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
