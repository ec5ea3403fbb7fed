using System;
using System.Collections.Generic;
using System.IO;
using Utilities.Plist;
using ToolsHelper.SysLog;

namespace IPhoneConnector
{
    public delegate void FileCopyProgressHandler(long fileLength, long bytesCopied, int byteCopy);

    public delegate void AppProxyProgressHandler(byte[] data);

    /// <summary>
    /// One connected iPhone: its lockdown values, and its media file system through an AFC
    /// connection (AppleMobileDeviceAPI). Device paths are '/' separated from the media root.
    /// </summary>
    public partial class IPhone
    {
        private const int BufferSize = 64 * 1024;

        private readonly IntPtr _deviceHandle;
        private IntPtr _afcService = IntPtr.Zero;
        private IntPtr _afcHandle = IntPtr.Zero;
        private bool _connected;
        private Dictionary<string, string> _iPhoneProperty = new Dictionary<string, string>();

        public event EventHandler Disconnected;

        public event FileCopyProgressHandler FileCopyProgress;

        public event AppProxyProgressHandler AppProxyProgreeEvent;

        /// <summary>
        /// Connects to the device, starts a session, reads its values and opens AFC. On failure
        /// IsConnected stays false.
        /// </summary>
        public IPhone(IntPtr deviceHandle)
        {
            _deviceHandle = deviceHandle;
            ConnectType = ConnetTypeEnum.USBConnect;
            if (AMDeviceConnectOrCheck() != 0 || AMDeviceStartSession() != 0)
            {
                LogMessager.WriteInfo("IPhone connect or session failed.");
                return;
            }
            foreach (string key in new[] { "SerialNumber", "ProductVersion", "UniqueDeviceID", "DeviceName", "DeviceClass", "DeviceColor", "ProductType", "PasswordProtected" })
            {
                string value = CopyValueForStr(null, key);
                if (value != null)
                {
                    _iPhoneProperty[key] = value;
                }
            }
            int result = AppleMobileDeviceAPI.AMDeviceStartService(_deviceHandle, "com.apple.afc", ref _afcService, IntPtr.Zero);
            if (result == 0)
            {
                result = AppleMobileDeviceAPI.AFCConnectionOpen(_afcService, 0, ref _afcHandle);
            }
            if (result != 0)
            {
                LogMessager.WriteInfo("IPhone AFC service failed:" + result);
                return;
            }
            _connected = true;
        }

        public IntPtr DeviceHandle
        {
            get { return _deviceHandle; }
        }

        public bool IsConnected
        {
            get { return _connected; }
        }

        public ConnetTypeEnum ConnectType { get; set; }

        /// <summary>
        /// The lockdown values read at connection (ProductType, DeviceClass, DeviceColor, ...).
        /// </summary>
        public Dictionary<string, string> IPhoneProperty
        {
            get { return _iPhoneProperty; }
        }

        public string SerialNumber
        {
            get { return Property("SerialNumber"); }
        }

        public string ProductVersion
        {
            get { return Property("ProductVersion"); }
        }

        public string DeviceId
        {
            get { return Property("UniqueDeviceID"); }
        }

        public Version Device_VERSION
        {
            get
            {
                Version version;
                string text = ProductVersion;
                if (!string.IsNullOrEmpty(text) && text.IndexOf('.') < 0)
                {
                    text += ".0";
                }
                return Version.TryParse(text, out version) ? version : new Version(0, 0);
            }
        }

