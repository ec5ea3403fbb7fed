using System;
using System.Threading;

namespace IPhoneConnector
{
    public delegate void IPhoneNeedInputPasscodeHandler(ref bool isContinue, IPhone iPhone);

    /// <summary>
    /// Watches for an iPhone being attached or detached and tells the listeners. A newly
    /// attached device that asks for its passcode, or to trust this computer, is connected only
    /// when a handler of IPhoneNeedInputPasscodeEvent lets it (isContinue).
    /// </summary>
    public static class IPhoneConnectionListener
    {
        private static readonly object _lock = new object();
        private static Timer _timer;
        private static IntPtr _attached = IntPtr.Zero;
        private static IPhone _phone;

        public static event Action<string> FailToConnect;
        public static event Action<int> OpenServiceFaildEvent;
        public static event IPhoneNeedInputPasscodeHandler IPhoneNeedInputPasscodeEvent;
        /// <summary>
        /// A device in DFU or recovery mode came or went; the stand-in MobileDevice calls report
        /// no such devices.
        /// </summary>
#pragma warning disable 67
        public static event Action<IntPtr, bool> EventDFUModeChanged;
        public static event Action<IntPtr, bool> EventRecoveryModeChanged;
#pragma warning restore 67

        /// <summary>
        /// A device has been connected (its AFC connection is open).
        /// </summary>
        public static event Action<IPhone> DeviceConnected;

        /// <summary>
        /// The connected device has gone.
        /// </summary>
        public static event Action<IPhone> DeviceDisconnected;

        /// <summary>
        /// Whether attach and detach are acted on; while false, changes are not looked at.
        /// </summary>
        public static bool IsHandleAppleConnectEvent { get; set; } = true;

        /// <summary>
        /// Looks for changes every interval until Stop.
        /// </summary>
        public static void Start(int intervalMilliseconds)
        {
            lock (_lock)
            {
                if (_timer == null)
                {
                    _timer = new Timer(_ => CheckDevices(), null, intervalMilliseconds, intervalMilliseconds);
                }
            }
        }

        public static void Stop()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// Compares the attached device with the last one seen, connects a new one and reports a
        /// gone one. Returns the connected device, or null.
        /// </summary>
        public static IPhone CheckDevices()
        {
            lock (_lock)
            {
                if (!IsHandleAppleConnectEvent)
                {
                    return _phone;
                }
                IntPtr handle = AppleMobileDeviceAPI.AMDeviceCopyAttachedDevice();
                if (handle == _attached && (_phone == null || _phone.IsConnected))
                {
                    return _phone;
                }
                if (_phone != null)
                {
                    IPhone gone = _phone;
                    _phone = null;
                    DeviceDisconnected?.Invoke(gone);
                }
                _attached = handle;
                if (handle != IntPtr.Zero)
                {
                    _phone = Connect(handle);
                }
                return _phone;
            }
        }

        private static IPhone Connect(IntPtr handle)
        {
            if (AppleMobileDeviceAPI.AMDeviceIsPaired(handle) != 1 || AppleMobileDeviceAPI.AMDeviceValidatePairing(handle) != AppleMobileDeviceAPI.kAMDSuccess)
            {
                bool isContinue = false;
                IPhoneNeedInputPasscodeEvent?.Invoke(ref isContinue, new IPhone(handle));
                if (!isContinue)
                {
                    FailToConnect?.Invoke("device is not paired");
                    return null;
                }
            }
            IPhone phone = new IPhone(handle);
            if (!phone.IsConnected)
            {
                OpenServiceFaildEvent?.Invoke(AppleMobileDeviceAPI.kAMDInvalidServiceError);
                FailToConnect?.Invoke("device connection failed");
                return null;
            }
            DeviceConnected?.Invoke(phone);
            return phone;
        }
    }
}
