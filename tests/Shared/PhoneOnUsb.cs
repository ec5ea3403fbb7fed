using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Core.AndroidConnect.New;
using Service.Android.Connection;
using Project.AndroidData.Connect;
using Project.AndroidData.Connect.Enums;
using Xunit;

namespace Tests.Shared
{
    /// <summary>
    /// Brings an emulated Android phone onto "USB" the way the program meets one: its USB monitor is
    /// started once a process, and the arrival that Windows reports through WMI (which this machine
    /// lacks) is handed to the monitor. Test projects compile this file by link.
    /// </summary>
    internal static class PhoneOnUsb
    {
        private static readonly object _lock = new object();
        private static bool _monitorStarted;

        /// <summary>
        /// Starts the program's USB monitor once. It starts on its own thread; without WMI here it
        /// reports that it can't watch USB, which tells that its handlers are in place.
        /// </summary>
        public static void StartMonitor()
        {
            lock (_lock)
            {
                if (_monitorStarted)
                {
                    return;
                }
                var ready = new ManualResetEventSlim();
                Func<MonitorErrorType, bool> onMonitorError = e => { ready.Set(); return true; };
                AndroidConnect.Instance.MonitorErrorEvent += onMonitorError;
                AndroidConnect.Instance.MonitorConnection();
                Assert.True(ready.Wait(60000));
                AndroidConnect.Instance.MonitorErrorEvent -= onMonitorError;
                _monitorStarted = true;
            }
        }

        /// <summary>
        /// Hands the USB monitor the device that a Windows arrival (or, removed, removal) event would describe.
        /// </summary>
        public static Task PlugIn(string serialNumber, bool removed = false)
        {
            var serviceType = typeof(DeviceConnection).Assembly.GetType("Core.Connection.Android.ConnectionService");
            var service = serviceType.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static).GetValue(null);
            var monitor = serviceType.GetField("_usbMonitor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
            var onDeviceChanged = monitor.GetType().GetMethod("OnDeviceChanged", BindingFlags.NonPublic | BindingFlags.Instance);
            var device = new AdbDevice { VID = "VID_18D1", PID = "PID_4EE2", SerialNumber = serialNumber, Brand = "GOOGLE", Status = DeviceStatus.Waitting };
            return (Task)onDeviceChanged.Invoke(monitor, new object[] { device, removed });
        }

        /// <summary>
        /// Plugs the phone in and waits until the program has connected it.
        /// </summary>
        public static async Task<AdbDevice> Connect(string serialNumber)
        {
            var connected = new TaskCompletionSource<AdbDevice>();
            Action<AdbDevice> onConnected = d => { if (d.SerialNumber == serialNumber) connected.TrySetResult(d); };
            AndroidConnect.Instance.DeviceConnectedEvent += onConnected;
            try
            {
                await PlugIn(serialNumber);
                Assert.Same(connected.Task, await Task.WhenAny(connected.Task, Task.Delay(180000)));
            }
            finally
            {
                AndroidConnect.Instance.DeviceConnectedEvent -= onConnected;
            }
            return AndroidConnect.Instance.GetDeviceBySerialNumber(serialNumber);
        }
    }
}
