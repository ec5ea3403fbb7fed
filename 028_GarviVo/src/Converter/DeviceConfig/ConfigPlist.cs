/*
 * Loads and stores conversion settings through two classes. ConfigPlist handles media conversion
 * settings kept as a binary plist on a connected device; RingtoneConfigPlist handles ringtone
 * trimming settings read from a file that CommonTools locates. ConfigPlist builds a device path
 * and a local temp path in its constructor, copies the device file down and parses it into its
 * properties. CreateConfigFile writes a new plist locally and pushes it to the device. Missing or
 * unreadable values leave the field defaults, and parse errors inside ConfigPlist are swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviVo.Converter.MediaEntity;
using ToolsHelper.Tool;
using ToolsHelper.SysLog;
using System.IO;
namespace GarviVo.Converter.DeviceConfig
{
    public class ConfigPlist
    {
        #region Field
        /// <summary>
        /// The same folder and file names are used on both sides: the device holds
        /// ControlPath/calriVioConfig/calriVioConvertConfig.plist, and the local copy sits in the
        /// session temp folder under the same names.
        /// </summary>
        private readonly string ConfigName = "calriVioConvertConfig.plist";
        private readonly string DeviceConfigPath = "calriVioConfig";
        private string configDevicePath = "";
        private string configLocalPath = "";
        #endregion
        #region Prop
        /// <summary>
        /// The field initializers are the defaults that apply when there is no device, no device
        /// file or no matching key: MPEG4 video, automatic sizing, AAC audio and high quality.
        /// </summary>
        public MediaFormatEnum MediaFormat//视频转换格式
        {
            get { return _mediaFormat; }
            set { _mediaFormat = value; }
        }
        private MediaFormatEnum _mediaFormat = MediaFormatEnum.MPEG4;
        public bool AutoSize//视频转换自动调整大小
        {
            get { return _autoSize; }
            set { _autoSize = value; }
        }
        private bool _autoSize = true;
        public MediaFormatEnum AudioFormat//音频转换格式
        {
            get { return _audioFormat; }
            set { _audioFormat = value; }
        }
        private MediaFormatEnum _audioFormat = MediaFormatEnum.AAC;
        private bool _mediaNoConvert = false;
        public bool MediaNoConvert
        {
            get { return _mediaNoConvert; }
            set { _mediaNoConvert = value; }
        }

        private bool _audioNoConvert = false;
        public bool AudioNoConvert
        {
            get { return _audioNoConvert; }
            set { _audioNoConvert = value; }
        }
        /// <summary>
        /// 音视频转换质量
        /// </summary>
        public QualityTypeEnum Quality
        {
            get { return _quality; }
            set { _quality = value; }
        }
        private QualityTypeEnum _quality = QualityTypeEnum.HighQuality;
        #endregion

        #region Constructor
        /// <summary>
        /// With a null device nothing is set up, both paths stay empty and the properties keep
        /// their defaults. The device directory is created if it is missing, before the file name
        /// is appended. Backslashes from Path.Combine are then turned into '/' so the device path
        /// uses '/' only.
        /// </summary>
        public ConfigPlist(ZenteVan pod)
        {
            zentevan = pod;
            if (zentevan != null)
            {
                configDevicePath = System.IO.Path.Combine(zentevan.FileSystem.ZenteVanControlPath, DeviceConfigPath);
                if (!zentevan.FileSystem.DirectoryExists(configDevicePath))
                {
                    zentevan.FileSystem.CreateDirectory(configDevicePath);
                }
                configDevicePath = System.IO.Path.Combine(configDevicePath, ConfigName);
                configDevicePath = configDevicePath.Replace("\\", "/");
                configLocalPath = System.IO.Path.Combine(zentevan.Session.TempFilesPath, DeviceConfigPath);
                if (!Directory.Exists(configLocalPath))
                {
                    Directory.CreateDirectory(configLocalPath);
                }
                configLocalPath = System.IO.Path.Combine(configLocalPath, ConfigName);
                ParseConfigFile();
            }
        }
        #endregion
        private ZenteVan zentevan = null;
        #region Method
        /// <summary>
        /// 根据配置控制信息构造编码vide/audio的格式
        /// </summary>
        public void CreateConfigFile(MediaFormatEnum ConvertFormat, bool AutoSize, MediaFormatEnum AudioFormat, QualityTypeEnum Quality)
        {
            // Writes root, then "calriVioConvertConfig", then four keys. Enum values are stored by
            // name, such as MPEG4, and AutoSize is stored as a boolean; ParseConfigFile reads the
            // same layout. The arguments do not change this instance's properties, which are read
            // again only by ParseConfigFile, called from the constructor.
            Dictionary<string, object> rootDICT = new Dictionary<string, object>();
            Dictionary<string, object> configDICT = new Dictionary<string, object>();
            configDICT.Add("MediaFormat", ConvertFormat.ToString());
            configDICT.Add("AutoSize", AutoSize);
            configDICT.Add("AudioFormat", AudioFormat.ToString());
            configDICT.Add("Quality", Quality.ToString());
            rootDICT.Add("calriVioConvertConfig", configDICT);
            Utilities.Plist.PListReadWrite.writeBinary(rootDICT, configLocalPath);
            // The device copy is replaced only if the local file was written and is non-empty. The
            // old device file is deleted first, and the local copy is removed afterwards, with any
            // failure to remove it ignored.
            if (zentevan != null)
            {
                FileInfo fileInfo = new FileInfo(configLocalPath);
                if (fileInfo.Exists && fileInfo.Length > 0)
                {
                    if (zentevan.FileSystem.FileExists(configDevicePath))
                    {
                        zentevan.FileSystem.DeleteFile(configDevicePath);
                    }
                    zentevan.FileSystem.CopyFileToDevice(configLocalPath, configDevicePath);
                    try
                    {
                        File.Delete(configLocalPath);
                    }
                    catch { }
                }
            }
            GC.Collect();
        }

        /// <summary>
        /// Called only from the constructor after its null check, so zentevan is used here without
        /// checking.
        /// </summary>
        private void ParseConfigFile()
        {
            // If the device has no config file, nothing is read and the properties keep their
            // current values. The copied file is parsed inside a catch-all, so a root that is not
            // a dictionary, or a cast that fails part way, leaves the properties set so far and
            // leaves the rest unchanged.
            if (zentevan.FileSystem.FileExists(configDevicePath))
            {
                zentevan.FileSystem.CopyFileFromDevice(configDevicePath, configLocalPath);
                if (File.Exists(configLocalPath))
                {
                    try
                    {
                        Dictionary<string, object> rootDICT = (Dictionary<string, object>)Utilities.Plist.PListReadWrite.readPlist(configLocalPath);
                        Dictionary<string, object> configDICT = null;
                        if (rootDICT != null && rootDICT.Count > 0)
                        {
                            if (rootDICT.ContainsKey("calriVioConvertConfig"))
                            {
                                configDICT = (Dictionary<string, object>)rootDICT["calriVioConvertConfig"];
                            }
                            if (configDICT != null && configDICT.Count > 0)
                            {
                                string value = "";
                                if (configDICT.ContainsKey("MediaFormat"))
                                {
                                    value = configDICT["MediaFormat"].ToString().ToLower();
                                    LogMessager.WriteDebug(string.Format("Config'MediaFormat is {0}", value));
                                    // Values are lowered and matched by substring, in this order.
                                    // So "MPEG4" written by CreateConfigFile matches "mpeg4", and
                                    // any unrecognised text falls back to MPEG4. A missing key
                                    // leaves the property as it was.
                                    if (value.Contains("mpeg4"))
                                    {
                                        MediaFormat = MediaFormatEnum.MPEG4;
                                    }
                                    else if (value.Contains("h264"))
                                    {
                                        MediaFormat = MediaFormatEnum.H264;
                                    }
                                    else if (value.Contains("nomediaconvert"))
                                    {
                                        MediaFormat = MediaFormatEnum.noMediaConvert;
                                    }
                                    else
                                    {
                                        MediaFormat = MediaFormatEnum.MPEG4;
                                    }
                                }

                                // A missing AutoSize key forces true, while a value that
                                // Convert.ToBoolean rejects leaves the previous value.
                                if (configDICT.ContainsKey("AutoSize"))
                                {
                                    try
                                    {
                                        AutoSize = Convert.ToBoolean(configDICT["AutoSize"]);
                                    }
                                    catch
                                    {
                                    }

                                }
                                else
                                {
                                    AutoSize = true;
                                }

                                if (configDICT.ContainsKey("AudioFormat"))
                                {
                                    value = configDICT["AudioFormat"].ToString().ToLower();
                                    LogMessager.WriteDebug(string.Format("Config'AudioFormat is {0}", value));
                                    // The "aac" test runs before the "mp" test, so a value
                                    // containing both becomes AAC. Any value containing "mp" but
                                    // not "aac" becomes MP before the "noaudiaconvert" test is
                                    // reached.
                                    if (value.Contains("aac"))
                                    {
                                        AudioFormat = MediaFormatEnum.AAC;
                                    }
                                    else if (value.Contains("mp"))
                                    {
                                        AudioFormat = MediaFormatEnum.MP;
                                    }
                                    else if (value.Contains("noaudiaconvert"))
                                    {
                                        AudioFormat = MediaFormatEnum.noAudiaConvert;
                                    }
                                    else
                                    {
                                        AudioFormat = MediaFormatEnum.AAC;
                                    }
                                }

                                if (configDICT.ContainsKey("Quality"))
                                {
                                    value = configDICT["Quality"].ToString().ToLower();
                                    LogMessager.WriteDebug(string.Format("Config'Quality is {0}", value));
                                    // Unrecognised quality text falls back to HighQuality; a
                                    // missing key leaves the property unchanged.
                                    if (value.Contains("highquality"))
                                    {
                                        Quality = QualityTypeEnum.HighQuality;
                                    }
                                    else if (value.Contains("lowquality"))
                                    {
                                        Quality = QualityTypeEnum.LowQuality;
                                    }
                                    else
                                    {
                                        Quality = QualityTypeEnum.HighQuality;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    LogMessager.WriteDebug(string.Format("local catch file {0} exsit state is {1}", configLocalPath, false));
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// Reads the ringtone trim settings once, in the constructor: a start offset in seconds, a
    /// length choice, and AllSkip, which both parse paths set to false.
    /// </summary>
    public class RingtoneConfigPlist
    {
        #region Field
        private string configDevicePath = "";
        private string configLocalPath = "";
        #endregion
        #region Prop
        public double StartSecond
        {
            get { return _startSecond; }
            set { _startSecond = value; }
        }
        private double _startSecond = 0.0;
        public RingtoneSizeEnum ConvertSize
        {
            get { return _convertSize; }
            set { _convertSize = value; }
        }
        private RingtoneSizeEnum _convertSize = RingtoneSizeEnum.Sec40;
        public bool AllSkip
        {
            get { return _allSkip; }
            set { _allSkip = value; }
        }
        private bool _allSkip = false;
        #endregion

        #region Constructor
        public RingtoneConfigPlist()
        {
            ParseConfigFile();
        }
        #endregion

        #region Method
        private void ParseConfigFile()
        {
            // A failure to locate the settings file is logged and treated like a missing file, so
            // the defaults of 0 s, Sec40 and false apply. An exception from
            // ReadExportSettingConfig is not caught here.
            string spath = "";
            try
            {
                spath = CommonTools.GetRingtoneSettingConfig();
            }
            catch (Exception ex)
            {
                spath = "";
                LogMessager.WriteInfo("Get Export Setting exception:" + ex.Message);
            }
            Dictionary<string, object> rootDICT = null;
            if (!string.IsNullOrEmpty(spath) && File.Exists(spath))
            {
                rootDICT = CommonTools.ReadExportSettingConfig(spath);
            }

            if (rootDICT == null || rootDICT.Count == 0)
            {
                StartSecond = 0;
                ConvertSize = RingtoneSizeEnum.Sec40;
                AllSkip = false;
            }
            else
            {
                string StartMinuteValue = ""; string StartSecondValue = "";
                // A key with a null value falls back to "01" minutes or "00" seconds, while an
                // absent key leaves an empty string, which ConvertMinuteSecondText reads as 0. So
                // a null StartMinute means a 60 s start, but a missing one means 0 s.
                if (rootDICT.ContainsKey("StartMinute"))
                {
                    StartMinuteValue = rootDICT["StartMinute"] != null ? rootDICT["StartMinute"].ToString() : "01";
                }
                if (rootDICT.ContainsKey("StartSecond"))
                {
                    StartSecondValue = rootDICT["StartSecond"] != null ? rootDICT["StartSecond"].ToString() : "00";
                }
                string rlValue = "40sec";
                if (rootDICT.ContainsKey("RingtoneLength"))
                {
                    rlValue = rootDICT["RingtoneLength"] != null ? rootDICT["RingtoneLength"].ToString() : "40sec";
                }

                // Matching is exact and case-sensitive: "40sec" and "25sec" pick the fixed
                // lengths, "original" picks SecRest, and anything else, including "40 sec" or
                // "Original", gives Sec40.
                switch (rlValue)
                {
                    case "40sec":
                        ConvertSize = RingtoneSizeEnum.Sec40;
                        break;
                    case "25sec":
                        ConvertSize = RingtoneSizeEnum.Sec25;
                        break;
                    case "original":
                        ConvertSize = RingtoneSizeEnum.SecRest;
                        break;
                    default:
                        ConvertSize = RingtoneSizeEnum.Sec40;
                        break;
                }


                StartSecond = ConvertMinuteSecondText(StartMinuteValue, StartSecondValue);
                AllSkip = false;
            }
        }

        /// <summary>
        /// Combines minutes and seconds into total seconds, and any part that is empty or not an
        /// integer counts as 0. For "1" and "30" the result is 30 + 1 * 60 = 90; for "2" and "x" it
        /// is 120.
        /// </summary>
        private double ConvertMinuteSecondText(string Minute, string Second)
        {
            Int32 third = 0;
            if (!string.IsNullOrEmpty(Minute))
            {
                try { third = Convert.ToInt32(Minute); }
                catch { third = 0; }
            }
            int scend = 0;
            try
            {
                scend = Convert.ToInt32(Second);
            }
            catch
            {
                scend = 0;
            }
            return scend + third * 60;
        }
        #endregion
    }
}
