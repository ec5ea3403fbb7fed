using System;
using System.Collections.Generic;
using Utilities.Plist;

namespace IPhoneConnector
{
    // Stands in for the iPhone's message services other than AFC (installation proxy: list,
    // install, remove and archive apps; house arrest: an app's container; SpringBoard: app icons;
    // the Wi-Fi sync switch). The app list is asked of the installation proxy ("Lookup"); the other
    // message protocols are not spoken here: a service is started where the caller needs its
    // handle, and every call that needs their answer fails (false, null, empty). Disk usage and
    // backup encryption are lockdown values.
    public partial class IPhone
    {
        private const string InstallProxyService = "com.apple.mobile.installation_proxy";
        private const string SpringBoardService = "com.apple.springboardservices";

        private IntPtr _springBoardService = IntPtr.Zero;

        /// <summary>
        /// Lockdown values read by RefreshAppUsage (key -> text).
        /// </summary>
        public Dictionary<string, string> _dic = new Dictionary<string, string>();

        private bool StartService(string name, out IntPtr service)
        {
            service = IntPtr.Zero;
            return _connected && AppleMobileDeviceAPI.AMDeviceStartService(_deviceHandle, name, ref service, IntPtr.Zero) == AppleMobileDeviceAPI.kAMDSuccess;
        }

        public bool AppStartInstallProxy(out long socket_fd, out long service)
        {
            IntPtr handle;
            socket_fd = 0;
            service = 0;
            if (!StartService(InstallProxyService, out handle))
            {
                return false;
            }
            service = handle.ToInt64();
            socket_fd = AppleMobileDeviceAPI.AMDServiceConnectionCreate(handle, IntPtr.Zero, IntPtr.Zero);
            return socket_fd > 0;
        }

        public void AppStopInstallProxy(long service)
        {
            AppleMobileDeviceAPI.AMDServiceConnectionInvalidate(new IntPtr(service));
        }

        /// <summary>
        /// Sends one message over a service connection: its length (4 bytes, big-endian), then
        /// the message as an XML plist.
        /// </summary>
        public bool SendServiceMessage(long connection, object message)
        {
            byte[] body = System.Text.Encoding.UTF8.GetBytes(PListReadWrite.writeXml(message));
            byte[] length = BitConverter.GetBytes(body.Length);
            Array.Reverse(length);
            return AppleMobileDeviceAPI.AMDServiceConnectionSend(connection, length, 4) == 4
                && AppleMobileDeviceAPI.AMDServiceConnectionSend(connection, body, body.Length) == body.Length;
        }

        /// <summary>
        /// The next message of a service connection; null when none comes.
        /// </summary>
        public object ReceiveServiceMessage(long connection)
        {
            byte[] length = ReceiveServiceBytes(connection, 4);
            if (length == null)
            {
                return null;
            }
            Array.Reverse(length);
            byte[] body = ReceiveServiceBytes(connection, BitConverter.ToInt32(length, 0));
            return body == null ? null : PListReadWrite.readPlist(body);
        }

        private static byte[] ReceiveServiceBytes(long connection, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                byte[] part = new byte[count - read];
                int received = AppleMobileDeviceAPI.AMDServiceConnectionReceive(connection, part, part.Length);
                if (received <= 0)
                {
                    return null;
                }
                Array.Copy(part, 0, buffer, read, received);
                read += received;
            }
            return buffer;
        }

        /// <summary>
        /// The installation proxy's apps of one type ("User" or "System") by bundle id, each a
        /// dictionary of its Info.plist values; null when the proxy does not answer.
        /// </summary>
        private Dictionary<string, object> LookupApplications(string applicationType)
        {
            long socket_fd, service;
            if (!AppStartInstallProxy(out socket_fd, out service))
            {
                return null;
            }
            try
            {
                var options = new Dictionary<string, object> { { "ApplicationType", applicationType } };
                if (!SendServiceMessage(socket_fd, new Dictionary<string, object> { { "Command", "Lookup" }, { "ClientOptions", options } }))
                {
                    return null;
                }
                object result = null;
                (ReceiveServiceMessage(socket_fd) as Dictionary<string, object>)?.TryGetValue("LookupResult", out result);
                return result as Dictionary<string, object>;
            }
            finally
            {
                AppStopInstallProxy(service);
            }
        }

        /// <summary>
        /// The installed user apps by bundle id, each a dictionary of its Info.plist values.
        /// </summary>
        public Dictionary<string, object> AgentReadAppsInfo()
        {
            return LookupApplications("User");
        }

        /// <summary>
        /// The installed apps as an XML plist (a dictionary of app dictionaries by bundle id).
        /// </summary>
        public byte[] GetApplicationContent(bool isSystemApp)
        {
            Dictionary<string, object> apps = LookupApplications(isSystemApp ? "System" : "User");
            return apps == null ? null : System.Text.Encoding.UTF8.GetBytes(PListReadWrite.writeXml(apps));
        }

        public bool ApplicationInstall(string archivePath, long socket_fd)
        {
            return false;
        }

