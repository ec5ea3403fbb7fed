/*
 * Checks whether an Android USB interface still lacks a working driver, and installs one.
 * IsInstalled builds a Windows Management Instrumentation (WMI) query for Plug and Play entities
 * with GetQueryPNPString, runs it through GetManagementObjectCollection, and inspects each
 * device's status. Install works on its own: it extracts embedded resources into a fresh temporary
 * folder, runs the bundled installer on the first .inf file it finds, and then deletes the folder.
 */
using Core.Connection.Android.Interface;
using Core.Connection.Android.Utilities;
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using Utilities.ZIP;

namespace Core.Connection.Android.Monitor.USB.Driver
{
    /// <summary>
    /// 安装ADB驱动
    /// </summary>
    internal class ADBDriver : IDriver
    {
        /// <summary>
        /// Returns false only for the first matching device whose Status is "Error" and whose
        /// Caption is not "HDB Interface". A failed query, a matching error device with that
        /// caption, or no error device at all each return true.
        /// </summary>
        public bool IsInstalled()
        {
            var searcher = GetManagementObjectCollection(GetQueryPNPString());
            if (searcher != null)
            {
                foreach (ManagementBaseObject item in searcher)
                {
                    string deviceID = item["PNPDeviceID"] as string;
                    // Only composite-interface IDs match, for example
                    // "USB\VID_18D1&PID_4EE7&MI_01\...", while an ID without an "&MI_nn" segment
                    // is skipped.
                    if (Regex.Match(deviceID, @"VID_[0-9|A-F]{4}&PID_[0-9|A-F]{4}&MI_[0-9]{2}").Success)
                    {
                        System.Diagnostics.Trace.TraceInformation("PNP：" + deviceID);
                        foreach (PropertyData prop in item.Properties)
                        {
                            if ((prop.Value != null) && prop.Name.Equals("Status") && prop.Value.Equals("Error"))
                            {
                                var value = item.Properties["Caption"].Value.ToString();
                                if (value.Equals("HDB Interface"))
                                {
                                    return true;
                                }

                                return false;
                            }
                        }

                        System.Diagnostics.Trace.TraceInformation(
                            "*---------------------------------------------------------*");
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// On failure the error is traced and null is returned instead of an exception, so callers
        /// must check for null, as IsInstalled does.
        /// </summary>
        private ManagementObjectCollection GetManagementObjectCollection(string queryString)
        {
            ManagementObjectCollection results = null;
            try
            {
                results = new ManagementObjectSearcher(queryString).Get();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError($"get ManagementObjectCollection of <{queryString}> failed: {ex.Message}");
            }
            return results;
        }

        /// <summary>
        /// 获取查询的PNP串
        /// </summary>
        private string GetQueryPNPString(ushort vendorID = 0, ushort productID = 0, Guid classGuid = new Guid())
        {
            // In WQL LIKE, "[_]" matches a literal underscore and each bare "_" matches any single
            // character. With the defaults this gives '%VID[_]____&PID[_]____%'; vendorID 0x18D1
            // becomes "VID[_]18D1" through the X4 format.
            string str1 = "";
            if (vendorID == 0)
            {
                if (productID == 0)
                {
                    str1 = "'%VID[_]____&PID[_]____%'";
                }
                else
                {
                    str1 = "'%VID[_]____&PID[_]" + productID.ToString("X4") + "%'";
                }
            }
            else if (productID == 0)
            {
                str1 = "'%VID[_]" + vendorID.ToString("X4") + "&PID[_]____%'";
            }
            else
            {
                str1 = "'%VID[_]" + vendorID.ToString("X4") + "&PID[_]" + productID.ToString("X4") + "%'";
            }
            string str2;
            // A default Guid equals Guid.Empty, so no class filter is added. The "B" format wraps
            // the GUID in braces.
            if (classGuid == Guid.Empty)
            {
                str2 = "SELECT * FROM Win32_PnPEntity WHERE PNPDeviceID LIKE" + str1;
            }
            else
            {
                str2 = "SELECT * FROM Win32_PnPEntity WHERE PNPDeviceID LIKE" + str1 + " AND ClassGuid='" +
                       classGuid.ToString("B") + "'";
            }
            return str2;
        }

        public bool Install()
        {
            bool installed = false;

            // Each call gets a new GUID-named folder, so repeated or concurrent installs never
            // share files.
            string tempPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempPath);

            string driverInstallerPath = Path.Combine(tempPath, "AndroidDriverInstall.exe");
            if (!File.Exists(driverInstallerPath))
            {
                ResourceTool.ReleaseResource("AndroidDriverInstall.exe", driverInstallerPath);
            }

            // The resource is chosen by OS bitness, for example "driver.android_x64.zip" on 64-bit
            // Windows, and saved as driver.zip.
            string driverCompressName = "driver." +
                             (Environment.Is64BitOperatingSystem ? "android_x64.zip" : "android_x32.zip");
            string driversPath = Path.Combine(tempPath, "Driver");
            Directory.CreateDirectory(driversPath);
            string driverCompressPath = Path.Combine(driversPath, "driver.zip");
            ResourceTool.ReleaseResource(driverCompressName, driverCompressPath);
            string driverPath = Path.Combine(driversPath, "driver");
            new FolderToPackTool().Extration(driverCompressPath, driverPath, OperationInType.Folder);

            // Only the top-level files of the extracted folder are searched, and the first name
            // ending in ".inf" (case-insensitive) is passed to the installer.
            var driverInfs = Directory.GetFiles(driverPath).ToList();
            string inf = driverInfs.FirstOrDefault(p => p.ToLower().EndsWith(".inf"));
            if (!string.IsNullOrEmpty(inf))
            {
                var result = ProcessTool.RunProcessWidthExitCode(driverInstallerPath, inf, true);
                System.Diagnostics.Trace.TraceInformation($"install adb driver result: {result}");
                // Success means exit code 1024 exactly; any other code leaves installed false.
                installed = result == 1024;
            }
            else
            {
                System.Diagnostics.Trace.TraceWarning("can not find android driver file(.inf)");
            }

            // Cleanup errors are swallowed so the install result is still returned.
            try
            {
                Directory.Delete(tempPath, true);
            }
            catch (Exception)
            {
            }

            return installed;
        }

        [Obsolete("未实现")]
        public void Uninstall()
        {
        }
    }
}