        /// <summary>
        /// True when the device is locked with a passcode that must be typed in before it trusts
        /// this computer.
        /// </summary>
        public bool IsInputPass
        {
            get { return string.Equals(Property("PasswordProtected"), "true", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// The root file system connection of a jailbroken device; null on a device that is not.
        /// </summary>
        public IPhone JailbreakIPhone { get; set; }

        /// <summary>
        /// Whether the device takes media over the air-traffic sync service rather than through
        /// its music database files; IPhoneDeviceInfo raises it for iOS 5 and later.
        /// </summary>
        public bool AirSync { get; set; }

        public bool SupportWifi { get; set; }

        public bool WifiState { get; set; }

        /// <summary>
        /// AFC connection into an application's container (house arrest), set by the
        /// application tools.
        /// </summary>
        public IntPtr AppAFCHandle { get; set; }

        /// <summary>
        /// Whether AppAFCHandle is open.
        /// </summary>
        public bool IsAppAFCHandle { get; set; }

        private string Property(string key)
        {
            string value;
            return _iPhoneProperty.TryGetValue(key, out value) ? value : "";
        }

        public int AMDeviceConnectOrCheck()
        {
            return AppleMobileDeviceAPI.AMDeviceConnect(_deviceHandle);
        }

        public int AMDeviceStartSession()
        {
            return AppleMobileDeviceAPI.AMDeviceStartSession(_deviceHandle);
        }

        public void DeviceStopSession()
        {
            AppleMobileDeviceAPI.AMDeviceStopSession(_deviceHandle);
        }

        /// <summary>
        /// Closes AFC and the connection, and tells the listeners.
        /// </summary>
        public void DeviceDisconnect()
        {
            if (_afcHandle != IntPtr.Zero)
            {
                AppleMobileDeviceAPI.AFCConnectionClose(_afcHandle);
                _afcHandle = IntPtr.Zero;
            }
            AppleMobileDeviceAPI.AMDeviceStopSession(_deviceHandle);
            AppleMobileDeviceAPI.AMDeviceDisconnect(_deviceHandle);
            bool wasConnected = _connected;
            _connected = false;
            if (wasConnected)
            {
                Disconnected?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A lockdown value as text: a string as it is, any other value as an XML plist;
        /// null when the device has none.
        /// </summary>
        public string CopyValueForStr(string domain, string key)
        {
            object value = AppleMobileDeviceAPI.AMDeviceCopyValue(_deviceHandle, domain, key);
            if (value == null)
            {
                return null;
            }
            if (value is string || value.GetType().IsPrimitive)
            {
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            return PListReadWrite.writeXml(value);
        }

        /// <summary>
        /// Any plist bytes (binary or XML) as XML plist bytes.
        /// </summary>
        public byte[] FormatPlistToXMLData(byte[] data)
        {
            return System.Text.Encoding.UTF8.GetBytes(PListReadWrite.writeXml(PListReadWrite.readPlist(data)));
        }

        /// <summary>
        /// Joins two device paths with one '/'.
        /// </summary>
        public string FullPath(string path1, string path2)
        {
            string left = (path1 ?? "").Replace('\\', '/').TrimEnd('/');
            string right = (path2 ?? "").Replace('\\', '/').TrimStart('/');
            return left + "/" + right;
        }

        /// <summary>
        /// The AFC connection of the media file system, for IPhoneFile.
        /// </summary>
        internal IntPtr AFCHandle
        {
            get { return _afcHandle; }
        }

        private Dictionary<string, string> FileInfoDict(string path)
        {
            Dictionary<string, string> info;
            if (!_connected || AppleMobileDeviceAPI.AFCFileInfoOpen(_afcHandle, path, out info) != 0)
            {
                return null;
            }
            return info;
        }

        public bool ItemExists(string path)
        {
            return FileInfoDict(path) != null;
        }

        public bool IsDirectory(string path)
        {
            Dictionary<string, string> info = FileInfoDict(path);
            return info != null && info["st_ifmt"] == "S_IFDIR";
        }

        /// <summary>
        /// Type, size, name and times of a device item; null when it does not exist.
        /// </summary>
        public IPhoneFileInfo GetFileInfo(string path)
        {
            Dictionary<string, string> info = FileInfoDict(path);
            if (info == null)
            {
                return null;
            }
            long size = long.Parse(info["st_size"]);
            string trimmed = path.Replace('\\', '/').TrimEnd('/');
            return new IPhoneFileInfo
            {
                Type = info["st_ifmt"] == "S_IFDIR" ? FileType.Folder : FileType.File,
                Size = size,
                FileSize = size.ToString(),
                Path = path,
                Name = trimmed.Substring(trimmed.LastIndexOf('/') + 1),
                LastEdited = long.Parse(info["st_mtime"]),
                BirthTime = long.Parse(info["st_birthtime"])
            };
        }

        public long GetFileSize(string path)
        {
            IPhoneFileInfo info = GetFileInfo(path);
            return info == null ? 0 : info.Size;
        }

        /// <summary>
        /// When the item was made on the device (local time); DateTime.MinValue when it is missing.
        /// </summary>
        public DateTime GetFileCreateTime(string path)
        {
            IPhoneFileInfo info = GetFileInfo(path);
            if (info == null)
            {
                return DateTime.MinValue;
            }
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddTicks(info.BirthTime / 100).ToLocalTime();
        }

        /// <summary>
        /// The names in a device folder (without "." and ".."); empty when it cannot be read.
        /// </summary>
        private List<string> ReadDirectory(string path)
        {
            List<string> names = new List<string>();
            IntPtr dir = IntPtr.Zero;
            if (!_connected || AppleMobileDeviceAPI.AFCDirectoryOpen(_afcHandle, path, ref dir) != 0)
            {
                return names;
            }
            string name;
            while (AppleMobileDeviceAPI.AFCDirectoryRead(_afcHandle, dir, out name) == 0 && name != null)
            {
                if (name != "." && name != "..")
                {
                    names.Add(name);
                }
            }
            AppleMobileDeviceAPI.AFCDirectoryClose(_afcHandle, dir);
            return names;
        }

        public List<IPhoneFileInfo> GetItemsInDirectory(string path)
        {
            return GetItemsInDirectory(path, DirectoryItems.All);
        }

        public List<IPhoneFileInfo> GetItemsInDirectory(string path, DirectoryItems items)
        {
            List<IPhoneFileInfo> result = new List<IPhoneFileInfo>();
            foreach (string name in ReadDirectory(path))
            {
                IPhoneFileInfo info = GetFileInfo(FullPath(path, name));
                if (info == null)
                {
                    continue;
                }
                if (items == DirectoryItems.All
                    || (items == DirectoryItems.Files && info.Type == FileType.File)
                    || (items == DirectoryItems.Folders && info.Type == FileType.Folder))
                {
                    result.Add(info);
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the path of every file under a device folder, its subfolders included.
        /// </summary>
        public void GetItemPaths(string path, ref List<string> paths)
        {
            if (paths == null)
            {
                paths = new List<string>();
            }
            foreach (IPhoneFileInfo info in GetItemsInDirectory(path))
            {
                if (info.Type == FileType.Folder)
                {
                    GetItemPaths(info.Path, ref paths);
                }
                else
                {
                    paths.Add(info.Path);
                }
            }
        }

        /// <summary>
        /// Adds the bytes of every file under a device folder to size.
        /// </summary>
        public void GetItemSize(string path, ref long size)
        {
            foreach (IPhoneFileInfo info in GetItemsInDirectory(path))
            {
                if (info.Type == FileType.Folder)
                {
                    GetItemSize(info.Path, ref size);
                }
                else
                {
                    size += info.Size;
                }
            }
        }

        public bool CreateDirectory(string path)
        {
            return _connected && AppleMobileDeviceAPI.AFCDirectoryCreate(_afcHandle, path) == 0;
        }

        public bool DeleteFile(string path)
        {
            return _connected && AppleMobileDeviceAPI.AFCRemovePath(_afcHandle, path) == 0;
        }

        /// <summary>
        /// Removes an empty folder.
        /// </summary>
        public bool DeleteFolder(string path)
        {
            return DeleteFile(path);
        }

        /// <summary>
        /// Removes everything inside a device folder, leaving the folder.
        /// </summary>
        public bool DeleteAllSubDirAndFiles(string path)
        {
            bool ok = true;
            foreach (IPhoneFileInfo info in GetItemsInDirectory(path))
            {
                ok &= DeleteItem(info.Path);
            }
            return ok;
        }

        /// <summary>
        /// Removes a file, or a folder with all it holds.
        /// </summary>
        public bool DeleteItem(string path)
        {
            if (IsDirectory(path))
            {
                DeleteAllSubDirAndFiles(path);
            }
            return DeleteFile(path);
        }

        public bool Rename(string oldPath, string newPath)
        {
            return _connected && AppleMobileDeviceAPI.AFCRenamePath(_afcHandle, oldPath, newPath) == 0;
        }

        /// <summary>
        /// Copies a device file to a local path; false when the device file cannot be read.
        /// </summary>
        public bool CopyFileFromDevice(string devicePath, string localPath)
        {
            long handle;
            if (!_connected || AppleMobileDeviceAPI.AFCFileRefOpen(_afcHandle, devicePath, 1, out handle) != 0)
            {
                return false;
            }
            try
            {
                long total = GetFileSize(devicePath);
                long copied = 0;
                string folder = Path.GetDirectoryName(localPath);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                using (FileStream output = File.Create(localPath))
                {
                    byte[] buffer = new byte[BufferSize];
                    while (true)
                    {
                        uint length = (uint)buffer.Length;
                        if (AppleMobileDeviceAPI.AFCFileRefRead(_afcHandle, handle, buffer, ref length) != 0)
                        {
                            return false;
                        }
                        if (length == 0)
                        {
                            break;
                        }
                        output.Write(buffer, 0, (int)length);
                        copied += length;
                        FileCopyProgress?.Invoke(total, copied, (int)length);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("CopyFileFromDevice failed:" + ex.Message);
                return false;
            }
            finally
            {
                AppleMobileDeviceAPI.AFCFileRefClose(_afcHandle, handle);
            }
        }

        /// <summary>
        /// Copies a local file to a device path (made or replaced).
        /// </summary>
        public bool CopyFileToDevice(string localPath, string devicePath)
        {
            if (!_connected || !File.Exists(localPath))
            {
                return false;
            }
            long handle;
            if (AppleMobileDeviceAPI.AFCFileRefOpen(_afcHandle, devicePath, 3, out handle) != 0)
            {
                return false;
            }
            try
            {
                using (FileStream input = File.OpenRead(localPath))
                {
                    long copied = 0;
                    byte[] buffer = new byte[BufferSize];
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (AppleMobileDeviceAPI.AFCFileRefWrite(_afcHandle, handle, buffer, (uint)read) != 0)
                        {
                            return false;
                        }
                        copied += read;
                        FileCopyProgress?.Invoke(input.Length, copied, read);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("CopyFileToDevice failed:" + ex.Message);
                return false;
            }
            finally
            {
                AppleMobileDeviceAPI.AFCFileRefClose(_afcHandle, handle);
            }
        }

        /// <summary>
        /// Copies a device file to another device path.
        /// </summary>
        public bool CopyFile(string sourcePath, string targetPath)
        {
            string temp = Path.GetTempFileName();
            try
            {
                return CopyFileFromDevice(sourcePath, temp) && CopyFileToDevice(temp, targetPath);
            }
            finally
            {
                File.Delete(temp);
            }
        }

        public override string ToString()
        {
            return Property("DeviceName");
        }
    }
}
