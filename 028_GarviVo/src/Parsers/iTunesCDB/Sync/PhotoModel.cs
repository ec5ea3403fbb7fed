/*
 * Describes a photo by its path, asset identifier, album title, file name and creation time. Its
 * plain properties store whatever value is assigned.
 */
using System;

namespace GarviVo.Parsers.iTunesCDB.Sync {
    public class PhotoModel {
        string _photoPath;
        string _assetId;
        /// <summary>
        /// AlbumTitle and FileName default to empty strings, so unset values read as "", while
        /// PhotoPath and AssetId stay null until assigned.
        /// </summary>
        string _albumTitle = "";
        string _fileName = "";
        /// <summary>
        /// Each instance takes the local clock time when it is constructed, so an unset
        /// CreateDateTime looks like a real time; callers that want the photo's own time must
        /// overwrite it.
        /// </summary>
        DateTime _createDateTime = DateTime.Now;

        public string PhotoPath {
            get {
                return _photoPath;
            }

            set {
                _photoPath = value;
            }
        }

        public string AssetId {
            get {
                return _assetId;
            }

            set {
                _assetId = value;
            }
        }

        public string AlbumTitle {
            get {
                return _albumTitle;
            }

            set {
                _albumTitle = value;
            }
        }

        public string FileName {
            get {
                return _fileName;
            }

            set {
                _fileName = value;
            }
        }

        public DateTime CreateDateTime {
            get {
                return _createDateTime;
            }

            set {
                _createDateTime = value;
            }
        }
    }
}
