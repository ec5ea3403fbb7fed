using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AndroidPhone;
using Core.AndroidConnect.New;
using Core.AndroidConnect.New.Info;
using Module.Recover.Enums;
using Module.Recover.Model;
using Module.Recover.Model.Device;
using Project.AndroidData.Connect;
using Project.AndroidData.Connect.Enums;
using Prism.Regions;
using Project.Enums.Control;
using Service.Android.Connection;
using Xunit;

namespace Recover.Tests
{
    /// <summary>
    /// Deep recovery's root check against the emulated phone, connected the way the program
    /// connects it: a phone without root goes to the root guide.
    /// </summary>
    [Collection("Recover pages")]
    public class DeepRootCheckTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "recover-phone-" + Guid.NewGuid().ToString("N"));
        private readonly string _apk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceConfig.appPath);

        public DeepRootCheckTests()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllLines(_apk, new[] { DeviceConfig.packageName, "1.0.0" });
            // The monitor starts on its own thread; without WMI here it reports that it can't
            // watch USB, which tells that its handlers are in place.
            var ready = new ManualResetEventSlim();
            Func<MonitorErrorType, bool> onMonitorError = e => { ready.Set(); return true; };
            AndroidConnect.Instance.MonitorErrorEvent += onMonitorError;
            AndroidConnect.Instance.MonitorConnection();
            Assert.True(ready.Wait(60000));
            AndroidConnect.Instance.MonitorErrorEvent -= onMonitorError;
        }

        public void Dispose()
        {
            File.Delete(_apk);
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Windows reports the phone's arrival through WMI, which this machine lacks: the test hands
        /// the USB monitor the device that the WMI event would have described.
        /// </summary>
        private static Task PlugIn(string serialNumber)
        {
            var serviceType = typeof(DeviceConnection).Assembly.GetType("Core.Connection.Android.ConnectionService");
            var service = serviceType.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static).GetValue(null);
            var monitor = serviceType.GetField("_usbMonitor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
            var onDeviceChanged = monitor.GetType().GetMethod("OnDeviceChanged", BindingFlags.NonPublic | BindingFlags.Instance);
            var device = new AdbDevice { VID = "VID_18D1", PID = "PID_4EE2", SerialNumber = serialNumber, Brand = "GOOGLE", Status = DeviceStatus.Waitting };
            return (Task)onDeviceChanged.Invoke(monitor, new object[] { device, false });
        }

        [Fact]
        public async Task AnUnrootedPhoneGoesToTheRootGuide()
        {
            File.WriteAllText(Path.Combine(_folder, "deviceinfo.json"), "{\"deviceName\":\"Deep Pixel\"}");
            using (var phone = new EmulatedPhone(_folder, "EMU0101"))
            {
                phone.Start();
                var connected = new TaskCompletionSource<AdbDevice>();
                Action<AdbDevice> onConnected = d => { if (d.SerialNumber == "EMU0101") connected.TrySetResult(d); };
                AndroidConnect.Instance.DeviceConnectedEvent += onConnected;
                try
                {
                    await PlugIn("EMU0101");
                    Assert.Same(connected.Task, await Task.WhenAny(connected.Task, Task.Delay(180000)));
                }
                finally
                {
                    AndroidConnect.Instance.DeviceConnectedEvent -= onConnected;
                }

                var parameter = new RecoverModuleParameter
                {
                    FuntionType = FunctionType.Deep,
                    DeviceRecoverParameter = new DeviceRecoverParameter { DeviceNumber = "EMU0101", IsDeepRecover = true, IsRooted = true }
                };
                RecoverPagesTests.Init();
                var type = typeof(RecoverModuleParameter).Assembly.GetType("Module.Recover.ViewModel.Analysis.Deep.Root.DRCheckRootViewModel");
                var page = (INavigationAware)Activator.CreateInstance(type, true);
                int before = RecoverPagesTests.NavigationCount;

                RecoverPagesTests.Open(page, parameter);

                for (int i = 0; i < 600 && RecoverPagesTests.NavigationCount == before; i++)
                {
                    await Task.Delay(100);
                }
                Assert.Equal(nameof(NavigationName.DR_DoRooted), RecoverPagesTests.LastNavigation().Source);
                Assert.False(parameter.DeviceRecoverParameter.IsRooted);
                // Home and back wait while the check runs.
                Assert.False(parameter.NavigationBarVM.IsHomeButtonEnabled);
            }
        }
    }
}
