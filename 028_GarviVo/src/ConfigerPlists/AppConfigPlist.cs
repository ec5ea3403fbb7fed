/*
 * Keeps app export and install preferences in a binary plist on the device, with a temp local file
 * as the go-between for every read and write. The constructor builds both paths, creates the
 * device and local folders when needed, and then loads any existing device file into the six
 * properties. CreateConfigFile writes the given values locally, replaces the device file with them
 * and removes the local copy. It does not change the properties, so they keep their old values
 * until they are set or a new instance parses the file. Reads and writes share only the two path
 * fields and the root key "calriVioAppConfig".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviVo;
using System.IO;

namespace GarviVo.ConfigerPlists
{
    public class AppConfigPlist
    {
        /// <summary>
        /// Device handle. When it is null, both paths stay empty and nothing is read from the
        /// device.
        /// </summary>
        ZenteVan zentevan;
        /// <summary>
        /// The three export modes have no initializer, so they hold the enum's zero value unless
        /// ParseConfigFile finds a readable file.
        /// </summary>
        private IPhoneConnector.ArchiveTypeEnum _appExportToiTunesType;

        public IPhoneConnector.ArchiveTypeEnum AppExportToiTunesType
        {
            get { return _appExportToiTunesType; }
            set { _appExportToiTunesType = value; }
        }
        private IPhoneConnector.ArchiveTypeEnum _appExportToPCType;

        public IPhoneConnector.ArchiveTypeEnum AppExportToPCType
        {
            get { return _appExportToPCType; }
            set { _appExportToPCType = value; }
        }
        private IPhoneConnector.ArchiveTypeEnum _appExportToDeviceType;

        public IPhoneConnector.ArchiveTypeEnum AppExportToDeviceType
        {
            get { return _appExportToDeviceType; }
            set { _appExportToDeviceType = value; }
        }
        /// <summary>
        /// These are the defaults used when no file is read: import just data and upgrade are true,
        /// and downgrade is false. Parsing uses the same defaults for a missing key.
        /// </summary>
        private bool _isAppImportJustData = true;

        public bool IsAppImportJustData
        {
            get { return _isAppImportJustData; }
            set { _isAppImportJustData = value; }
        }
        private bool _isAppUpgrade = true;

        public bool IsAppUpgrade
        {
            get { return _isAppUpgrade; }
            set { _isAppUpgrade = value; }
        }
        private bool _isAppDowngrade;

        public bool IsAppDowngrade
        {
            get { return _isAppDowngrade; }
            set { _isAppDowngrade = value; }
        }

        /// <summary>
        /// The folder name and the file name are the same on the device side and the local side.
        /// </summary>
        private readonly string ConfigName = "calriVioAppConfig.plist";
        private readonly string DeviceConfigPath = "calriVioConfig";
        private string configDevicePath = "";
        private string configLocalPath = "";
        public AppConfigPlist(ZenteVan pod)
        {
            zentevan = pod;
            // With a null device the constructor returns before building paths or parsing, so
            // every property keeps its initial value.
            if (zentevan == null) return;
            // The device folder is created before the file name is appended. Example:
            // ZenteVanControlPath/calriVioConfig/calriVioAppConfig.plist on the device, and
            // TempFilesPath/calriVioConfig/calriVioAppConfig.plist locally.
            configDevicePath = System.IO.Path.Combine(zentevan.FileSystem.ZenteVanControlPath, DeviceConfigPath);
            if (!zentevan.FileSystem.DirectoryExists(configDevicePath))
            {
                zentevan.FileSystem.CreateDirectory(configDevicePath);
            }
            configDevicePath = System.IO.Path.Combine(configDevicePath, ConfigName);
            configLocalPath = System.IO.Path.Combine(zentevan.Session.TempFilesPath, DeviceConfigPath);

            if (!Directory.Exists(configLocalPath))
            {
                Directory.CreateDirectory(configLocalPath);
            }
            configLocalPath = System.IO.Path.Combine(configLocalPath, ConfigName);
            // Parsing runs last, once both paths point at the file itself rather than at its
            // folder.
            this.ParseConfigFile();
        }
        /// <summary>
        /// Saves the six values as strings under the root key: enums by name through ToString, and
        /// bools as "True" or "False". ParseConfigFile reads them back by lowercase substring
        /// match.
        /// </summary>
        public void CreateConfigFile(IPhoneConnector.ArchiveTypeEnum ExportToiTunesType,
            IPhoneConnector.ArchiveTypeEnum ExportToPCType, IPhoneConnector.ArchiveTypeEnum ExportToDeviceType,
            bool IsImportJustData, bool IsUpgrade, bool IsDowngrade)
        {
            Dictionary<string, object> dicRoot = new Dictionary<string, object>();
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("AppExportToiTunesType", ExportToiTunesType.ToString());
            dic.Add("AppExportToPCType", ExportToPCType.ToString());
            dic.Add("AppExportToDeviceType", ExportToDeviceType.ToString());
            dic.Add("IsAppImportJustData", IsImportJustData.ToString());
            dic.Add("IsAppUpgrade", IsUpgrade.ToString());
            dic.Add("IsAppDowngrade", IsDowngrade.ToString());
            dicRoot.Add("calriVioAppConfig", dic);
            // The plist is written locally first. The device is touched only if the local file
            // exists with a nonzero length, so a missing or empty write leaves the old device file
            // in place.
            Utilities.Plist.PListReadWrite.writeBinary(dicRoot, configLocalPath);
            if (zentevan != null)
            {
                FileInfo fi = new FileInfo(configLocalPath);
                if (fi.Exists && fi.Length > 0)
                {
                    // The old device file is deleted before the copy, so the new one fully
                    // replaces it.
                    if (zentevan.FileSystem.FileExists(configDevicePath))
                    {
                        zentevan.FileSystem.DeleteFile(configDevicePath);
                    }
                    zentevan.FileSystem.CopyFileToDevice(configLocalPath, configDevicePath);
                    // The local temp copy is removed after the upload. A failed delete is ignored
                    // and does not affect the device copy.
                    try
                    {
                        File.Delete(configLocalPath);
                    }
                    catch
                    {
                    }
                }
            }
            GC.Collect();
        }
        /// <summary>
        /// Called only from the constructor after its null check, so zentevan is non-null here.
        /// When the device has no file, nothing is copied and the properties keep their initial
        /// values.
        /// </summary>
        private void ParseConfigFile()
        {
            if (zentevan.FileSystem.FileExists(configDevicePath))
            {
                // The device file is copied to the local path and read from there; this local copy
                // is not removed afterwards.
                zentevan.FileSystem.CopyFileFromDevice(configDevicePath, configLocalPath);
                try
                {
                    // A missing root key or an empty dictionary leaves all properties unchanged.
                    // Any exception, including a failed cast of the root or inner value, is
                    // swallowed by the outer catch, and properties set before it keep their new
                    // values.
                    Dictionary<string, object> dicAll = (Dictionary<string, object>)Utilities.Plist.PListReadWrite.readPlist(configLocalPath);
                    Dictionary<string, object> dic = null;
                    if (dicAll != null && dicAll.Count > 0)
                    {
                        if (dicAll.ContainsKey("calriVioAppConfig"))
                        {
                            dic = (Dictionary<string, object>)dicAll["calriVioAppConfig"];
                        }
                        if (dic != null && dic.Count > 0)
                        {
                            string str = "";
                            // Enum values are matched by lowercase substring, checked in order.
                            // Anything containing "all" becomes All; otherwise anything containing
                            // "applicationonly" becomes ApplicationsOnly; otherwise the value is
                            // DocumentsData. Example: "All" lowercases to "all", which gives All.
                            // A missing key also gives All.
                            if (dic.ContainsKey("AppExportToiTunesType"))
                            {
                                str = dic["AppExportToiTunesType"].ToString().ToLower();
                                if (str.Contains("all"))
                                {
                                    AppExportToiTunesType = IPhoneConnector.ArchiveTypeEnum.All;
                                }
                                else if (str.Contains("applicationonly"))
                                {
                                    AppExportToiTunesType = IPhoneConnector.ArchiveTypeEnum.ApplicationsOnly;
                                }
                                else
                                {
                                    AppExportToiTunesType = IPhoneConnector.ArchiveTypeEnum.DocumentsData;
                                }
                            }
                            else
                            {
                                AppExportToiTunesType = IPhoneConnector.ArchiveTypeEnum.All;
                            }

                            // The same substring rules and the same All fallback apply to the PC
                            // export mode.
                            if (dic.ContainsKey("AppExportToPCType"))
                            {
                                str = dic["AppExportToPCType"].ToString().ToLower();
                                if (str.Contains("all"))
                                {
                                    AppExportToPCType = IPhoneConnector.ArchiveTypeEnum.All;
                                }
                                else if (str.Contains("applicationonly"))
                                {
                                    AppExportToPCType = IPhoneConnector.ArchiveTypeEnum.ApplicationsOnly;
                                }
                                else
                                {
                                    AppExportToPCType = IPhoneConnector.ArchiveTypeEnum.DocumentsData;
                                }
                            }
                            else
                            {
                                AppExportToPCType = IPhoneConnector.ArchiveTypeEnum.All;
                            }

                            // The same rules apply again for the device export mode.
                            if (dic.ContainsKey("AppExportToDeviceType"))
                            {
                                str = dic["AppExportToDeviceType"].ToString().ToLower();
                                if (str.Contains("all"))
                                {
                                    AppExportToDeviceType = IPhoneConnector.ArchiveTypeEnum.All;
                                }
                                else if (str.Contains("applicationonly"))
                                {
                                    AppExportToDeviceType = IPhoneConnector.ArchiveTypeEnum.ApplicationsOnly;
                                }
                                else
                                {
                                    AppExportToDeviceType = IPhoneConnector.ArchiveTypeEnum.DocumentsData;
                                }
                            }
                            else
                            {
                                AppExportToDeviceType = IPhoneConnector.ArchiveTypeEnum.All;
                            }

                            // A bool counts as true when its lowercased text contains "true":
                            // "True" becomes "true", which gives true, while "False" or any other
                            // text gives false. A missing key falls back to true here and for
                            // IsAppUpgrade, but to false for IsAppDowngrade.
                            if (dic.ContainsKey("IsAppImportJustData"))
                            {
                                str = dic["IsAppImportJustData"].ToString().ToLower();
                                if (str.Contains("true"))
                                {
                                    IsAppImportJustData = true;
                                }
                                else
                                {
                                    IsAppImportJustData = false;
                                }
                            }
                            else
                            {
                                IsAppImportJustData = true;
                            }

                            if (dic.ContainsKey("IsAppUpgrade"))
                            {
                                str = dic["IsAppUpgrade"].ToString().ToLower();
                                if (str.Contains("true"))
                                {
                                    IsAppUpgrade = true;
                                }
                                else
                                {
                                    IsAppUpgrade = false;
                                }
                            }
                            else
                            {
                                IsAppUpgrade = true;
                            }

                            if (dic.ContainsKey("IsAppDowngrade"))
                            {
                                str = dic["IsAppDowngrade"].ToString().ToLower();
                                if (str.Contains("true"))
                                {
                                    IsAppDowngrade = true;
                                }
                                else
                                {
                                    IsAppDowngrade = false;
                                }
                            }
                            else
                            {
                                IsAppDowngrade = false;
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }
    }
}
