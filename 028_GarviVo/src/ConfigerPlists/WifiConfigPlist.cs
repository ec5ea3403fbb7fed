/*
 * Keeps three Wi-Fi switch settings in a binary plist on the device, using a temp local file as
 * the go-between. The file sits in the calriVioConfig folder it shares with AppConfigPlist, under
 * its own file name and the root key "calriVioWifiConfig". The constructor creates the device and
 * local folders as needed, builds the full paths and loads any device file into the properties.
 * CreateConfigFile writes locally, replaces the device file and deletes the local copy; it does
 * not update the properties.
 */
using System;
using System.Collections.Generic;
using GarviVo;
using System.IO;

namespace GarviVo.ConfigerPlists
{
    public class WifiConfigPlist
    {
        ZenteVan zentevan;
        /// <summary>
        /// All three settings start false, and a null device or a missing file leaves them that
        /// way.
        /// </summary>
        private bool _enableWifi;

        public bool EnableWifi
        {
            get { return _enableWifi; }
            set { _enableWifi = value; }
        }
        private bool _enableSwitchUSBToWifi;

        public bool EnableSwitchUSBToWifi
        {
            get { return _enableSwitchUSBToWifi; }
            set { _enableSwitchUSBToWifi = value; }
        }
        private bool _enableSwitchWifiToUSB;

        public bool EnableSwitchWifiToUSB
        {
            get { return _enableSwitchWifiToUSB; }
            set { _enableSwitchWifiToUSB = value; }
        }

        private readonly string ConfigName = "calriVioWifiConfig.plist";
        private readonly string DeviceConfigPath = "calriVioConfig";
        private string configDevicePath = "";
        private string configLocalPath = "";
        public WifiConfigPlist(ZenteVan pod)
        {
            zentevan = pod;
            // A null device stops here, so the paths stay empty and nothing is parsed.
            if (zentevan == null) return;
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
            this.ParseConfigFile();
        }
        /// <summary>
        /// Values are stored as real booleans, not strings as in AppConfigPlist. The keys
        /// SwitchUSBToWifi and SwitchWifiToUSB drop the Enable prefix the properties carry, so they
        /// must match the keys ParseConfigFile reads, not the property names.
        /// </summary>
        public void CreateConfigFile(bool enableWifi, bool switchUSBToWifi, bool switchWifiToUSB)
        {
            Dictionary<string, object> dicRoot = new Dictionary<string, object>();
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("EnableWifi", enableWifi);
            dic.Add("SwitchUSBToWifi", switchUSBToWifi);
            dic.Add("SwitchWifiToUSB", switchWifiToUSB);
            dicRoot.Add("calriVioWifiConfig", dic);
            Utilities.Plist.PListReadWrite.writeBinary(dicRoot, configLocalPath);
            if (zentevan != null)
            {
                FileInfo fi = new FileInfo(configLocalPath);
                // The upload happens only if the local write left a nonempty file. The old device
                // file is deleted first, and a failed local delete is ignored.
                if (fi.Exists && fi.Length > 0)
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
                    catch
                    {
                    }
                }
            }
            GC.Collect();
        }
        private void ParseConfigFile()
        {
            // Runs only from the constructor after its null check. The local copy made here is not
            // deleted.
            if (zentevan.FileSystem.FileExists(configDevicePath))
            {
                zentevan.FileSystem.CopyFileFromDevice(configDevicePath, configLocalPath);
                try
                {
                    Dictionary<string, object> dicAll = (Dictionary<string, object>)Utilities.Plist.PListReadWrite.readPlist(configLocalPath);
                    Dictionary<string, object> dic = null;
                    // An unreadable plist or a root of the wrong type ends in the outer catch with
                    // the properties untouched. A missing root key or an empty dictionary also
                    // leaves them as they were.
                    if (dicAll != null && dicAll.Count > 0)
                    {
                        if (dicAll.ContainsKey("calriVioWifiConfig"))
                        {
                            dic = (Dictionary<string, object>)dicAll["calriVioWifiConfig"];
                        }
                        if (dic != null && dic.Count > 0)
                        {
                            // Each key goes through Convert.ToBoolean: a stored boolean passes
                            // straight through, and a string such as "True" parses. A value that
                            // fails to convert, or a missing key, yields false. Each key has its
                            // own try, so one bad value does not stop the others.
                            if (dic.ContainsKey("EnableWifi"))
                            {
                                try
                                {
                                    this.EnableWifi = Convert.ToBoolean(dic["EnableWifi"]);
                                }
                                catch
                                {
                                    this.EnableWifi = false;
                                }
                            }
                            else
                            {
                                this.EnableWifi = false;
                            }

                            if (dic.ContainsKey("SwitchUSBToWifi"))
                            {
                                try
                                {
                                    this.EnableSwitchUSBToWifi = Convert.ToBoolean(dic["SwitchUSBToWifi"]);
                                }
                                catch
                                {
                                    this.EnableSwitchUSBToWifi = false;
                                }
                            }
                            else
                            {
                                this.EnableSwitchUSBToWifi = false;
                            }

                            if (dic.ContainsKey("SwitchWifiToUSB"))
                            {
                                try
                                {
                                    this.EnableSwitchWifiToUSB = Convert.ToBoolean(dic["SwitchWifiToUSB"]);
                                }
                                catch
                                {
                                    this.EnableSwitchWifiToUSB = false;
                                }
                            }
                            else
                            {
                                this.EnableSwitchWifiToUSB = false;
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
