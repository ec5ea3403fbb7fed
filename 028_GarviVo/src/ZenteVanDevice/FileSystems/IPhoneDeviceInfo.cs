using System;
using System.Collections.Generic;
using System.Linq;
using GarviVo.Parsers.Artwork;
using System.Drawing.Imaging;
using ToolsHelper.SysLog;

namespace GarviVo.ZenteVanDevice.FileSystems
{
    /// <summary>
    /// Fills IDeviceInfo from an iOS device's property dictionary. Every value is read once in the
    /// constructor, so later changes on the device are not reflected.
    /// </summary>
    class IPhoneDeviceInfo : IDeviceInfo
    {

        public override string DeviceName { get; set; }

        public override bool IsEncryption { get; set; }

        public override string DeviceColor { get; set; }

        public override DeviceTypeEnum DeviceType { get; set; }

        public override string PhoneNumber { get; set; }

        public override string TotalVolume { get; set; }

        public override bool BarreyCharging { get; set; }

        public override long CurrentCapacity { get; set; }

        public override long TotalDataAvailable { get; set; }

        public override long TotalDataCapacity { get; set; }

        public override long TotalDiskCapacity { get; set; }

        public override long TotalSystemAvailable { get; set; }

        public override long TotalSystemCapacity { get; set; }

        public override long MobileApplicationUsage { get; set; }

        public override long UniqueChipID { get; set; }

        private string _serial;
        private string _deviceId;
        private List<SupportedArtworkFormat> _artworkFormats = new List<SupportedArtworkFormat>();
        private List<SupportedArtworkFormat> _photoFormats = new List<SupportedArtworkFormat>();
        private ZenteVanFamily _family;
        private string _productType;
        private IPhoneConnector.IPhone _phone;


        /// <summary>
        /// This hides the base field of the same name; only this copy is filled, and the override
        /// of TimeZoneOffsetFromUTC returns it.
        /// </summary>
        private long _timeZoneOffsetFromUTC;


        /// <summary>
        /// Serial and device id are copied before parsing, because FirewireId, SerialNumber and
        /// SerialNumberForHashing read them.
        /// </summary>
        public IPhoneDeviceInfo(IPhoneConnector.IPhone phone)
        {
            LogMessager.WriteDebug("IPhoneDeviceInfo run start");
            this._phone = phone;
            this._serial = phone.SerialNumber;
            this._deviceId = phone.DeviceId;
            GetDeviceInfoMethod(phone);
            LogMessager.WriteDebug("IPhoneDeviceInfo run end");
        }

