/*
 * Holds one record that pairs an album name and an integer kind with a photo UUID and an integer
 * key. Each property stores and returns its value unchanged, with no validation.
 */
namespace GarviVo.Parsers.iTunesCDB.Sync {
    public class PhotoAlbumInfo {
        int _zkey;
        /// <summary>
        /// Both string fields start as null, so anything reading AlbumName or PhotoUUID must handle
        /// null until a value is set.
        /// </summary>
        string _albumName;
        string _photoUUID;
        int _albumKIND;

        public int Zkey {
            get {
                return _zkey;
            }

            set {
                _zkey = value;
            }
        }

        public string AlbumName {
            get {
                return _albumName;
            }

            set {
                _albumName = value;
            }
        }

        public string PhotoUUID {
            get {
                return _photoUUID;
            }

            set {
                _photoUUID = value;
            }
        }

        public int AlbumKIND {
            get {
                return _albumKIND;
            }

            set {
                _albumKIND = value;
            }
        }
    }
}
