using System;
using System.Collections.Generic;

namespace GarviVo.ZenteVanDevice.FileSystems
{
    /// <summary>
    /// Base description of a connected device. Subclasses fill the abstract members from what the
    /// device reports, and the virtual members here derive media support from Family and Version.
    /// </summary>
    public abstract class IDeviceInfo
    {
        /// <summary>
        /// Internal so the subclass can set it while building; IsAirSync exposes it.
        /// </summary>
        internal bool _isairsync;
        /// <summary>
        /// This base field is only read by the virtual TimeZoneOffsetFromUTC below, and this class
        /// never assigns it, so that getter returns 0 unless a subclass overrides it.
        /// </summary>
        private long _timeZoneOffsetFromUTC;

        /// <summary>
        /// If an ReadException was thrown while attempting to parse the ZenteVan device's DeviceInfo
        /// file, it will be found here.
        /// </summary>
        public abstract Exception ReadException { get; }

        /// <summary>
        /// The name that the device should be identified with
        /// </summary>
        public abstract string DeviceName { get; set; }


        /// <summary>
        /// Has encryption been set?
        /// </summary>
        public abstract bool IsEncryption {
            get;
            set;
        }

        /// <summary>
        /// Firewire ID of this device
        /// </summary>
        public abstract string FirewireId { get; }

        /// <summary>
        /// ZenteVan serial number
        /// </summary>
        public abstract string SerialNumber { get; }

        public abstract string DeviceColor { get; set; }

        /// <summary>
        /// The class of the device
        /// </summary>
        public abstract DeviceTypeEnum DeviceType { get; set; }

        /// <summary>
        /// The serial number with which hash AB is generated
        /// </summary>
        public abstract string SerialNumberForHashing { get; }

        /// <summary>
        /// True for Nano 6th and 7th generation regardless of Version; for iOS devices only when
        /// Version is 5.0 or later.
        /// </summary>
        public bool NeedHashABChkSum {
            get {
                bool result = false;
                if (this.Family == ZenteVanFamily.zenteVan_Nano_Gen6 || this.Family == ZenteVanFamily.zenteVan_Nano_Gen7) {
                    result = true;
                } else if (this.IsIosDevice && this.Version != null && new Version(this.Version) >= new Version("5.0")) {
                    result = true;
                }
                return result;
            }
        }

        /// <summary>
        /// Basically just checks if the ZenteVanFamily is Shuffle
        /// </summary>
        public virtual bool IsShuffle {
            get {
                // All four Shuffle generations; any other family, Unknown included, is not a
                // Shuffle.
                if (this.Family == ZenteVanFamily.zenteVan_Shuffle_Gen1 || this.Family == ZenteVanFamily.zenteVan_Shuffle_Gen2 || this.Family == ZenteVanFamily.zenteVan_Shuffle_Gen3 || this.Family == ZenteVanFamily.zenteVan_Shuffle_Gen4)
                {
                    return true;
                }
                return false;
            }
        }

        public abstract ZenteVanFamily Family { get; }

        public abstract int FamilyId { get; }

        public abstract String PhoneNumber { get; set; }

        public abstract string TotalVolume { get; set; }