        /// <summary>
        /// Order matters: ProductType decides Family and LatestVersion, Version is set before the
        /// AirSync check at the end, and every missing key gets a fixed default so no property is
        /// left unassigned.
        /// </summary>
        private void GetDeviceInfoMethod(IPhoneConnector.IPhone phone)
        {
            Dictionary<string, string> iPhoneproperty = new Dictionary<string, string>();
            // The freshly created dictionary is replaced at once; iPhoneproperty is whatever the
            // phone returns, possibly null.
            iPhoneproperty = phone.IPhoneProperty;
            //* Get the ProductType
            try
            {
                // When the key is absent, _productType stays null. The switch then goes to
                // default, and ProType is not set.
                if (iPhoneproperty != null && iPhoneproperty.ContainsKey("ProductType") == true)
                {
                    // A null value becomes empty and whitespace is trimmed, so " iPhone7,2 " still
                    // matches its case.
                    _productType = iPhoneproperty["ProductType"] != null ? iPhoneproperty["ProductType"].ToString().Trim() : string.Empty;
                    this.ProType = _productType;
                    LogMessager.WriteInfo(string.Format("Device's ProductType: {0}", _productType));
                }
            }
            catch (Exception ex)
            {
                // On a read failure both values become empty, which the switch handles in default.
                _productType = "";
                this.ProType = "";
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            // Maps ProductType to a family. LatestVersion is set only for models whose newest
            // system is fixed here; for the rest it stays unassigned.
            switch (_productType)
            {

                // For example, "zenteVan1,1" gives zenteVan_Touch_1 with LatestVersion "3.1.3".
                case "zenteVan1,1":
                    _family = ZenteVanFamily.zenteVan_Touch_1;
                    LatestVersion = "3.1.3";
                    break;
                case "zenteVan2,1":
                    _family = ZenteVanFamily.zenteVan_Touch_2;
                    LatestVersion = "4.2.1";
                    break;
                case "zenteVan3,1":
                    _family = ZenteVanFamily.zenteVan_Touch_3;
                    LatestVersion = "5.1.1";
                    break;
                case "zenteVan4,1":
                    _family = ZenteVanFamily.zenteVan_Touch_4;
                    LatestVersion = "6.1.6";
                    break;
                case "zenteVan5,1":
                    _family = ZenteVanFamily.zenteVan_Touch_5;
                    LatestVersion = "9.3.5";
                    break;
                case "zenteVan7,1":
                    _family = ZenteVanFamily.zenteVan_Touch_6;
                    break;
                case "zenteVan9,1":
                    _family = ZenteVanFamily.zenteVan_Touch_7;
                    break;

                case "iPhone1,1":
                    _family = ZenteVanFamily.iPhone;
                    LatestVersion = "3.1.3";
                    break;
                case "iPhone1,2":
                    _family = ZenteVanFamily.iPhone_3G;
                    LatestVersion = "4.2.1";
                    break;
                case "iPhone2,1":
                    _family = ZenteVanFamily.iPhone_3GS;
                    LatestVersion = "6.1.6";
                    break;
                // Several ProductType values can share one family, for example the three iPhone3
                // variants.
                case "iPhone3,1":
                case "iPhone3,2":
                case "iPhone3,3":
                    _family = ZenteVanFamily.iPhone_4;
                    LatestVersion = "7.1.2";
                    break;
                case "iPhone4,1":
                    _family = ZenteVanFamily.iPhone_4S;
                    LatestVersion = "9.3.5";
                    break;
                case "iPhone5,1":
                case "iPhone5,2":
                    _family = ZenteVanFamily.iPhone_5;
                    LatestVersion = "10.3.3";
                    break;
                case "iPhone5,3":
                case "iPhone5,4":
                    _family = ZenteVanFamily.iPhone_5C;
                    LatestVersion = "10.3.3";
                    break;
                case "iPhone6,1":
                case "iPhone6,2":
                    _family = ZenteVanFamily.iPhone_5S;
                    break;
                case "iPhone7,1":
                    _family = ZenteVanFamily.iPhone_6_Plus;
                    break;
                case "iPhone7,2":
                    _family = ZenteVanFamily.iPhone_6;
                    break;
                case "iPhone8,1":
                    _family = ZenteVanFamily.iPhone_6S;
                    break;
                case "iPhone8,2":
                    _family = ZenteVanFamily.iPhone_6S_Plus;
                    break;
                case "iPhone8,4":
                    _family = ZenteVanFamily.iPhone_SE;
                    break;
                case "iPhone9,1":
                case "iPhone9,3":
                    _family = ZenteVanFamily.iPhone_7;
                    break;
                case "iPhone9,2":
                case "iPhone9,4":
                    _family = ZenteVanFamily.iPhone_7_Plus;
                    break;
                case "iPhone10,1":
                case "iPhone10,4":
                    _family = ZenteVanFamily.iPhone_8;
                    break;
                case "iPhone10,2":
                case "iPhone10,5":
                    _family = ZenteVanFamily.iPhone_8_Plus;
                    break;
                case "iPhone10,3":
                case "iPhone10,6":
                    _family = ZenteVanFamily.iPhone_X;
                    break;
                case "iPhone11,8":
                    _family = ZenteVanFamily.iPhone_XR;
                    break;
                case "iPhone11,2":
                    _family = ZenteVanFamily.iPhone_XS;
                    break;
                case "iPhone11,4":
                case "iPhone11,6":
                    _family = ZenteVanFamily.iPhone_XS_Max;
                    break;
                case "iPhone12,1":
                    _family = ZenteVanFamily.iPhone_11;
                    break;
                case "iPhone12,3":
                    _family = ZenteVanFamily.iPhone_11_Pro;
                    break;
                case "iPhone12,5":
                    _family = ZenteVanFamily.iPhone_11_Pro_Max;
                    break;
                case "iPhone12,8":
                    _family = ZenteVanFamily.iPhone_SE_GEN2;
                    break;
                case "iPhone13,1":
                    _family = ZenteVanFamily.iPhone_12_Mini;
                    break;
                case "iPhone13,2":
                    _family = ZenteVanFamily.iPhone_12;
                    break;
                case "iPhone13,3":
                    _family = ZenteVanFamily.iPhone_12_Pro;
                    break;
                case "iPhone13,4":
                    _family = ZenteVanFamily.iPhone_12_Pro_Max;
                    break;
                case "iPad1,1":
                    _family = ZenteVanFamily.iPad_1;
                    LatestVersion = "5.1.1";
                    break;
                case "iPad2,1":
                case "iPad2,2":
                case "iPad2,3":
                case "iPad2,4":
                    _family = ZenteVanFamily.iPad_2;
                    LatestVersion = "9.3.5";
                    break;
                case "iPad3,1":
                case "iPad3,2":
                case "iPad3,3":
                    _family = ZenteVanFamily.The_New_iPad;
                    LatestVersion = "9.3.5";
                    break;
                case "iPad3,4":
                    _family = ZenteVanFamily.iPad_4;
                    LatestVersion = "10.3.3";
                    break;
                case "iPad4,1":
                case "iPad4,2":
                    _family = ZenteVanFamily.iPad_Air;
                    break;
                case "iPad5,3":
                case "iPad5,4":
                    _family = ZenteVanFamily.iPad_Air2;
                    break;
                case "iPad6,11":
                case "iPad6,12":
                    _family = ZenteVanFamily.iPad_5;
                    break;
                // The iPad2,5 to 2,7 identifiers map to the mini, not the iPad 2, so these cases
                // must stay distinct from iPad2,1 to 2,4.
                case "iPad2,5":
                case "iPad2,6":
                case "iPad2,7":
                    _family = ZenteVanFamily.iPad_mini;
                    LatestVersion = "9.3.5";
                    break;
                case "iPad4,4":
                case "iPad4,5":
                    _family = ZenteVanFamily.iPad_mini_2;
                    break;
                case "iPad4,7":
                case "iPad4,8":
                case "iPad4,9":
                    _family = ZenteVanFamily.iPad_mini_3;
                    break;
                case "iPad5,1":
                case "iPad5,2":
                    _family = ZenteVanFamily.iPad_mini_4;
                    break;
                case "iPad6,3":
                case "iPad6,4":
                    _family = ZenteVanFamily.iPad_Pro_9_7_GEN1;
                    break;
                case "iPad6,7":
                case "iPad6,8":
                    _family = ZenteVanFamily.iPad_Pro_12_9_GEN1;
                    break;
                case "iPad7,1":
                case "iPad7,2":
                    _family = ZenteVanFamily.iPad_Pro_12_9_GEN2;
                    break;
                case "iPad7,3":
                case "iPad7,4":
                    _family = ZenteVanFamily.iPad_Pro_10_5_GEN2;
                    break;
                case "iPad8,1":
                case "iPad8,2":
                case "iPad8,3":
                case "iPad8,4":
                    _family = ZenteVanFamily.iPad_Pro_11_GEN3;
                    break;
                case "iPad8,5":
                case "iPad8,6":
                case "iPad8,7":
                case "iPad8,8":
                    _family = ZenteVanFamily.iPad_Pro_12_9_GEN3;
                    break;
                // iPad8,11 and 8,12 map to a family that IsSupportRingtone does not list.
                case "iPad8,11":
                case "iPad8,12":
                    _family = ZenteVanFamily.iPad_Pro_12_9_GEN4;
                    break;
                case "iPad11,1":
                case "iPad11,2":
                    _family = ZenteVanFamily.iPad_mini_5;
                    break;
                case "iPad11,3":
                case "iPad11,4":
                    _family = ZenteVanFamily.iPad_Air3;
                    break;
                case "iPad13,1":
                case "iPad13,2":
                    _family = ZenteVanFamily.iPad_Air4;
                    break;
                case "iPad7,5":
                case "iPad7,6":
                    _family = ZenteVanFamily.iPad_6;
                    break;
                case "iPad7,11":
                case "iPad7,12":
                    _family = ZenteVanFamily.iPad_7;
                    break;
                case "iPad11,6":
                case "iPad11,7":
                    _family = ZenteVanFamily.iPad_8;
                    break;
                // Unrecognized or missing ProductType: HardwareModel is checked as a fallback that
                // can only produce iPhone_6 or iPhone_6_Plus; anything else is Unknown.
                default:
                    if (iPhoneproperty != null && iPhoneproperty.ContainsKey("HardwareModel") == true)
                    {
                        string hardwareModel = iPhoneproperty["HardwareModel"] != null ? iPhoneproperty["HardwareModel"] : string.Empty;
                        // Exact, case-sensitive comparison, so "N61AP" does not match.
                        if (hardwareModel.Equals("n61ap"))
                        {
                            _family = ZenteVanFamily.iPhone_6;
                        }
                        else if (hardwareModel.Equals("n56ap"))
                        {
                            _family = ZenteVanFamily.iPhone_6_Plus;
                        }
                        else
                        {
                            _family = ZenteVanFamily.Unknown;
                        }

                    }
                    else
                    {
                        _family = ZenteVanFamily.Unknown;
                    }
                    break;
            }

            // Set before the AirSync check, which parses it.
            this.Version = phone.ProductVersion;

            // Fixed artwork and photo format lists, added the same for every model and never
            // changed after construction. The getters return these same list instances.
            this._artworkFormats.Add(new SupportedArtworkFormat(0xbbd, PixelFormat.Format16bppRgb555));
            this._artworkFormats.Add(new SupportedArtworkFormat(0xbbe, PixelFormat.Format16bppRgb555, 0x2000));
            // The third artwork format is marked VideoOnly.
            SupportedArtworkFormat item = new SupportedArtworkFormat(0xbbf, PixelFormat.Format16bppRgb555, 0x4000)
            {
                VideoOnly = true
            };
            this._artworkFormats.Add(item);
            this._photoFormats.Add(new SupportedArtworkFormat(0xbbc, PixelFormat.Format16bppRgb555));
            this._photoFormats.Add(new SupportedArtworkFormat(0xbc3, PixelFormat.Format16bppRgb555));
            this._photoFormats.Add(new SupportedArtworkFormat(0xbc0, PixelFormat.Format16bppRgb555));
            this._photoFormats.Add(new SupportedArtworkFormat(0xbc1, PixelFormat.Format16bppRgb555));


            // A null iPhoneproperty is treated as empty, so every value below takes its default.
            if (iPhoneproperty == null) iPhoneproperty = new Dictionary<string, string>();
            if (iPhoneproperty.ContainsKey("DeviceName"))
            {
                this.DeviceName = iPhoneproperty["DeviceName"] != null ? iPhoneproperty["DeviceName"] : string.Empty;
            }
            else
            {
                this.DeviceName = "";
            }
            if (iPhoneproperty.ContainsKey("Encryption"))
            {
                // Only an exact "1" after trimming counts as encrypted; "true" or "0" give false.
                this.IsEncryption = (iPhoneproperty["Encryption"] != null && iPhoneproperty["Encryption"].ToString().Trim() == "1");
            }
            else
            {
                this.IsEncryption = false;
            }

            if (iPhoneproperty.ContainsKey("DeviceColor"))
            {
                this.DeviceColor = iPhoneproperty["DeviceColor"] != null ? iPhoneproperty["DeviceColor"] : string.Empty;
            }
            else
            {
                this.DeviceColor = "";
            }
            if (iPhoneproperty.ContainsKey("DeviceClass"))
            {
                // The test is whether "iphone" contains the reported class, not the reverse.
                // "iPhone" matches, and so do an empty or null class, because every string
                // contains "". For "iPad", "ipad" is not inside "iphone" but is inside "ipad", so
                // the next branch takes it. Any other reported class becomes zenteVanTouch, and only a
                // missing key gives unknown.
                if (DeviceTypeEnum.iPhone.ToString().ToLower().Contains(iPhoneproperty["DeviceClass"] != null ? iPhoneproperty["DeviceClass"].ToLower().Trim() : string.Empty))
                {
                    this.DeviceType = DeviceTypeEnum.iPhone;
                }
                else if (DeviceTypeEnum.iPad.ToString().ToLower().Contains(iPhoneproperty["DeviceClass"] != null ? iPhoneproperty["DeviceClass"].ToLower().Trim() : string.Empty))
                {
                    this.DeviceType = DeviceTypeEnum.iPad;
                }
                else
                {
                    this.DeviceType = DeviceTypeEnum.zenteVanTouch;
                }
            }
            else
            {
                this.DeviceType = DeviceTypeEnum.unknown;
            }
            if (iPhoneproperty.ContainsKey("PhoneNumber"))
            {
                this.PhoneNumber = iPhoneproperty["PhoneNumber"] != null ? iPhoneproperty["PhoneNumber"] : string.Empty;
            }
            else
            {
                this.PhoneNumber = "";
            }
            if (iPhoneproperty.ContainsKey("BarreyCharging"))
            {
                // Any value other than exactly "0", including null, counts as charging.
                this.BarreyCharging = (iPhoneproperty["BarreyCharging"] == "0" ? false : true);
            }
            else
            {
                this.BarreyCharging = false;
            }
            // A missing key defaults to 100, but a present value that fails to parse, or is null,
            // gives 0, so the two cases differ.
            if (iPhoneproperty.ContainsKey("CurrentCapacity"))
            {
                try
                {
                    this.CurrentCapacity = long.Parse(iPhoneproperty["CurrentCapacity"]);
                }
                catch
                {
                    this.CurrentCapacity = 0;
                }
            }
            else
            {
                this.CurrentCapacity = 100;
            }
            // The storage figures below all follow one rule: missing, null or unparseable values,
            // including ones too large for long, become 0.
            if (iPhoneproperty.ContainsKey("TotalDataAvailable"))
            {
                try
                {
                    this.TotalDataAvailable = long.Parse(iPhoneproperty["TotalDataAvailable"]);
                }
                catch
                {
                    this.TotalDataAvailable = 0;
                }
            }
            else
            {
                this.TotalDataAvailable = 0;
            }
            if (iPhoneproperty.ContainsKey("TotalDataCapacity"))
            {
                try
                {
                    this.TotalDataCapacity = long.Parse(iPhoneproperty["TotalDataCapacity"]);
                }
                catch
                {
                    this.TotalDataCapacity = 0;
                }
            }
            else
            {
                this.TotalDataCapacity = 0;
            }
            if (iPhoneproperty.ContainsKey("TotalDiskCapacity"))
            {
                try
                {
                    this.TotalDiskCapacity = long.Parse(iPhoneproperty["TotalDiskCapacity"]);
                }
                catch
                {
                    this.TotalDiskCapacity = 0;
                }
            }
            else
            {
                this.TotalDiskCapacity = 0;
            }
            if (iPhoneproperty.ContainsKey("TotalSystemAvailable"))
            {
                try
                {
                    this.TotalSystemAvailable = long.Parse(iPhoneproperty["TotalSystemAvailable"]);
                }
                catch
                {
                    this.TotalSystemAvailable = 0;
                }
            }
            else
            {
                this.TotalSystemAvailable = 0;
            }
            if (iPhoneproperty.ContainsKey("TotalSystemCapacity"))
            {
                try
                {
                    this.TotalSystemCapacity = long.Parse(iPhoneproperty["TotalSystemCapacity"]);
                }
                catch
                {
                    this.TotalSystemCapacity = 0;
                }
            }
            else
            {
                this.TotalSystemCapacity = 0;
            }
            if (iPhoneproperty.ContainsKey("MobileApplicationUsage"))
            {
                try
                {
                    this.MobileApplicationUsage = long.Parse(iPhoneproperty["MobileApplicationUsage"]);
                }
                catch
                {
                    this.MobileApplicationUsage = 0;
                }
            }
            else
            {
                this.MobileApplicationUsage = 0;
            }
            // UniqueChipID is parsed as decimal text; anything else, such as hex digits, gives 0.
            if (iPhoneproperty.ContainsKey("UniqueChipID"))
            {
                try
                {
                    this.UniqueChipID = long.Parse(iPhoneproperty["UniqueChipID"]);
                }
                catch
                {
                    this.UniqueChipID = 0;
                }
            }
            else
            {
                this.UniqueChipID = 0;
            }

            if (iPhoneproperty.ContainsKey("TimeZoneOffsetFromUTC"))
            {
                try
                {
                    // Convert.ToInt64 gives 0 for null and throws on non-numeric text, which the
                    // catch also turns into 0.
                    this._timeZoneOffsetFromUTC = Convert.ToInt64(iPhoneproperty["TimeZoneOffsetFromUTC"]);
                }
                catch
                {
                    this._timeZoneOffsetFromUTC = 0;
                }
            }
            else
            {
                this._timeZoneOffsetFromUTC = 0;
            }

            // The phone's AirSync flag is the starting value. It can only be raised to true for
            // version 5.0 or later, never cleared, except when Version fails to parse.
            this._isairsync = phone.AirSync;
            LogMessager.WriteDebug(string.Format("Version is {0}", this.Version));
            if (!string.IsNullOrEmpty(this.Version))
            {
                try
                {
                    // For example, "5.1.1" makes it true and "4.3" keeps the phone's flag.
                    if (new Version(this.Version) >= new Version("5.0") && !this._isairsync)
                    {
                        this._isairsync = true;
                    }
                }
                catch
                {
                    // An unparseable Version drops AirSync to false even when the phone reported
                    // it.
                    this._isairsync = false;
                    LogMessager.WriteDebug("Version isn't valid version");
                }
            }
            else
            {
                LogMessager.WriteDebug(string.Format("Version is empty."));
            }
            LogMessager.WriteDebug("GetDeviceInfoMethod run end");
        }

        public override Exception ReadException
        {
            // This device type never records a read error.
            get { return null; }
        }

        public override bool IsIosDevice
        {
            get { return true; }
        }

        public override string FirewireId
        {
            get
            {
                string tmpDeviceId = "";
                if (!string.IsNullOrEmpty(_deviceId))
                {
                    // The first 16 characters of the device id, upper-cased, for example
                    // "abcdef0123456789..." becomes "ABCDEF0123456789". An id of fewer than 16
                    // characters throws here.
                    tmpDeviceId = _deviceId.Substring(0, 16).ToUpper();
                }
                return tmpDeviceId;
            }
        }

        public override string SerialNumber
        {
            get
            {
                // Null or empty serials are returned unchanged; others are trimmed.
                if (!string.IsNullOrEmpty(_serial))
                {
                    return _serial.Trim();
                }
                return _serial;
            }
        }

        public override string SerialNumberForHashing
        {
            // The untrimmed, full device id, not the serial number, feeds the hash.
            get { return _deviceId; }
        }

        public override ZenteVanFamily Family
        {
            get { return _family; }
        }

        public override int FamilyId
        {
            get
            {
                // The numeric value of the family enum, so reordering ZenteVanFamily changes it.
                return (int)(this._family);
            }
        }

        public override List<SupportedArtworkFormat> SupportedArtworkFormats
        {
            get { return this._artworkFormats; }
        }

        public override string RawDeviceDescriptor
        {
            get { return null; }
        }

        public override List<SupportedArtworkFormat> SupportedPhotoFormats
        {
            get
            {
                return this._photoFormats;
            }
        }

        public override string Version { get; set; }

        public override string LatestVersion { get; set; }

        public override string ProType { get; set; }

        public override bool IsSupportiPodcast
        {
            get { return true; }
        }

        public override bool IsAirSync
        {
            get { return this._isairsync; }
        }

        public override bool IsSupportPlaylist
        {
            get { return true; }
        }

        public override long TimeZoneOffsetFromUTC
        {
            get
            {
                return this._timeZoneOffsetFromUTC;
            }
        }

        public override bool IsWifiConnection
        {
            get
            {
                // Only the Wifi connect type counts; any other type gives false.
                if (this._phone.ConnectType == IPhoneConnector.ConnetTypeEnum.Wifi)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
