/*
 * Keeps one process-wide registry of Android devices, keyed by lowercased serial, and one of
 * removable USB devices, keyed by VID, and relays connection lifecycle events to subscribers. A
 * caller gets the single instance and calls InitService, which fixes the multi-device mode and
 * starts the USB monitor. The internal Try, Remove and Get methods manage the two maps. The static
 * Publish methods raise the events on the thread pool and set Status where the event implies it.
 * Device Status is both read and rewritten by the registry methods and the publish methods. Static
 * port helpers pick free local ports from a shared counter.
 */
using Core.Connection.Android.Interface;
using Core.Connection.Android.Model.Args;
using Core.Connection.Android.Monitor.USB;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Core.Connection.Android
{
    internal class ConnectionService : IEventConnection
    {
        /// <summary>
        /// Created lazily by Instance under _lockInit; the constructor is private, so every caller
        /// shares this one object.
        /// </summary>
        private static ConnectionService _instance;
        private static object _lockInit = new object();

        /// <summary>
        /// Starts true; only ChangeConnectionAvailable changes it.
        /// </summary>
        internal static bool IsUSBConnectionAvailable { get; private set; } = true;
        /// <summary>
        /// Set by InitService and read by TryAddDevice, so InitService should run before devices
        /// are added; until then the default false puts the registry in single-device mode.
        /// </summary>
        internal static bool IsSupportMultiDevice { get; private set; }

        private USBMonitor _usbMonitor;
        /// <summary>
        /// Keyed by SerialNumber lowercased, so serials that differ only in case share one entry.
        /// The field is public, so outside code can change it without the checks in TryAddDevice.
        /// </summary>
        public ConcurrentDictionary<string, Project.AndroidData.Connect.AdbDevice> androidDevices;
        /// <summary>
        /// Keyed by the device VID exactly as given, with no case folding.
        /// </summary>
        public ConcurrentDictionary<string, Project.AndroidData.Connect.UsbDevice> removableDevices;

        private ConnectionService()
        {
            androidDevices = new ConcurrentDictionary<string, Project.AndroidData.Connect.AdbDevice>();
            removableDevices = new ConcurrentDictionary<string, Project.AndroidData.Connect.UsbDevice>();
            _usbMonitor = new USBMonitor();
        }

        /// <summary>
        /// 获取单实例对象
        /// </summary>
        public static ConnectionService Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from building two
                // instances.
                if (null == _instance)
                {
                    lock (_lockInit)
                    {
                        if (null == _instance)
                        {
                            _instance = new ConnectionService();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Sets the mode before starting the monitor, so the mode is in place before monitoring
        /// begins.
        /// </summary>
        public void InitService(bool isSupportMultiDevice)
        {
            Trace.TraceInformation($"init android connection service, SupportMultiDevice: {isSupportMultiDevice}");
            IsSupportMultiDevice = isSupportMultiDevice;
            _usbMonitor.StartMonitor();
        }

        public async Task ReconnectAlreadyConnectedUSB()
        {
            await _usbMonitor.ReconnectAlreadyConnectedUSB();
        }

        public static void ChangeConnectionAvailable(bool isAvailable)
        {
            IsUSBConnectionAvailable = isAvailable;
        }

        public void ActivateApp(string number)
        {
            _usbMonitor.StartupApp(number, 300);
        }

        public bool RefreshDeviceInfo(string number)
        {
            bool ret = false;
            bool isKillApp = false;

            // Only a non-empty, known number whose device is Connected gets a device-info query.
            // The lookup uses the number as given, so it must already be lowercase to match the
            // keys TryAddDevice stores.
            if (!string.IsNullOrEmpty(number) && androidDevices.TryGetValue(number, out var device))
            {
                if (device.Status == Project.AndroidData.Connect.DeviceStatus.Connected)
                {
                    _usbMonitor.GetDeviceInfo(device, ref isKillApp);
                }
            }

            return ret;
        }

        /// <summary>
        /// Fails when a device with the same VID is already stored, and leaves the stored one in
        /// place.
        /// </summary>
        internal bool TryAddRemovabledDevice(Project.AndroidData.Connect.UsbDevice device)
        {
            return removableDevices.TryAdd(device.VID, device);
        }

        internal bool TryRemoveRemovableDevice(Project.AndroidData.Connect.UsbDevice device, out Project.AndroidData.Connect.UsbDevice outDevice)
        {
            outDevice = null;
            // An empty or null VID returns false without touching the map; a null device itself
            // would throw here.
            if (string.IsNullOrEmpty(device.VID))
            {
                return false;
            }

            return removableDevices.TryRemove(device.VID, out outDevice);
        }

        /// <summary>
        /// Returns false for a null device or an empty serial, when another device blocks it, or
        /// when the same serial is already connecting or connected. Example in single-device mode:
        /// the map holds key abc as Connecting and a device with serial ABC arrives. The scan below
        /// cancels the old entry and sets it to Cancel, and finds nothing Connected. The lookup on
        /// abc then sees Cancel, replaces the entry and returns true. In multi-device mode the same
        /// input returns false.
        /// </summary>
        internal bool TryAddDevice(Project.AndroidData.Connect.AdbDevice device)
        {
            if (device?.IsSerialNumberEmpty ?? true)
            {
                return false;
            }

            bool ret = true;
            string key = device.SerialNumber.ToLower();
            if (!IsSupportMultiDevice)
            {
                // In single-device mode the predicate both filters and acts: it cancels each
                // Waitting or Connecting device it passes and marks it Cancel, and any Connected
                // device rejects the new one. FirstOrDefault stops at the first Connected device,
                // so devices after it in enumeration order are not cancelled.
                if (androidDevices.Values.FirstOrDefault(p =>
                {
                    switch (p.Status)
                    {
                        case Project.AndroidData.Connect.DeviceStatus.Waitting:
                        case Project.AndroidData.Connect.DeviceStatus.Connecting:
                            p.CancellationToken.Cancel();
                            p.Status = Project.AndroidData.Connect.DeviceStatus.Cancel;
                            return false;
                        case Project.AndroidData.Connect.DeviceStatus.Connected:
                            return true;
                        case Project.AndroidData.Connect.DeviceStatus.NotSupport:
                        case Project.AndroidData.Connect.DeviceStatus.Disconnected:
                        case Project.AndroidData.Connect.DeviceStatus.ConnectFailed:
                        case Project.AndroidData.Connect.DeviceStatus.GetInfoFailed:
                        case Project.AndroidData.Connect.DeviceStatus.Cancel:
                            return false;
                        default:
                            return false;
                    }
                }) != null)
                {
                    return false;
                }
            }

            // A stored Waitting device is cancelled and replaced. A Connecting or Connected one
            // keeps its entry and the method returns false. Finished states are replaced in place.
            if (androidDevices.TryGetValue(key, out var oldDevice))
            {
                switch (oldDevice.Status)
                {
                    case Project.AndroidData.Connect.DeviceStatus.Waitting:
                        oldDevice.CancellationToken.Cancel();
                        oldDevice.Status = Project.AndroidData.Connect.DeviceStatus.Cancel;
                        break;

                    case Project.AndroidData.Connect.DeviceStatus.Connecting:
                    case Project.AndroidData.Connect.DeviceStatus.Connected:
                        ret = false;
                        break;

                    case Project.AndroidData.Connect.DeviceStatus.NotSupport:
                    case Project.AndroidData.Connect.DeviceStatus.Disconnected:
                    case Project.AndroidData.Connect.DeviceStatus.ConnectFailed:
                    case Project.AndroidData.Connect.DeviceStatus.GetInfoFailed:
                    case Project.AndroidData.Connect.DeviceStatus.Cancel:
                        break;
                }

                if (ret)
                {
                    // TryUpdate swaps only if the entry is still the same object read above, so a
                    // concurrent replacement is not overwritten.
                    androidDevices.TryUpdate(key, device, oldDevice);
                }
            }
            else
            {
                // TryAdd can still fail if another thread added the key after TryGetValue missed
                // it.
                ret = androidDevices.TryAdd(key, device);
            }

            return ret;
        }

        internal bool TryRemoveDevice(Project.AndroidData.Connect.AdbDevice device)
        {
            return TryRemoveDevice(device, out _);
        }

        internal bool TryRemoveDevice(Project.AndroidData.Connect.AdbDevice device, out Project.AndroidData.Connect.AdbDevice removedDevice)
        {
            removedDevice = null;
            if (device?.IsSerialNumberEmpty ?? true)
            {
                return false;
            }

            // Lowercased the same way as in TryAddDevice, so removal finds the stored key.
            string key = device.SerialNumber.ToLower();
            return androidDevices.TryRemove(key, out removedDevice);
        }

        internal Project.AndroidData.Connect.AdbDevice GetNextWaittingDevice()
        {
            // Picks the first Waitting device in dictionary enumeration order, which
            // ConcurrentDictionary does not tie to insertion order; returns null when no device is
            // waiting.
            return androidDevices.Values.FirstOrDefault(p => p.Status == Project.AndroidData.Connect.DeviceStatus.Waitting);
        }

        internal void RemoveAllAndroidDevice()
        {
            androidDevices.Clear();
        }

        internal void RemoveAllRemovableDevice()
        {
            removableDevices.Clear();
        }

        /// <summary>
        /// Takes the shared port counter, advances it past each candidate tried, and returns the
        /// first free one.
        /// </summary>
        internal static int GetNextAvailableLocalPort()
        {
            int port;
            do
            {
                // Every candidate, free or not, advances the shared counter, so the next call
                // starts after it. Example: with the counter at 8000, 8000 busy and 8001 free, the
                // call returns 8001 and leaves the counter at 8002.
                port = Core.AndroidConnect.New.Info.DeviceConfig.port;
                Core.AndroidConnect.New.Info.DeviceConfig.port = port + 1;

                if (IsPortAbailable(port))
                {
                    break;
                }
            } while (true);

            return port;
        }

        /// <summary>
        /// Leaves port at the first free value from port on; e.g. 8000 free leaves it at 8000.
        /// </summary>
        internal static void CheckPort(ref int port)
        {
            do
            {
                if (IsPortAbailable(port))
                {
                    break;
                }
                port++;
            } while (true);
        }

        /// <summary>
        /// Treats a port as taken if any TCP or UDP listener, or the local end of any active TCP
        /// connection, uses it. If querying the system throws, the warning is logged and the port
        /// counts as free.
        /// </summary>
        public static bool IsPortAbailable(int port)
        {
            bool ret = true;
            try
            {
                var properties = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();
                var ipListeners = properties.GetActiveTcpListeners();
                var listenrs = new System.Collections.Generic.List<System.Net.IPEndPoint>(ipListeners);
                listenrs.AddRange(properties.GetActiveUdpListeners());
                ret = listenrs.FirstOrDefault(p => p.Port == port) == null;

                if (ret)
                {
                    // Runs only when no listener matched, so the connection table is read only for
                    // ports that still look free.
                    ret = properties.GetActiveTcpConnections().FirstOrDefault(p => p.LocalEndPoint.Port == port) == null;
                }
            }
            catch (Exception e)
            {
                Trace.TraceWarning($"check port is available failed: {e.Message}");
            }

            return ret;
        }

        #region IEventConnection
        /// <summary>
        /// Func events return a bool from the handler; when several handlers are subscribed, a
        /// multicast Func yields only the last handler's result.
        /// </summary>
        public event Func<ArgsMonitor, bool> EventMonitorError;
        public event Action<ArgsRemovableDeviceChanged> EventRemovableDeviceChanged;
        public event Func<ArgsConnecting, bool> EventConnecting;
        public event Func<ArgsConnectFailed, bool> EventConnectFailed;
        public event Action<ArgsConnected> EventConnected;
        public event Action<ArgsReceivedMessage> EventReceivedMessage;
        public event Action<ArgsDisconnected> EventDisconnected;

        /// <summary>
        /// Each Publish method reads handlers through Instance and runs them on a thread-pool
        /// thread via Task.Run. For the bool events it returns the handler result, or false with a
        /// warning when no one has subscribed.
        /// </summary>
        internal async static Task<bool> PublishMonitorErrorEventAsync(ArgsMonitor args)
        {
            bool ret = false;

            if (null != Instance.EventMonitorError)
            {
                await Task.Run(() =>
               {
                   ret = Instance.EventMonitorError(args);
                   Trace.TraceInformation($"monitor msg: type({args.Type}), result({ret})");
               });
            }
            else
            {
                Trace.TraceWarning($"monitor error event is not subscribed");
            }

            return ret;
        }

        internal static async Task PublishRemovableDeviceChangedEventAsync(ArgsRemovableDeviceChanged args)
        {
            await Task.Run(() => { Instance.EventRemovableDeviceChanged?.Invoke(args); });
        }

        internal async static Task<bool> PublishConnectingEventAsync(ArgsConnecting args)
        {
            bool ret = false;
            if (null != Instance.EventConnecting)
            {
                await Task.Run(() =>
                {
                    ret = Instance.EventConnecting(args);
                    Trace.TraceInformation($"connecting msg: type({args.Type}), result({ret})");
                });
            }
            else
            {
                Trace.TraceWarning($"device connecting event is not subscribed");
            }

            return ret;
        }

        internal async static Task<bool> PublishConnectFailedEventAsync(ArgsConnectFailed args)
        {
            bool ret = false;

            if (null != Instance.EventConnectFailed)
            {
                await Task.Run(() =>
                {
                    ret = Instance.EventConnectFailed(args);
                    Trace.TraceInformation($"connect filed msg: type({args.Type}), result({ret})");
                });
            }
            else
            {
                Trace.TraceWarning($"device connect failed event is not subscribed");
            }

            return ret;
        }

        internal async static Task PublishConnectedEventAsync(ArgsConnected args)
        {
            // Status is set before handlers run, so they see the device as Connected.
            args.Device.Status = Project.AndroidData.Connect.DeviceStatus.Connected;
            await Task.Run(() =>
           {
               Instance.EventConnected?.Invoke(args);

               var devices = Core.AndroidConnect.New.DeviceConnection._adbDevices;
           });
        }

        internal async static Task PublishReceivedMessageEventAsync(ArgsReceivedMessage args)
        {
            await Task.Run(() => { Instance.EventReceivedMessage?.Invoke(args); });
        }

        internal async static Task PublishDisconnectedMessageEventAsync(ArgsDisconnected args)
        {
            // Status is set to Disconnected and the device's socket is closed before handlers run.
            // The Close call binds at run time through dynamic and is skipped when WebSocket is
            // null.
            args.Device.Status = Project.AndroidData.Connect.DeviceStatus.Disconnected;
            ((dynamic)args.Device.WebSocket)?.Close();
            await Task.Run(() => { Instance.EventDisconnected?.Invoke(args); });
        }
        #endregion // IEventConnection
    }
}