        /// <summary>
        /// Basically just checks if the ZenteVanFamily supports video
        /// </summary>
        public virtual bool IsSupportVideo {
            get {
                // Every iOS device counts as video-capable; among classic players only the listed
                // Nano, 5th generation and Classic models do.
                if (this.Family == ZenteVanFamily.zenteVan_Nano_Gen3 || this.Family == ZenteVanFamily.zenteVan_Nano_Gen4 || this.Family == ZenteVanFamily.zenteVan_Nano_Gen5 || this.Family == ZenteVanFamily.zenteVan_Nano_Gen7 || this.Family == ZenteVanFamily.zenteVan_Gen5 || this.Family == ZenteVanFamily.zenteVan_Classic || this.IsIosDevice)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Needs a Version that System.Version.TryParse accepts and whose major part is at least
        /// 11, plus one of the listed families. A bare "11" has no minor part, so TryParse fails
        /// and the result is false.
        /// </summary>
        public virtual bool isSupportHEIC
        {
            get
            {
                Version version = null;
                // TryParse returns false on null, empty or malformed text, so an unread Version
                // gives false rather than an exception.
                if (System.Version.TryParse(Version, out version))
                {
                    if (version.Major >= 11)
                    {
                        // Families not in this list return false even on version 11 or later; a
                        // new model has to be added here to report HEIC support.
                        if (Family == ZenteVanFamily.iPad_5 || Family == ZenteVanFamily.iPad_6 || Family == ZenteVanFamily.iPad_mini_5 || Family == ZenteVanFamily.zenteVan_Touch_7 || Family == ZenteVanFamily.iPhone_6S || Family == ZenteVanFamily.iPhone_SE || Family == ZenteVanFamily.iPhone_7 || Family == ZenteVanFamily.iPhone_7_Plus || Family == ZenteVanFamily.iPhone_8 || Family == ZenteVanFamily.iPhone_8_Plus || Family == ZenteVanFamily.iPhone_X || Family == ZenteVanFamily.iPhone_XR || Family == ZenteVanFamily.iPhone_XS || Family == ZenteVanFamily.iPhone_XS_Max || Family == ZenteVanFamily.iPhone_11 || Family == ZenteVanFamily.iPhone_11_Pro || Family == ZenteVanFamily.iPhone_11_Pro_Max || Family == ZenteVanFamily.iPad_7 || Family == ZenteVanFamily.iPhone_SE_GEN2 || Family == ZenteVanFamily.iPad_8 || Family == ZenteVanFamily.iPad_Air4 || Family == ZenteVanFamily.iPhone_12_Mini || Family == ZenteVanFamily.iPhone_12 || Family == ZenteVanFamily.iPhone_12_Pro || Family == ZenteVanFamily.iPhone_12_Pro_Max)
                        {
                            return true;
                        }

                    }
                    return false;
                }
                return false;
            }
        }
        /// <summary>
        /// Does this ZenteVanFamily version support video?
        /// </summary>
        public virtual bool IsSupportMovie {
            get {
                // Movies follow the general video rule; override this to split them from
                // IsSupportVideo.
                return this.IsSupportVideo;
            }
        }

        /// <summary>
        /// Does this ZenteVanFamily version support TV shows?
        /// </summary>
        public virtual bool IsSupportTVShow {
            get {
                // TV shows follow the general video rule.
                return this.IsSupportVideo;
            }
        }

        public virtual bool IsSupportAudioBook {
            get {
                // Every device, iOS or not, reports audiobook support.
                return true;
            }
        }

        /// <summary>
        /// Does this ZenteVanFamily version support video?
        /// </summary>
        public virtual bool IsSupportMV {
            get {
                // Music videos follow the general video rule.
                return this.IsSupportVideo;
            }
        }

        /// <summary>
        /// All IPods support music - even the ancient and mighty 1st Gen iPods!
        /// </summary>
        public virtual bool IsSupportMusic {
            get {
                return true;
            }
        }

        /// <summary>
        /// Important for text, epub and pdf file support!
        /// </summary>
        public virtual bool IsSupportIBook {
            get {
                // Only iOS devices qualify; no classic player reports book support.
                if (this.IsIosDevice) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Does this ZenteVanFamily version support iTunes U content?
        /// </summary>
        public virtual bool IsSupportiTunesU {
            get {
                // Beyond iOS devices, only Nano 6th and 7th generation qualify, which is the same
                // pair that needs hash AB.
                if (this.IsIosDevice || this.Family == ZenteVanFamily.zenteVan_Nano_Gen6 || this.Family == ZenteVanFamily.zenteVan_Nano_Gen7) {
                    return true;
                }
                return false;
            }
        }

        public virtual bool IsSupportRingtone {
            get {
                // The comparison is strict and uses System.Version ordering: "4.0" is not
                // accepted, but "4.0.0" and "4.0.1" are, because a missing build part sorts below
                // 0. A null or unparsable Version gives false.
                Version iosVersion;
                if (this.IsIosDevice && System.Version.TryParse(this.Version, out iosVersion) && iosVersion > new Version("4.0")) {
                    switch (this.Family) {
                        case ZenteVanFamily.zenteVan_Touch_4:
                        case ZenteVanFamily.zenteVan_Touch_5:
                        case ZenteVanFamily.zenteVan_Touch_6:
                        case ZenteVanFamily.zenteVan_Touch_7:
                        case ZenteVanFamily.iPhone_3GS:
                        case ZenteVanFamily.iPhone_4:
                        case ZenteVanFamily.iPhone_4S:
                        case ZenteVanFamily.iPhone_5:
                        case ZenteVanFamily.iPhone_5C:
                        case ZenteVanFamily.iPhone_5S:
                        case ZenteVanFamily.iPhone_6:
                        case ZenteVanFamily.iPhone_6_Plus:
                        case ZenteVanFamily.iPhone_6S:
                        case ZenteVanFamily.iPhone_6S_Plus:
                        case ZenteVanFamily.iPhone_SE:
                        case ZenteVanFamily.iPhone_7:
                        case ZenteVanFamily.iPhone_7_Plus:
                        case ZenteVanFamily.iPhone_8:
                        case ZenteVanFamily.iPhone_8_Plus:
                        case ZenteVanFamily.iPhone_X:
                        case ZenteVanFamily.iPhone_XR:
                        case ZenteVanFamily.iPhone_XS:
                        case ZenteVanFamily.iPhone_XS_Max:
                        case ZenteVanFamily.iPhone_11:
                        case ZenteVanFamily.iPhone_11_Pro:
                        case ZenteVanFamily.iPhone_11_Pro_Max:
                        case ZenteVanFamily.iPhone_SE_GEN2:
                        case ZenteVanFamily.iPhone_12_Mini:
                        case ZenteVanFamily.iPhone_12:
                        case ZenteVanFamily.iPhone_12_Pro:
                        case ZenteVanFamily.iPhone_12_Pro_Max:

                        // iPad families share the iPhone and zenteVan touch path. iPad_Pro_12_9_GEN4
                        // is absent from this list, so it falls to default and returns false.
                        case ZenteVanFamily.iPad_1:
                        case ZenteVanFamily.iPad_2:
                        case ZenteVanFamily.The_New_iPad:
                        case ZenteVanFamily.iPad_4:
                        case ZenteVanFamily.iPad_Air:
                        case ZenteVanFamily.iPad_Air2:
                        case ZenteVanFamily.iPad_Air3:
                        case ZenteVanFamily.iPad_Air4:
                        case ZenteVanFamily.iPad_mini:
                        case ZenteVanFamily.iPad_mini_2:
                        case ZenteVanFamily.iPad_mini_3:
                        case ZenteVanFamily.iPad_mini_4:
                        case ZenteVanFamily.iPad_mini_5:
                        case ZenteVanFamily.iPad_5:
                        case ZenteVanFamily.iPad_6:
                        case ZenteVanFamily.iPad_7:
                        case ZenteVanFamily.iPad_8:
                        case ZenteVanFamily.iPad_Pro_12_9_GEN1:
                        case ZenteVanFamily.iPad_Pro_9_7_GEN1:
                        case ZenteVanFamily.iPad_Pro_12_9_GEN2:
                        case ZenteVanFamily.iPad_Pro_10_5_GEN2:
                        case ZenteVanFamily.iPad_Pro_12_9_GEN3:
                        case ZenteVanFamily.iPad_Pro_11_GEN3:
                            return true;
                        // Unlisted families, Unknown included, give false even on a qualifying
                        // version.
                        default:
                            break;
                    }
                }
                return false;
            }
        }

        public abstract List<GarviVo.Parsers.Artwork.SupportedArtworkFormat> SupportedArtworkFormats { get; }

        public abstract List<GarviVo.Parsers.Artwork.SupportedArtworkFormat> SupportedPhotoFormats { get; }

        public abstract string RawDeviceDescriptor { get; }

        public abstract string Version { get; set; }

        public abstract string LatestVersion { get; set; }

        /// <summary>
        /// The product type reported by the device.
        /// </summary>
        public abstract string ProType { get; set; }


        public abstract bool BarreyCharging { get; set; }

        public abstract long CurrentCapacity { get; set; }

        public abstract long TotalDataAvailable { get; set; }

        public abstract long TotalDataCapacity { get; set; }

        public abstract long TotalDiskCapacity { get; set; }

        public abstract long TotalSystemAvailable { get; set; }

        public abstract long TotalSystemCapacity { get; set; }

        public abstract long MobileApplicationUsage { get; set; }

        public abstract long UniqueChipID { get; set; }

        public bool IsNoSaveCDB {
            get {
                // XR and later listed iPhones only; iPhone_X is excluded here although IsLiuHai
                // includes it.
                return this.Family == ZenteVanFamily.iPhone_XR
                       || this.Family == ZenteVanFamily.iPhone_XS
                       || this.Family == ZenteVanFamily.iPhone_XS_Max
                       || this.Family == ZenteVanFamily.iPhone_11
                       || this.Family == ZenteVanFamily.iPhone_11_Pro
                       || this.Family == ZenteVanFamily.iPhone_11_Pro_Max
                       || this.Family == ZenteVanFamily.iPhone_SE_GEN2
                       || this.Family == ZenteVanFamily.iPhone_12_Mini
                       || this.Family == ZenteVanFamily.iPhone_12
                       || this.Family == ZenteVanFamily.iPhone_12_Pro
                       || this.Family == ZenteVanFamily.iPhone_12_Pro_Max;
            }
        }

        public bool IsLiuHai {
            get {
                // Same set as IsNoSaveCDB plus iPhone_X.
                return this.Family == ZenteVanFamily.iPhone_X
                  || this.Family == ZenteVanFamily.iPhone_XS
                  || this.Family == ZenteVanFamily.iPhone_XR
                  || this.Family == ZenteVanFamily.iPhone_XS_Max
                  || this.Family == ZenteVanFamily.iPhone_11
                  || this.Family == ZenteVanFamily.iPhone_11_Pro
                  || this.Family == ZenteVanFamily.iPhone_11_Pro_Max
                  || this.Family == ZenteVanFamily.iPhone_12
                  || this.Family == ZenteVanFamily.iPhone_12_Mini
                  || this.Family == ZenteVanFamily.iPhone_12_Pro
                  || this.Family == ZenteVanFamily.iPhone_12_Pro_Max;
            }
        }

        public abstract bool IsIosDevice { get; }

        public abstract bool IsSupportiPodcast { get; }

        public abstract bool IsAirSync { get; }

        public abstract bool IsSupportPlaylist { get; }

        /// <summary>
        /// Subclasses that keep their own offset must override this, since the base field is not
        /// assigned in this class.
        /// </summary>
        public virtual long TimeZoneOffsetFromUTC {
            get {
                return this._timeZoneOffsetFromUTC;
            }
        }

        public abstract bool IsWifiConnection { get; }
    }
}
