/*
 * Carries one photo's integer key, UUID, creation and modification stamps, and file name. The
 * properties neither check nor convert the values they hold.
 */
namespace GarviVo.Parsers.iTunesCDB.Sync {
    public class PhotoInfo {
        int _photoKeys;
        string _photoUUID;
        /// <summary>
        /// The two dates are held as decimal numbers, not DateTime, so any conversion to a calendar
        /// time has to happen where these values are used.
        /// </summary>
        decimal _createDate;
        decimal _modificationDate;
        /// <summary>
        /// FileName starts as an empty string, so it reads as "" rather than null until set, while
        /// PhotoUUID has no default and is null until assigned.
        /// </summary>
        string _fileName = "";

        public int PhotoKeys {
            get {
                return _photoKeys;
            }

            set {
                _photoKeys = value;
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

        public decimal CreateDate {
            get {
                return _createDate;
            }

            set {
                _createDate = value;
            }
        }

        public decimal ModificationDate {
            get {
                return _modificationDate;
            }

            set {
                _modificationDate = value;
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
    }
}
