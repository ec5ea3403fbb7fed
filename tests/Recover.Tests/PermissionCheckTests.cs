using System;
using System.IO;
using System.Threading.Tasks;
using AndroidPhone;
using Core.AndroidConnect.New.Info;
using Service.Android.Device.Permission;
using Tests.Shared;
using Xunit;

namespace Recover.Tests
{
    /// <summary>
    /// The permission check the quick scan and the device manager open (CheckPermissionView, type 0)
    /// against the emulated phone connected the way the program connects it.
    /// </summary>
    [Collection("Recover pages")]
    public class PermissionCheckTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "recover-permission-" + Guid.NewGuid().ToString("N"));
        private readonly string _apk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceConfig.appPath);

        public PermissionCheckTests()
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
        public async Task ThePhoneThatGrantsPassesAndTheOneThatRefusesFails()
        {
            File.WriteAllText(Path.Combine(_folder, "deviceinfo.json"), "{\"deviceName\":\"Permission Pixel\"}");
            using (var phone = new EmulatedPhone(_folder, "EMU0291"))
            {
                phone.Start();
                await PhoneOnUsb.Connect("EMU0291");
                var asked = new System.Collections.Generic.List<PermissionResultType>();
                // Without a window the guide the check opens closes unanswered: the user did nothing.
                Func<PermissionResultType, bool> guide = p => { asked.Add(p); return false; };

                Assert.True(CheckPermissionsTool.Instance.CheckPermission("EMU0291", CheckPermissionType.Normal, guide));
                Assert.True(CheckPermissionsTool.Instance.CheckPermission("EMU0291", CheckPermissionType.StayAwake, guide));
                Assert.Empty(asked);

                File.WriteAllLines(Path.Combine(_folder, "refused.txt"), new[] { "READ_SMS", "stay_on_while_plugged_in" });
                Assert.False(CheckPermissionsTool.Instance.CheckPermission("EMU0291", CheckPermissionType.Normal, guide));
                Assert.False(CheckPermissionsTool.Instance.CheckPermission("EMU0291", CheckPermissionType.StayAwake, guide));
                Assert.Equal(PermissionResultType.NPRequestNormal, Assert.Single(asked));
                await PhoneOnUsb.PlugIn("EMU0291", true);
            }
        }
    }
}
