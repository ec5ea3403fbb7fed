/*
 * Acts as a process-wide facade over ConnectionService: StartMonitor attaches private handlers to
 * the service's events, and each handler turns the service's argument types into this layer's
 * enums and models before raising the matching public event on the singleton. Handlers that return
 * bool pass the subscriber's answer back to the service, or false when nobody is subscribed. The
 * two device dictionaries are rebuilt from the service on every read. FlashMode is set and cleared
 * by the arrival and removal of one specific VID/PID pair. StartMonitor must be called before any
 * of these events can fire, because nothing else attaches the handlers.
 */
using Core.AndroidConnect.New.Enums;
using Core.AndroidConnect.New.Monitor;
using Core.Connection.Android;
using Core.Connection.Android.Model.Args;
using Core.Json;
using Core.Samsung.Service;
using Project.AndroidData.Connect;
using Project.AndroidData.Connect.Enums;
using Project.AndroidData.Enums;
using Project.AndroidData.Model;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Core.AndroidConnect.New
{
    public class DeviceConnection
    {
        #region Field
        /// <summary>
        /// Created lazily by Instance and shared by all static raisers below.
        /// </summary>
        private static DeviceConnection deviceConnection;
        private static object _lockInit = new object();
        public static bool BackupWhatsAppData = false;
        #endregion

        #region Property
        /// <summary>
        /// Builds a new dictionary keyed by VID on every read, so adding or removing entries never
        /// touches the service's collection. Two removable devices that share a VID make Add throw
        /// ArgumentException.
        /// </summary>
        public static Dictionary<string, UsbDevice> _usbDevice
        {
            get
            {
                Dictionary<string, UsbDevice> usbDevice = new Dictionary<string, UsbDevice>();
                foreach (var item in ConnectionService.Instance.removableDevices.Values)
                {
                    usbDevice.Add(item.VID, item);
                }
                return usbDevice;
            }
        }

        /// <summary>
        /// Holds only devices whose Status is Connected, keyed by SerialNumber. It is rebuilt on
        /// each access, so indexing it twice, as DeviceInfoGet does, builds two separate snapshots.
        /// </summary>
        public static Dictionary<string, AdbDevice> _adbDevices
        {
            get
            {
                Dictionary<string, AdbDevice> adbDevice = new Dictionary<string, AdbDevice>();
                foreach (var item in ConnectionService.Instance.androidDevices.Values)
                {
                    if (item.Status == DeviceStatus.Connected)
                    {
                        adbDevice.Add(item.SerialNumber, item);
                    }
                }
                return adbDevice;
            }
        }

        /// <summary>
        /// InstallSamsungDriver sets this when the watched VID/PID pair arrives, and the
        /// removable-device handler clears it when that same pair is removed.
        /// </summary>
        public bool FlashMode { get; set; }

        #endregion

        #region Event
        /// <summary>
        /// Monitor出错事件
        /// </summary>
        public event Func<MonitorErrorType, bool> MonitorErrorEvent;
        /// <summary>
        /// 设备连接中通知事件
        /// </summary>
        public event Action<ConnectMessageType, AdbDevice> DeviceConnectingMessageEvent;
        /// <summary>
        /// 设备连接中事件
        /// </summary>
        public event Func<AdbDevice, bool> DeviceConnectingEvent;
        /// <summary>
        /// USB设备连接中事件
        /// </summary>
        public event Action<UsbDevice> USBDeviceConnectingEvent;
        /// <summary>
        /// 设备连接成功事件
        /// </summary>
        public event Action<AdbDevice> DeviceConnectedEvent;
        /// <summary>
        /// 设备连接断开事件
        /// </summary>
        public event Action<AdbDevice> DeviceDisconnectedEvent;
        /// <summary>
        /// POD断开事件
        /// </summary>
        public event Action<UsbDevice> UsbDeviceDisconnectedEvent;
        /// <summary>
        /// 设备连接失败事件
        /// </summary>
        public event Func<ConnectErrorModel, bool> DeviceConnectFailedEvent;
        /// <summary>
        /// 设备Message响应事件
        /// </summary>
        public event Action<AdWifiConnStatusCode> DeviceMessageEvent;
        /// <summary>
        /// 关闭安全文件夹事件
        /// </summary>
        public event Func<AdbDevice, bool> CloseSecureFolderEvent;

        #endregion

        #region Instance

        /// <summary>
        /// Uses double-checked locking: the outer check skips the lock once the instance exists,
        /// and the inner check stops two racing threads from each creating one.
        /// </summary>
        public static DeviceConnection Instance
        {
            get
            {
                if (deviceConnection == null)
                {
                    lock (_lockInit)
                    {
                        if (deviceConnection == null)
                        {
                            deviceConnection = new DeviceConnection();
                        }
                    }
                }
                return deviceConnection;
            }
        }
        #endregion

        #region Public Method

        /// <summary>
        /// Each call adds the handlers with +=, so calling this twice attaches them twice and every
        /// event is raised twice. The subscriptions come before InitService(true), so the handlers
        /// are in place before the service starts.
        /// </summary>
        public void StartMonitor()
        {
            ConnectionService cs = ConnectionService.Instance;
            cs.EventConnected += Cs_EventConnected;
            cs.EventConnectFailed += Cs_EventConnectFailed;
            cs.EventConnecting += Cs_EventConnecting;
            cs.EventDisconnected += Cs_EventDisconnected;
            cs.EventMonitorError += Cs_EventMonitorError;
            cs.EventReceivedMessage += Cs_EventReceivedMessage;
            cs.EventRemovableDeviceChanged += Cs_EventRemovableDeviceChanged;
            cs.InitService(true);
        }

        public void GetFirstConnectDevice()
        {
            ConnectionService.Instance.ReconnectAlreadyConnectedUSB();
        }
        #endregion

        #region Internal Method       
        /// <summary>
        /// On removal, FlashMode is cleared only for the VID/PID pair that InstallSamsungDriver
        /// sets it for, and UsbDeviceDisconnectedEvent is raised for every device. On arrival, the
        /// driver check runs synchronously first, and USBDeviceConnectingEvent is raised on a
        /// worker task only after it finishes.
        /// </summary>
        private void Cs_EventRemovableDeviceChanged(Connection.Android.Model.Args.ArgsRemovableDeviceChanged obj)
        {
            if (obj.IsRemove)
            {
                if (obj.Device.VID == "VID_04E8" && obj.Device.PID == "PID_685D")
                {
                    FlashMode = false;
                }
                OnUsbDeviceDisconnected(obj.Device);
            }
            else
            {
                InstallSamsungDriver(obj.Device.VID, obj.Device.PID);
                OnUSBDeviceConnecting(obj.Device);
            }
        }

        /// <summary>
        /// Message types outside the five listed keep the initial Unknown and are still forwarded,
        /// so subscribers receive Unknown for them.
        /// </summary>
        private void Cs_EventReceivedMessage(ArgsReceivedMessage obj)
        {
            AdWifiConnStatusCode status = AdWifiConnStatusCode.Unknown;
            switch (obj.Type)
            {
                case MessageType.AppToFroground:
                    status = AdWifiConnStatusCode.AppFG;
                    break;
                case MessageType.AppToBackground:
                    status = AdWifiConnStatusCode.AppBG;
                    break;
                case MessageType.ScreenLighten:
                    status = AdWifiConnStatusCode.ScreenLighten;
                    break;
                case MessageType.ScreenShut:
                    status = AdWifiConnStatusCode.ScreenShut;
                    break;
                case MessageType.HandShake:
                    status = AdWifiConnStatusCode.WIFIHandshake;
                    break;
            }
            OnDeviceMessageEvent(status);
        }

        private bool Cs_EventMonitorError(Connection.Android.Model.Args.ArgsMonitor arg)
        {
            return OnMonitorErrorEvent(arg.Type);
        }

        private void Cs_EventDisconnected(Connection.Android.Model.Args.ArgsDisconnected obj)
        {
            OnDeviceDisconnected(obj.Device);
        }

        /// <summary>
        /// BeginConnecting raises DeviceConnectingEvent on a background task instead of sending a
        /// progress message. Every other type becomes a progress message, and Arrived and unlisted
        /// types keep the initial InstallADBDriver, so an Arrived notice is reported as
        /// InstallADBDriver. The method returns true in all cases.
        /// </summary>
        private bool Cs_EventConnecting(Connection.Android.Model.Args.ArgsConnecting arg)
        {
            ConnectMessageType type = ConnectMessageType.InstallADBDriver;
            switch (arg.Type)
            {
                case ConnectingType.BeginConnecting:
                    OnDeviceConnecting(arg.Device);
                    return true;

                case ConnectingType.InstallApp:
                    type = ConnectMessageType.InstallingApk;
                    break;

                case ConnectingType.StartupApp:
                    type = ConnectMessageType.StartupApp;
                    break;

                case ConnectingType.InstallADBDriver:
                    type = ConnectMessageType.InstallADBDriver;
                    break;

                case ConnectingType.InstallADBDriverSuccess:
                    type = ConnectMessageType.InstallADBDriverSuccessfully;
                    break;

                case ConnectingType.Arrived:
                default:
                    break;
            }
            OnDeviceConnectingMessage(type, arg.Device);
            return true;
        }

        private bool Cs_EventConnectFailed(ArgsConnectFailed arg)
        {
            BrandType brandType = BrandType.MORE;
            // The cast throws InvalidCastException if arg.Device is not a UsbDevice. A null device
            // or an unparseable Brand yields BrandType.MORE.
            if (!Enum.TryParse(((UsbDevice)arg.Device)?.Brand, out brandType)) brandType = BrandType.MORE;

            // Every listed case overwrites this initial value. Unlisted failure types return false
            // without raising DeviceConnectFailedEvent.
            ConnectErrorType errorType = ConnectErrorType.Offline;
            switch (arg.Type)
            {
                case ConnectFailedType.OpenUSBDebug:
                    errorType = ConnectErrorType.OpenUSBDebug;
                    break;

                case ConnectFailedType.OpenMTP:
                    errorType = ConnectErrorType.OpenMTP;
                    break;

                case ConnectFailedType.InstallApkFailed:
                    errorType = ConnectErrorType.InstallAPKFailed;
                    break;

                case ConnectFailedType.StartupAppFailed:
                    errorType = ConnectErrorType.StartupAppFailed;
                    break;

                case ConnectFailedType.Untrusted:
                    errorType = ConnectErrorType.USBUnauthorized;
                    break;

                case ConnectFailedType.OffLine:
                    errorType = ConnectErrorType.Offline;
                    break;

                default:
                    return false;
            }
            return OnDeviceConnectFailed(new ConnectErrorModel() { brandType = brandType, connectErrorType = errorType });
        }

        private void Cs_EventConnected(Connection.Android.Model.Args.ArgsConnected obj)
        {
            OnDeviceConnected(obj.Device);
        }

        /// <summary>
        /// Reading Instance creates the singleton if it does not exist yet. The result is the
        /// subscriber's decision, or false when there is none.
        /// </summary>
        internal static bool OnMonitorErrorEvent(MonitorErrorType errorType)
        {
            if (Instance.MonitorErrorEvent == null)
            {
                return false;
            }
            return Instance.MonitorErrorEvent.Invoke(errorType);
        }

        internal static void OnDeviceConnectingMessage(ConnectMessageType msgType, AdbDevice device)
        {
            Instance.DeviceConnectingMessageEvent?.Invoke(msgType, device);
        }

        /// <summary>
        /// A null device returns false and raises nothing. Otherwise the event runs on a
        /// thread-pool task and true returns at once, before any handler runs, so handler
        /// exceptions never reach the caller.
        /// </summary>
        internal static bool OnDeviceConnecting(AdbDevice model)
        {
            if (model == null) return false;
            Task.Factory.StartNew(() =>
            {
                Instance.DeviceConnectingEvent?.Invoke(model);
            });
            return true;
        }

        /// <summary>
        /// Works like OnDeviceConnecting but has no null check, so a null device is still handed to
        /// subscribers on a worker task.
        /// </summary>
        internal static bool OnUSBDeviceConnecting(UsbDevice connectModel)
        {

            Task.Factory.StartNew(() =>
            {
                Instance.USBDeviceConnectingEvent?.Invoke(connectModel);
            });
            return true;

        }

        internal static void OnDeviceDisconnected(AdbDevice model)
        {
            Instance.DeviceDisconnectedEvent?.Invoke(model);
        }

        internal static void OnUsbDeviceDisconnected(UsbDevice model)
        {
            Instance.UsbDeviceDisconnectedEvent?.Invoke(model);
        }

        /// <summary>
        /// Returns false when no handler is subscribed.
        /// </summary>
        internal static bool OnCloseSecureFolderEvent(AdbDevice device)
        {
            return Instance.CloseSecureFolderEvent?.Invoke(device) ?? false;
        }

        /// <summary>
        /// Returns false when no handler is subscribed.
        /// </summary>
        internal static bool OnDeviceConnectFailed(ConnectErrorModel errorModel)
        {
            return Instance.DeviceConnectFailedEvent?.Invoke(errorModel) ?? false;
        }

        internal static void OnDeviceMessageEvent(AdWifiConnStatusCode msg)
        {
            Instance.DeviceMessageEvent?.Invoke(msg);
        }

        public bool IsFlashMode()
        {
            return FlashMode;
        }

        /// <summary>
        /// Runs synchronously on the thread that raised the service's Connected event.
        /// </summary>
        internal static void OnDeviceConnected(AdbDevice model)
        {
            Instance.DeviceConnectedEvent?.Invoke(model);
        }

        public void ActivateApp(string number)
        {
            ConnectionService.Instance.ActivateApp(number);
        }

        /// <summary>
        /// Calls a static method on ConnectionService and does not go through its Instance.
        /// </summary>
        public void ChangeConnectionEnabled(bool isEnabled)
        {
            ConnectionService.ChangeConnectionAvailable(isEnabled);
        }

        /// <summary>
        /// When this is false, InstallSamsungDriver returns at once, so FlashMode is never set on
        /// arrival, though removal still clears it.
        /// </summary>
        public bool CheckSamsungDriver { get; set; } = true;

        /// <summary>
        /// Runs on the thread that raised the removable-device event, so a driver install delays
        /// the USBDeviceConnectingEvent that follows it. FlashMode becomes true before the driver
        /// check, even when the driver is already installed.
        /// </summary>
        public void InstallSamsungDriver(string vid, string pid)
        {
            if (!CheckSamsungDriver) return;
            if (vid == "VID_04E8" && pid == "PID_685D")
            {
                FlashMode = true;
                SamsungDriverService samsungService = new SamsungDriverService();
                if (!samsungService.CheckInstallDriver())
                {
                    samsungService.InstallDriver();
                }
            }
        }

        #endregion
    }
}
