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
using Tests.Shared;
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
            PhoneOnUsb.StartMonitor();
        }

        public void Dispose()
        {
            File.Delete(_apk);
            Directory.Delete(_folder, true);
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
                    await PhoneOnUsb.PlugIn("EMU0101");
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
                // The root guide turns them on again, so the user can leave it.
                var guide = new Module.Recover.ViewModel.Analysis.Deep.Root.DRNotRootViewModel();
                RecoverPagesTests.Open(guide, parameter);
                Assert.True(parameter.NavigationBarVM.IsHomeButtonEnabled);
                Assert.True(parameter.NavigationBarVM.IsBackButtonEnabled);
                // Back returns to the deep recovery's first page.
                guide.OnGoBackEvent();
                Assert.Equal(nameof(NavigationName.DR_Main), RecoverPagesTests.LastNavigation().Source);
                await PhoneOnUsb.PlugIn("EMU0101", true);
            }
        }
    }
}
