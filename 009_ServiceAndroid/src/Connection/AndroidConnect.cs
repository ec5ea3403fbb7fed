/*
 * AndroidConnect is a lazily created singleton that fronts DeviceConnection. Its properties read
 * the shared static collections DeviceConnection._adbDevices (keyed by serial number) and
 * DeviceConnection._usbDevice, locking on the collection object itself. "First device" means the
 * first entry those collections enumerate. Its methods forward to DeviceConnection.Instance or run
 * adb directly. MonitorConnection must be called before any of its public events fire: it
 * subscribes private forwarders to DeviceConnection's events, which re-raise them to this class's
 * subscribers, and then starts monitoring.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Core.AndroidConnect.New;
using Core.AndroidConnect.New.Info;
using Project.AndroidData.Connect;
using Project.AndroidData.Connect.Enums;
using Project.AndroidData.Model;
using Utilities.ThreadInvoke;

namespace Service.Android.Connection
{
    ///Android 连接相关操作
    public class AndroidConnect
    { 
        /// <summary>
        /// Holds the single instance; it stays null until Instance is first read, and the private
        /// constructor keeps other code from creating more.
        /// </summary>
        private static AndroidConnect _androidConnect;

        /// <summary>
        /// Lock object used only by Instance, so the instance is never created twice even when the
        /// first reads race.
        /// </summary>
        private static object _lockInit = new object();

        #region 属性
        /// <summary>
        /// 是否有设备连接
        /// </summary>
        public bool IsHasDevice
        {
		    get
		    {
                // Each property here locks the collection object itself. Other code that locks the
                // same object is held off while the check and the read of the first entry run
                // together.
                lock (DeviceConnection._adbDevices)
                {
                    if (DeviceConnection._adbDevices.Any())
                    {
                        var data = DeviceConnection._adbDevices.First();
                        // An entry whose DeviceInfo is still null counts as no device, so a serial
                        // number alone in the collection is not enough for true.
                        return data.Value.DeviceInfo != null;
                    }
                    return false;
                }
		    }
        }

        /// <summary>
        /// 清空已连接设备并获取第一个连接成功的设备
        /// </summary>
        public void GetFirstConnectDevice()
        {
            // Clearing first makes the next call rebuild the device list from scratch. Until it
            // does, every "first device" property here returns null or false.
            DeviceConnection._adbDevices.Clear();
            DeviceConnection.Instance.GetFirstConnectDevice();
        }

        /// <summary>
        /// 获取设备ID
        /// </summary>
        public string GetDeviceId
        {
            get
            {
                lock (DeviceConnection._adbDevices)
                {
                    if (DeviceConnection._adbDevices.Count > 0)
                    {
                        // The Count > 0 check under the lock ensures FirstOrDefault yields a real
                        // entry, so .Value is not read from a default pair.
                        var firstDevice = DeviceConnection._adbDevices.FirstOrDefault();
                        return firstDevice.Value.SerialNumber;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// 获取设备
        /// </summary>
        public AdbDevice GetDevice
        {
            get
            {
                lock (DeviceConnection._adbDevices)
                {
                    if (DeviceConnection._adbDevices.Any())
                    {
                        var firstDevice = DeviceConnection._adbDevices.FirstOrDefault();
                        // Returns the AdbDevice object held in the shared collection, not a copy,
                        // so callers see later updates made to it.
                        return firstDevice.Value;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// 获取设备Ip加端口
        /// </summary>
        public string GetDeviceIpAndPort
        {
            get
            {
                lock (DeviceConnection._adbDevices)
                {
                    if (DeviceConnection._adbDevices.Any())
                    {
                        var device = DeviceConnection._adbDevices.FirstOrDefault();
                        // Returns the IP member exactly as stored on the first device; no port is
                        // appended here.
                        return device.Value.IP;
                    }
                    return null;
                }
            }
         }

        /// <summary>
        /// 判断手机是否处于刷机模式
        /// </summary>
        public bool IsFlashMode()
        {
            // Pure delegation: whatever DeviceConnection decides about flash mode is returned
            // unchanged.
            return DeviceConnection.Instance.IsFlashMode();
        }

        /// <summary>
        /// 驱动检测
        /// </summary>
        public void ChangeCheckSamsungDriverStatus(bool isCheck)
        {
            // When enabling the check, the device list is reset and re-detected before the flag is
            // set. When disabling, only the flag changes.
            if (isCheck)
            {
                GetFirstConnectDevice();
            }
            DeviceConnection.Instance.CheckSamsungDriver = isCheck;
        }

        /// <summary>
        /// 根据设备序列号获取设备
        /// </summary>
        /// <param name="number">设备序列号（主键）</param>
        /// <returns>返回AdbDevice</returns>
        public AdbDevice Devices(string number)
        {
            // Scans without taking the lock. The serial number is matched case-insensitively under
            // the current culture, so "abc123" finds "ABC123". Returns null when nothing matches.
            return DeviceConnection._adbDevices.Values.FirstOrDefault(p => p.SerialNumber.Equals(number, StringComparison.CurrentCultureIgnoreCase));
        }
        
        /// <summary>
        /// Copies the current values into a new collection. Devices added or removed afterwards are
        /// not reflected in the returned collection.
        /// </summary>
        public ObservableCollection<AdbDevice> GetAllDevices()
        {
            ObservableCollection<AdbDevice> observableCollection = new ObservableCollection<AdbDevice>();
            var allDevice = DeviceConnection._adbDevices.Values;
            foreach (var v in allDevice)
            {
                observableCollection.Add(v);
            }
            return observableCollection;
        }

        /// <summary>
        /// 获取设备名称
        /// </summary>
        public string GetDeviceName
        {
            get
            {
                lock (DeviceConnection._adbDevices)
                {
                    if (DeviceConnection._adbDevices.Any())
                    {
                        var firstDevice = DeviceConnection._adbDevices.FirstOrDefault();
                        // The null-conditional returns null both when there is no device and when
                        // the first device's DeviceInfo has not been filled in yet.
                        return firstDevice.Value.DeviceInfo?.deviceName;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// 判断是否有USB设备
        /// </summary>
        public bool IsHasUsbDevice
        {
            get
            {
                lock (DeviceConnection._usbDevice)
                {
                    // Needs at least one USB entry whose Brand is not null. An empty-string Brand
                    // passes here, whereas GetUSBDeviceBrand skips empty brands.
                    return DeviceConnection._usbDevice.Any() 
                        && DeviceConnection._usbDevice.Where(i => i.Value.Brand != null).Any();
                }
            }
        }

        /// <summary>
        /// 获取USB设备品牌
        /// </summary>
        public string GetUSBDeviceBrand
        {
            get
            {
                lock (DeviceConnection._usbDevice)
                {
                    if (DeviceConnection._usbDevice.Any())
                    {
                        // Only entries with a non-empty Brand are kept. For entries with brands
                        // {"", "Xiaomi"}, the result is "Xiaomi", not the empty first entry.
                        var usbDeviceList = DeviceConnection._usbDevice.Where(i => !string.IsNullOrEmpty(i.Value.Brand)).ToList();
                        if (usbDeviceList.Count() > 0)
                        {
                            var usbDevice = usbDeviceList.First();
                            return usbDevice.Value.Brand;
                        }
                        return null;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// 判断是否有三星设备,奇怪的框架引用，只能引用adb的数据结构
        /// </summary>
        public bool IsHasSamsungDevice
        {
            get
            {
                lock (DeviceConnection._adbDevices)
                {
                    if (DeviceConnection._adbDevices.Any())
                    {
                        // Unlike the USB-based checks below, this looks at the adb collection and
                        // also requires DeviceInfo to be loaded. Brand is reached by casting each
                        // AdbDevice value to UsbDevice, and ToUpper makes the comparison
                        // case-insensitive ("Samsung" matches).
                        if (DeviceConnection._adbDevices.Where(i => !string.IsNullOrEmpty(((UsbDevice)i.Value).Brand) && ((UsbDevice)i.Value).Brand.ToUpper() == "SAMSUNG" && i.Value.DeviceInfo != null).ToList().Count() > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                
            }
        }

        /// <summary>
        /// 获取第一个三星设备，奇怪的框架引用，只能引用adb的数据结构
        /// </summary>
        public AdbDevice GetSamsungDevice
        {
            get
            {
                lock (DeviceConnection._adbDevices)
                {
                    if (DeviceConnection._adbDevices.Any())
                    {
                        // Same filter as IsHasSamsungDevice, so this returns a device exactly when
                        // that property is true, assuming the collection does not change between
                        // the two calls.
                        var devices = DeviceConnection._adbDevices.Where(i => !string.IsNullOrEmpty(((UsbDevice)i.Value).Brand) && ((UsbDevice)i.Value).Brand.ToUpper() == "SAMSUNG" && i.Value.DeviceInfo != null).ToList();
                        if (devices.Count() > 0)
                        {
                            var device = devices.First();
                            return device.Value;
                        }
                        return null;
                    }
                    return null;
                }

            }
        }

        /// <summary>
        /// 获取第一个三星USB设备
        /// </summary>
        public UsbDevice GetSamsungUsbDevice
        {
            get
            {
                lock (DeviceConnection._usbDevice)
                {
                    if (DeviceConnection._usbDevice.Any())
                    {
                        // Searches the USB collection instead of the adb one, so a Samsung phone
                        // is found here even before adb has loaded its DeviceInfo.
                        var devices = DeviceConnection._usbDevice.Where(i => !string.IsNullOrEmpty(i.Value.Brand) && i.Value.Brand.ToUpper() == "SAMSUNG").ToList();
                        if (devices.Count() > 0)
                        {
                            var device = devices.First();
                            return device.Value;
                        }
                        return null;
                    }
                    return null;
                }

            }
        }

        /// <summary>
        /// 判断是否有非三星设备
        /// </summary>
        public bool IsHasNotSamsungDevice
        {
            get
            {
                lock (DeviceConnection._usbDevice)
                {
                    if (DeviceConnection._usbDevice.Any())
                    {
                        // True only when some device has a known, non-Samsung brand. Brands
                        // {"Xiaomi", ""} give true; {"samsung", null} give false, because
                        // unbranded entries never count.
                        if (DeviceConnection._usbDevice.Where(i => !string.IsNullOrEmpty(i.Value.Brand) && i.Value.Brand.ToUpper() != "SAMSUNG").ToList().Count() > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                
            }
        }

        /// <summary>
        /// 判断是否有USB三星设备
        /// </summary>
        public bool IsHasUsbSamsungDevice
        {
            get
            {
                lock (DeviceConnection._usbDevice)
                {
                    if (DeviceConnection._usbDevice.Any())
                    {
                        // USB-level Samsung check with no DeviceInfo requirement, unlike
                        // IsHasSamsungDevice.
                        if (DeviceConnection._usbDevice.Where(i => !string.IsNullOrEmpty(i.Value.Brand) && i.Value.Brand.ToUpper() == "SAMSUNG").ToList().Count() > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }

            }
        }

        /// <summary>
        /// 判断是否有USB小米设备
        /// </summary>
        public bool IsHasUsbXiaomiDevice
        {
            get
            {
                lock (DeviceConnection._usbDevice)
                {
                    if (DeviceConnection._usbDevice.Any())
                    {
                        // ToUpper lets "Xiaomi" or "xiaomi" match the uppercase literal; entries
                        // with a null or empty Brand are skipped first, so ToUpper is never called
                        // on null.
                        if (DeviceConnection._usbDevice.Where(i => !string.IsNullOrEmpty(i.Value.Brand) && i.Value.Brand.ToUpper() == "XIAOMI").ToList().Count() > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }

            }
        }

        /// <summary>
        /// 判断是否有USB OPPO设备
        /// </summary>
        public bool IsHasUsbOPPODevice
        {
            get
            {
                lock (DeviceConnection._usbDevice)
                {
                    if (DeviceConnection._usbDevice.Any())
                    {
                        // Same pattern as the other brand checks: any USB entry whose upper-cased
                        // Brand equals "OPPO" makes this true.
                        if (DeviceConnection._usbDevice.Where(i => !string.IsNullOrEmpty(i.Value.Brand) && i.Value.Brand.ToUpper() == "OPPO").ToList().Count() > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }

            }
        }
        /// <summary>
        /// 判断是否有USB谷歌设备
        /// </summary>
        public bool IsHasUsbGOOGLEDevice
        {
            get
            {
                lock (DeviceConnection._usbDevice)
                {
                    if (DeviceConnection._usbDevice.Any())
                    {
                        // Same pattern with "GOOGLE"; a Brand such as "Google" matches after
                        // ToUpper.
                        if (DeviceConnection._usbDevice.Where(i => !string.IsNullOrEmpty(i.Value.Brand) && i.Value.Brand.ToUpper() == "GOOGLE").ToList().Count() > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }

            }
        }
        #endregion

        /// <summary>
        /// 单例类（线程安全）
        /// </summary>
        public static AndroidConnect Instance
        {
            get
            {
                // Double-checked locking. The outer test skips the lock once the instance exists.
                // The inner test stops a second thread that waited on the lock from creating
                // another instance.
                if (_androidConnect == null)
                {
                    lock (_lockInit)
                    {
                        if (_androidConnect == null)
                        {
                            _androidConnect = new AndroidConnect();
                        }
                    }

                }
                return _androidConnect;
            }
        }

        /// <summary>
        /// 所有的构造处理
        /// </summary>
        AndroidConnect()
        {
        }

        /// <summary>
        /// 让设备进入下载（刷机）模式
        /// </summary>
        public bool EnterDownloadModel()
        {
            // Builds a cmd /c line that runs the adb.exe next to the application with "reboot
            // download". The executable path is wrapped in its own quotes so a base directory
            // containing spaces still resolves as one path.
            string command = "cmd /c \"" + "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "adb.exe") + "\"" + " reboot download \"";
            ProcessStartInfo info = new ProcessStartInfo()
            {
                Arguments = command,
                CreateNoWindow = true,
                FileName = "cmd",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            Process p = new Process()
            {
                StartInfo = info
            };
            p.Start();
            // Success is judged only by stderr being empty. ReadToEnd waits until the process
            // closes its error stream, so this call blocks while adb runs.
            bool isSuccess = string.IsNullOrEmpty(p.StandardError.ReadToEnd());
            if (isSuccess)
            {
                // Waits 5 × 1000 ms = 5 seconds after a clean command so the phone has time to
                // reboot before flash mode is tested.
                Thread.Sleep(5 * 1000);
            }
            // Short-circuits: IsFlashMode is queried only when adb wrote nothing to stderr, and
            // both conditions must hold for true.
            return isSuccess && IsFlashMode();
        }

        /// <summary>
        /// 依据序列号获取设备对象
        /// </summary>
        public AdbDevice GetDeviceBySerialNumber(string serialNumber)
        {
            AdbDevice device =null;
            // The serial number is the collection key; when it is absent, device keeps its null
            // initial value and null is returned.
            DeviceConnection._adbDevices.TryGetValue(serialNumber,out device);
            return device;
        }

        #region 操作处理
        /// <summary>
        /// 监控手机的连接
        /// </summary>
        public void MonitorConnection()
        {
            // Handlers are subscribed before monitoring starts, so events raised during the first
            // detection are already forwarded. Each call adds another subscription, so calling
            // this twice forwards every event twice.
            RegistEvent();
            FunctionInvoke.InvokeByThread(() =>
            {
                // StartMonitor is handed to FunctionInvoke.InvokeByThread under the label
                // "MonitorConnection" rather than being called directly.
                DeviceConnection.Instance.StartMonitor();
            }, "MonitorConnection");
        }

        /// <summary>
        /// 强制刷新指定device的storage统计
        /// </summary>
        /// <param name="serialNumber"></param>
        public void RefreshStorage(string serialNumber)
        {
            // A fresh DeviceInfoGet is created on each call, and the result of GetDeviceInfo is
            // discarded, so the refresh depends entirely on what that call updates itself.
            DeviceInfoGet info = new DeviceInfoGet();
            info.GetDeviceInfo(serialNumber);
        }

        /// <summary>
        /// Pairs each of DeviceConnection's events with one private forwarder below, so external
        /// code subscribes only to this class's events.
        /// </summary>
        private void RegistEvent()
        {
            DeviceConnection connection = DeviceConnection.Instance;
            connection.MonitorErrorEvent += Connection_MonitorErrorEvent;
            connection.DeviceConnectingEvent += Connection_DeviceConnectingEvent;
            connection.DeviceConnectingMessageEvent += Connection_DeviceConnectingMessageEvent;
            connection.DeviceConnectFailedEvent += Connection_DeviceConnectFailedEvent;
            connection.DeviceConnectedEvent += Connection_DeviceConnectedEvent;
            connection.DeviceMessageEvent += Connection_DeviceMessageEvent;
            connection.DeviceDisconnectedEvent += Connection_DeviceDisconnectedEvent;
            connection.UsbDeviceDisconnectedEvent += Connection_UsbDeviceDisconnectedEvent;
            connection.USBDeviceConnectingEvent += Connection_USBDeviceConnectingEvent;
            connection.CloseSecureFolderEvent += Connection_CloseSecureFolderEvent;
        }



        private bool Connection_CloseSecureFolderEvent(AdbDevice device)
        {
            // With no subscriber, the forwarder answers false to DeviceConnection.
            return CloseSecureFolderEvent?.Invoke(device) ?? false;
        }

        #endregion
        #region Events
        /// <summary>
        /// 监控异常
        /// </summary>
        public event Func<MonitorErrorType, bool> MonitorErrorEvent;

        /// <summary>
        /// With no subscriber, a monitor error is answered with true; otherwise the subscriber's
        /// answer is passed back to DeviceConnection.
        /// </summary>
        private bool Connection_MonitorErrorEvent(MonitorErrorType arg)
        {
            if (MonitorErrorEvent == null)
            {
                return true;
            }
            return MonitorErrorEvent.Invoke(arg);
        }

        /// <summary>
        /// 当设备连接中时
        /// </summary>
        public event Func<AdbDevice, bool> DeviceConnectingEvent;

        /// <summary>
        /// With no subscriber, a connecting device is answered with true; otherwise the
        /// subscriber's result is returned as is.
        /// </summary>
        private bool Connection_DeviceConnectingEvent(AdbDevice arg)
        {
            if (DeviceConnectingEvent == null)
            {
                return true;
            }
            return DeviceConnectingEvent.Invoke(arg);
        }
        /// <summary>
        /// 当设备连接执行一条命令时
        /// </summary>
        public event Action<ConnectMessageType, AdbDevice> DeviceConnectingMessageEvent;
        /// <summary>
        /// Fire-and-forget forwarder: the message type and device go to subscribers, and nothing is
        /// returned to DeviceConnection.
        /// </summary>
        private void Connection_DeviceConnectingMessageEvent(ConnectMessageType arg1, AdbDevice arg2)
        {
            DeviceConnectingMessageEvent?.Invoke(arg1, arg2);
        }

        /// <summary>
        /// 当设备连接失败的时候
        /// </summary>
        public event Func<ConnectErrorModel, bool> DeviceConnectFailedEvent;

        /// <summary>
        /// Unlike the two handlers above, the default with no subscriber here is false.
        /// </summary>
        private bool Connection_DeviceConnectFailedEvent(ConnectErrorModel arg)
        {
            if (DeviceConnectFailedEvent == null)
            {
                return false;
            }
            return DeviceConnectFailedEvent.Invoke(arg);
        }


        /// <summary>
        /// 当设备连接成功的时候
        /// </summary>
        public event Action<AdbDevice> DeviceConnectedEvent;

        /// <summary>
        /// Passes the connected device through unchanged; nothing happens when no one has
        /// subscribed.
        /// </summary>
        private void Connection_DeviceConnectedEvent(AdbDevice obj)
        {
            DeviceConnectedEvent?.Invoke(obj);
        }

        /// <summary>
        /// 无线连接状态消息
        /// </summary>
        public event Action<Core.AndroidConnect.New.Enums.AdWifiConnStatusCode> DeviceMessageEvent;
        /// <summary>
        /// The status type is written fully qualified because the imported
        /// Project.AndroidData.Connect.Enums namespace is also in scope.
        /// </summary>
        private void Connection_DeviceMessageEvent(Core.AndroidConnect.New.Enums.AdWifiConnStatusCode obj)
        {
            DeviceMessageEvent?.Invoke(obj);
        }

        /// <summary>
        /// 当设备连接断开的时候
        /// </summary>
        public event Action<AdbDevice> DeviceDisconnectedEvent;
        /// <summary>
        /// Forwards the disconnected adb device; the shared collection is not touched here.
        /// </summary>
        private void Connection_DeviceDisconnectedEvent(AdbDevice device)
        {
            DeviceDisconnectedEvent?.Invoke(device);
        }

        /// <summary>
        /// USB设备断开
        /// </summary>
        public event Action<UsbDevice> UsbDeviceDisconnectedEvent;
        /// <summary>
        /// Forwards a USB disconnect; this is separate from the adb disconnect above and carries a
        /// UsbDevice.
        /// </summary>
        private void Connection_UsbDeviceDisconnectedEvent(UsbDevice obj)
        {
            UsbDeviceDisconnectedEvent?.Invoke(obj);
        }

        /// <summary>
        /// USB设备接入
        /// </summary>
        public event Action<UsbDevice> USBDeviceConnectingEvent;
        /// <summary>
        /// Forwards a newly attached USB device, with the same null-subscriber behaviour as the
        /// other void forwarders.
        /// </summary>
        private void Connection_USBDeviceConnectingEvent(UsbDevice obj)
        {
            USBDeviceConnectingEvent?.Invoke(obj);
        }

        /// <summary>
        /// 触发关闭保险箱事件
        /// </summary>
        public event Func<AdbDevice, bool> CloseSecureFolderEvent;

        #endregion
    }
}
