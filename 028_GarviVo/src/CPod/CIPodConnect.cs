using System;
using System.Collections.Generic;
using GarviVo.ZenteVanDevice.FileSystems;
using IPhoneConnector;
using ToolsHelper.SysLog;

namespace GarviVo.CPod
{
    /// <summary>
    /// Turns connected iPhones into ZenteVan devices: it listens for attach and detach
    /// (IPhoneConnectionListener), builds the ZenteVan of each new device, keeps it in
    /// CIPodManager and tells the listeners (OnZenteVanCreatedFinished with the serial number;
    /// OnZenteVanDisconnected with the serial number as sender).
    /// </summary>
    public class CIPodConnect
    {
        private const int ListenInterval = 1000;
        private static readonly CIPodConnect _instance = new CIPodConnect();
        private readonly object _lock = new object();
        private readonly Dictionary<IPhone, string> _serials = new Dictionary<IPhone, string>();
        private ZenteVanLoadAction _loadAction = ZenteVanLoadAction.All;

        public event EventHandler OnZenteVanConnected;
        public event EventHandler OnZenteVanDisconnected;
        public event Action<string> OnZenteVanCreatedFinished;
#pragma warning disable 67
        /// <summary>
        /// Asks whether the helper program that writes the device's settings files is run; this
        /// build writes none.
        /// </summary>
        public event NeedCreateXMLEventHandler NeedCreateXMLEvent;
#pragma warning restore 67

        private CIPodConnect()
        {
        }

        public static CIPodConnect GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Hooks the attach and detach notices; window is the main window that would receive
        /// the system's device-change messages.
        /// </summary>
        public void ListenForDeviceChanges(IntPtr window)
        {
            IPhoneConnectionListener.DeviceConnected -= OnPhoneConnected;
            IPhoneConnectionListener.DeviceConnected += OnPhoneConnected;
            IPhoneConnectionListener.DeviceDisconnected -= OnPhoneDisconnected;
            IPhoneConnectionListener.DeviceDisconnected += OnPhoneDisconnected;
        }

        public void StartListen()
        {
            IPhoneConnectionListener.Start(ListenInterval);
        }

        /// <summary>
        /// Builds the ZenteVan of the devices already attached, before any change is seen.
        /// </summary>
        public void ConnectedAllZenteVan(ZenteVanLoadAction loadAction)
        {
            _loadAction = loadAction;
            IPhoneConnectionListener.CheckDevices();
        }

        private void OnPhoneConnected(IPhone phone)
        {
            ZenteVan zenteVan;
            try
            {
                zenteVan = new ZenteVan(new IPhoneFileSystem(phone), _loadAction);
            }
            catch (Exception ex)
            {
                LogMessager.Write("Create ZenteVan failed: " + ex.Message, LogMessager.LogMessageType.Error);
                return;
            }
            string serial = zenteVan.DeviceInfo.SerialNumber;
            lock (_lock)
            {
                _serials[phone] = serial;
            }
            CIPodManager.getInstence().Add(serial, zenteVan);
            OnZenteVanConnected?.Invoke(zenteVan, EventArgs.Empty);
            OnZenteVanCreatedFinished?.Invoke(serial);
        }

        private void OnPhoneDisconnected(IPhone phone)
        {
            string serial;
            lock (_lock)
            {
                if (!_serials.TryGetValue(phone, out serial))
                {
                    return;
                }
                _serials.Remove(phone);
            }
            ZenteVan zenteVan = CIPodManager.getInstence().Remove(serial);
            if (zenteVan != null)
            {
                zenteVan.IsConnected = false;
            }
            OnZenteVanDisconnected?.Invoke(serial, EventArgs.Empty);
        }
    }
}
