using Project.AndroidData.Connect;
using Service.Android.Connection;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace Service.Android.Device
{
    /// <summary>
    /// Looks up the connected Android phones by serial number and asks a phone about itself
    /// through adb (run by cmd.exe).
    /// </summary>
    public class AndroidDeviceTool
    {
        public static AndroidDeviceTool Instance { get; } = new AndroidDeviceTool();

        /// <summary>
        /// The phones connected now, in a new collection.
        /// </summary>
        public ObservableCollection<AdbDevice> GetAllAdbDevice()
        {
            return AndroidConnect.Instance.GetAllDevices();
        }

        /// <summary>
        /// The connected phone with this serial number (case ignored), or null; an empty number
        /// (the connected-phone pages ask so) gives the phone connected first.
        /// </summary>
        public AdbDevice GetDeviceFromSerialNumber(string serialNumber)
        {
            return serialNumber == "" ? AndroidConnect.Instance.GetDevice : GetAllAdbDevice().FirstOrDefault(p => string.Equals(p.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The address of the phone's helper app, or null when the phone is not connected.
        /// </summary>
        public string GetDeviceIpAddressBySerialNumber(string serialNumber)
        {
            return GetDeviceFromSerialNumber(serialNumber)?.IP;
        }

        /// <summary>
        /// The phone's name, or "" when it is not connected.
        /// </summary>
        public string GetDeviceNameBySerialNumber(string serialNumber)
        {
            return GetDeviceFromSerialNumber(serialNumber)?.DeviceInfo?.deviceName ?? "";
        }

        /// <summary>
        /// True while the phone is connected and its connection has finished.
        /// </summary>
        public bool IsDeviceAvailable(string serialNumber)
        {
            return GetDeviceFromSerialNumber(serialNumber)?.Status == DeviceStatus.Connected;
        }

        /// <summary>
        /// True when the phone's shell can become root: "su -c id" answers uid=0.
        /// </summary>
        public bool CheckIsRoot(string serialNumber)
        {
            string output = ExecuteCmd(string.Format("adb.exe -s \"{0}\" shell su -c id", (serialNumber ?? "").Replace("\"", "")));
            return output.Contains("uid=0(");
        }

        /// <summary>
        /// Copies the phone's file remotePath to localPath with "adb pull"; true when it arrived.
        /// With isDeleteSource the phone's file is removed after.
        /// </summary>
        public bool DownloadFileByADB(string serialNumber, string remotePath, string localPath, bool isDeleteSource)
        {
            string serial = (serialNumber ?? "").Replace("\"", "");
            ExecuteCmd(string.Format("adb.exe -s \"{0}\" pull \"{1}\" \"{2}\"", serial, (remotePath ?? "").Replace("\"", ""), localPath));
            bool arrived = System.IO.File.Exists(localPath);
            if (arrived && isDeleteSource)
            {
                ExecuteCmd(string.Format("adb.exe -s \"{0}\" shell rm \"{1}\"", serial, (remotePath ?? "").Replace("\"", "")));
            }
            return arrived;
        }

        /// <summary>
        /// Brings the phone's helper app to the front ("am start" of its launch activity); true
        /// when the phone started it.
        /// </summary>
        public bool ActivateApp(string serialNumber)
        {
            string output = ExecuteCmd(string.Format("adb.exe -s \"{0}\" shell am start -n {1}/{2}", (serialNumber ?? "").Replace("\"", ""),
                Core.AndroidConnect.New.Info.DeviceConfig.packageName, Core.AndroidConnect.New.Info.DeviceConfig.activity));
            return output.Contains("Starting:");
        }

        /// <summary>
        /// Opens the helper app's page in the phone's settings (App info), where the user grants
        /// its permissions.
        /// </summary>
        public bool EnterAndroidApplicationInfo(string serialNumber)
        {
            string output = ExecuteCmd(string.Format("adb.exe -s \"{0}\" shell am start -a android.settings.APPLICATION_DETAILS_SETTINGS -d package:{1}",
                (serialNumber ?? "").Replace("\"", ""), Core.AndroidConnect.New.Info.DeviceConfig.packageName));
            return output.Contains("Starting:");
        }

        /// <summary>
        /// A local image file showing the item (a photo, video, message attachment or data item),
        /// or "" when it names none: its thumbnail (else first) URL property is used as it is when
        /// it is a file here, else downloaded into the cache, from its address or, for the file's
        /// path on the phone, from the helper app's thumbnail service.
        /// </summary>
        public string GetThumbnial(string serialNumber, object data)
        {
            var urls = (data?.GetType().GetProperties() ?? new System.Reflection.PropertyInfo[0])
                .Where(p => p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0 && p.Name.EndsWith("Url"))
                .OrderBy(p => p.Name.Contains("Thumbnail") ? 0 : 1)
                .Select(p => p.GetValue(data) as string)
                .Where(u => !string.IsNullOrEmpty(u));
            string url = urls.FirstOrDefault();
            if (url == null)
            {
                return "";
            }
            if (System.IO.File.Exists(url))
            {
                return url;
            }
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
            {
                string ip = GetDeviceIpAddressBySerialNumber(serialNumber);
                if (string.IsNullOrEmpty(ip))
                {
                    return "";
                }
                url = string.Format(Core.AndroidSupport.Utility.AdHttpRequestURLManager.getInstance().requestThumbnailURL, ip, Uri.EscapeDataString(url));
            }
            string folder = System.IO.Path.Combine(Utilities.AppTool.ApplicationTool.GetApplicationCachePath(), "Thumbnail", serialNumber ?? "");
            string name;
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                name = string.Concat(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(url)).Select(b => b.ToString("x2")));
            }
            string file = System.IO.Path.Combine(folder, name + ".img");
            if (System.IO.File.Exists(file))
            {
                return file;
            }
            try
            {
                System.IO.Directory.CreateDirectory(folder);
                using (var client = new System.Net.WebClient())
                {
                    client.DownloadFile(url, file);
                }
                return file;
            }
            catch (System.Net.WebException)
            {
                return "";
            }
        }

        private static string ExecuteCmd(string cmd)
        {
            using (Process p = new Process())
            {
                p.StartInfo.FileName = "cmd.exe";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardInput = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;
                p.Start();
                // The appended "&exit" ends the shell after the command, so ReadToEnd returns.
                p.StandardInput.WriteLine(cmd + "&exit");
                p.StandardInput.Flush();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }
    }
}
