/*
 * Holds one album's group of photos queued for sync, identified by the pair of album key and album
 * name; PhotoOperateInfo.AddSyncPhotos creates these groups and appends to PhotoLists.
 */
using GarviVo.Parsers.iTunesCDB.Sync;
using System.Collections.Generic;

namespace GarviVo.Parsers.Photo
{
    public class PhotoSyncModel
    {
        private int _albumKey;
        private string _albumName = "";
        /// <summary>
        /// The list starts empty rather than null, so photos can be added to a new group straight
        /// away.
        /// </summary>
        private List<PhotoModel> _photoLists = new List<PhotoModel>();

        public int AlbumKey
        {
            get { return _albumKey; }
            set { _albumKey = value; }
        }

        public string AlbumName
        {
            get { return _albumName; }
            set { _albumName = value; }
        }

        public List<PhotoModel> PhotoLists
        {
            get { return _photoLists; }
            set { _photoLists = value; }
        }
    }
}