        public bool ApplicationUninstall(string appKey, long socket_fd)
        {
            return false;
        }

        public bool CompressApplication(ArchiveTypeEnum archiveType, string appKey, long socket_fd)
        {
            return false;
        }

        public bool RemoveApplicationArchive(string appKey, long socket_fd)
        {
            return false;
        }

        /// <summary>
        /// Opens the app's container (house arrest); the app calls below need it open.
        /// </summary>
        public bool AppConnection(string appKey)
        {
            IsAppAFCHandle = false;
            return false;
        }

        public void CloseAppConnection()
        {
            IsAppAFCHandle = false;
            AppAFCHandle = IntPtr.Zero;
        }

        public bool CheckAppDirExsit(string appKey, string path)
        {
            return false;
        }

        public bool CreateAppDir(string appKey, string path)
        {
            return false;
        }

        public bool ExportAppFileToPc(string appKey, string sourceFileName, string targetFileName)
        {
            return false;
        }

        public AppRootPath GetApplicationRootInfo(string appKey)
        {
            return null;
        }

        public List<IPhoneFileInfo> GetAppDirectory(string appKey, string appPath)
        {
            return new List<IPhoneFileInfo>();
        }

        /// <summary>
        /// Copies a file from another device into this one through a local temporary copy.
        /// </summary>
        public bool CopyFileDeviceBetween(string sourcePath, string targetPath, string sourceDrive, string targetDrive, object sourceProvider)
        {
            IPhone source = sourceProvider as IPhone;
            if (source == null)
            {
                return false;
            }
            string temp = System.IO.Path.GetTempFileName();
            try
            {
                return source.CopyFileFromDevice(sourcePath, temp) && CopyFileToDevice(temp, targetPath);
            }
            finally
            {
                System.IO.File.Delete(temp);
            }
        }

        /// <summary>
        /// Copies a book (a file, or an .epub folder with everything in it) to the same path on
        /// the target device.
        /// </summary>
        public bool CopyBookToDeive(string bookPath, IPhone target)
        {
            if (target == null || !ItemExists(bookPath))
            {
                return false;
            }
            List<string> files = new List<string>();
            if (IsDirectory(bookPath))
            {
                GetItemPaths(bookPath, ref files);
            }
            else
            {
                files.Add(bookPath);
            }
            foreach (string file in files)
            {
                string folder = file.Substring(0, file.LastIndexOf('/') + 1);
                if (folder.Length > 1 && !target.IsDirectory(folder))
                {
                    target.CreateDirectory(folder);
                }
                if (!target.CopyFileDeviceBetween(file, file, null, null, this))
                {
                    return false;
                }
            }
            return true;
        }

        public bool InitAppIconSpringBoard()
        {
            if (_springBoardService == IntPtr.Zero)
            {
                StartService(SpringBoardService, out _springBoardService);
            }
            return _springBoardService != IntPtr.Zero;
        }

        public void CloseAppIconconnect()
        {
            if (_springBoardService != IntPtr.Zero)
            {
                AppleMobileDeviceAPI.AMDServiceConnectionInvalidate(_springBoardService);
                _springBoardService = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The app's icon as PNG bytes; null here (see the top).
        /// </summary>
        public byte[] GetAppIconDatas(string appKey)
        {
            return null;
        }

        /// <summary>
        /// Saves the home screen layout (SpringBoard icon state) as a plist in folder and returns
        /// its path; "" here (see the top).
        /// </summary>
        public string GetAppSpringboardIconState(string folder)
        {
            return "";
        }

        /// <summary>
        /// Free bytes of the data partition (lockdown domain com.apple.disk_usage).
        /// </summary>
        public long RefreshDiskAvailableData()
        {
            long value;
            return long.TryParse(CopyValueForStr("com.apple.disk_usage", "TotalDataAvailable"), out value) ? value : 0;
        }

        public void RefreshAppUsage()
        {
            string usage = CopyValueForStr("com.apple.disk_usage", "MobileApplicationUsage");
            if (usage != null)
            {
                _dic["MobileApplicationUsage"] = usage;
            }
        }

        /// <summary>
        /// Whether the device encrypts its backups (lockdown domain com.apple.mobile.backup).
        /// </summary>
        public bool GetDeviceBackUpEncryption()
        {
            return string.Equals(CopyValueForStr("com.apple.mobile.backup", "WillEncrypt"), "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The Wi-Fi sync switch is not sent to the device (see the top); the state is kept.
        /// </summary>
        public void EnableWifi(bool state)
        {
            WifiState = state;
        }

        /// <summary>
        /// CoreFoundation's kCFBooleanTrue and dictionary callbacks, for the air-traffic calls;
        /// zero where CoreFoundation is not loaded.
        /// </summary>
        public IntPtr GetkCFBooleanTrue()
        {
            return IntPtr.Zero;
        }

        public IntPtr GetkCFTypeDictionaryKeyCallBacks()
        {
            return IntPtr.Zero;
        }

        public IntPtr GetkCFTypeDictionaryValueCallBacks()
        {
            return IntPtr.Zero;
        }
    }
}
