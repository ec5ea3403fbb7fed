using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AndroidPhone;
using Core.AndroidConnect.New.Info;
using Module.Base.Model.DataDisplayed;
using Module.Base.Tool;
using Project.Enums.Data;
using Service.Android.Device;
using Service.Export.Enums;
using Service.Export.ExportService.Android;
using Tests.Shared;
using Xunit;

namespace DeviceManager.Tests
{
    /// <summary>
    /// The phone mover, Android to Android, after its connect page: the source phone's contacts
    /// as the select page loads and hands them on, moved by the transfer page's export to the
    /// target phone's helper app.
    /// </summary>
    [Collection("EmulatedPhone")]
    public class AndroidMoverTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "mover-" + Guid.NewGuid().ToString("N"));
        private readonly string _apk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceConfig.appPath);

        public AndroidMoverTests()
        {
            WpfTypesForMono.Install();
            RuntimeHelpers.RunClassConstructor(typeof(ImportAndTrackingTests).TypeHandle);
            Directory.CreateDirectory(Path.Combine(_folder, "source"));
            Directory.CreateDirectory(Path.Combine(_folder, "target"));
            File.WriteAllLines(_apk, new[] { DeviceConfig.packageName, "1.0.0" });
            PhoneOnUsb.StartMonitor();
        }

        public void Dispose()
        {
            File.Delete(_apk);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task MovesTwoContactsFromOnePhoneToTheOther()
        {
            File.WriteAllText(Path.Combine(_folder, "source", "deviceinfo.json"), "{\"deviceName\":\"Old Pixel\"}");
            File.WriteAllText(Path.Combine(_folder, "target", "deviceinfo.json"), "{\"deviceName\":\"New Pixel\"}");
            File.WriteAllText(Path.Combine(_folder, "source", "contacts.json"),
                "[{\"id\":\"1\",\"displayname\":{\"value\":\"Cy Moe\"},\"phoneData\":[{\"value\":\"+3120001\",\"lable\":\"mobile\"}]}," +
                "{\"id\":\"2\",\"displayname\":{\"value\":\"Di Lo\"},\"phoneData\":[{\"value\":\"+3120002\",\"lable\":\"home\"}]}]");
            using (var source = new EmulatedPhone(Path.Combine(_folder, "source"), "EMUMV01"))
            using (var target = new EmulatedPhone(Path.Combine(_folder, "target"), "EMUMV02"))
            {
                source.Start();
                target.Start();
                await PhoneOnUsb.Connect("EMUMV01");
                await PhoneOnUsb.Connect("EMUMV02");
                AndroidDataCacheService.Instance.IsDeviceManagerModule = true;
                AndroidDataCacheService.Instance.SetAllDataInvalid("EMUMV01");
                var contacts = new DataCategoryBase(DataCategory.Contact, false, false);
                await AndroidDataCacheService.Instance.QueryData("EMUMV01", contacts);
                contacts.RegistCheckChangedEvent();
                contacts.IsChecked = true;
                var selected = new Dictionary<DataCategory, List<object>> { { DataCategory.Contact, contacts.GetSelectedItem(false) } };

                var export = new ExportToDeviceService("EMUMV01", "EMUMV02", selected, EExportType.Android_To_Android_Native);
                var finished = new TaskCompletionSource<bool>();
                export.ExportFinishedEvent += ok => finished.TrySetResult(ok);
                export.StartExport();
                Assert.Same(finished.Task, await Task.WhenAny(finished.Task, Task.Delay(60000)));

                Assert.True(finished.Task.Result);
                Assert.Empty(source.RestoredData);
                var moved = IMBDevice.Parser.ParseFrom(target.RestoredData.Single().Value);
                Assert.Equal(new[] { "Cy Moe", "Di Lo" }, moved.Contact.Select(c => c.CFullName.Value));
                Assert.Equal(new[] { "+3120001", "+3120002" }, moved.Contact.Select(c => c.CPhoneNumber.Single().Value));
                await PhoneOnUsb.PlugIn("EMUMV01", true);
                await PhoneOnUsb.PlugIn("EMUMV02", true);
            }
        }

        /// <summary>
        /// What the pairing page lists (DoubleDeviceNotConnectViewModel.SetAllDevices): each phone with
        /// its first storage's free and total space. The page itself is not opened: its device text
        /// format is a language text, which no application gives under Mono.
        /// </summary>
        [Fact]
        public async Task ThePairingPageHasTheStorageOfTwoPhonesWhoseInfoListsNone()
        {
            File.WriteAllText(Path.Combine(_folder, "source", "deviceinfo.json"), "{\"deviceName\":\"Old Pixel\"}");
            File.WriteAllText(Path.Combine(_folder, "target", "deviceinfo.json"), "{\"deviceName\":\"New Pixel\"}");
            using (var source = new EmulatedPhone(Path.Combine(_folder, "source"), "EMUMV05"))
            using (var target = new EmulatedPhone(Path.Combine(_folder, "target"), "EMUMV06"))
            {
                source.Start();
                target.Start();
                await PhoneOnUsb.Connect("EMUMV05");
                await PhoneOnUsb.Connect("EMUMV06");

                var phones = AndroidDeviceTool.Instance.GetAllAdbDevice().Where(d => d.SerialNumber == "EMUMV05" || d.SerialNumber == "EMUMV06").ToList();
                Assert.Equal(new[] { "New Pixel", "Old Pixel" }, phones.Select(d => d.DeviceInfo.deviceName).OrderBy(n => n));
                Assert.All(phones, d => Assert.InRange(d.DeviceInfo.storageDataList.FirstOrDefault().available, 1, d.DeviceInfo.storageDataList.First().totalSize));
                await PhoneOnUsb.PlugIn("EMUMV05", true);
                await PhoneOnUsb.PlugIn("EMUMV06", true);
            }
        }

        [Fact]
        public async Task MovesTwoPhotosABookAndAnArchiveOntoTheOtherPhonesStorage()
        {
            File.WriteAllText(Path.Combine(_folder, "source", "deviceinfo.json"), "{\"deviceName\":\"Old Pixel\"}");
            File.WriteAllText(Path.Combine(_folder, "target", "deviceinfo.json"), "{\"deviceName\":\"New Pixel\"}");
            string sdcard = Path.Combine(_folder, "source", "sdcard");
            Directory.CreateDirectory(Path.Combine(sdcard, "DCIM", "Camera"));
            Directory.CreateDirectory(Path.Combine(sdcard, "Books"));
            Directory.CreateDirectory(Path.Combine(sdcard, "Download"));
            File.WriteAllText(Path.Combine(sdcard, "DCIM", "Camera", "a.jpg"), "photo a");
            File.WriteAllText(Path.Combine(sdcard, "DCIM", "Camera", "b.jpg"), "photo b");
            File.WriteAllText(Path.Combine(sdcard, "Books", "tale.epub"), "a tale");
            File.WriteAllText(Path.Combine(sdcard, "Download", "pack.zip"), "a pack");
            using (var source = new EmulatedPhone(Path.Combine(_folder, "source"), "EMUMV03"))
            using (var target = new EmulatedPhone(Path.Combine(_folder, "target"), "EMUMV04"))
            {
                source.Start();
                target.Start();
                await PhoneOnUsb.Connect("EMUMV03");
                await PhoneOnUsb.Connect("EMUMV04");
                AndroidDataCacheService.Instance.IsDeviceManagerModule = true;
                AndroidDataCacheService.Instance.SetAllDataInvalid("EMUMV03");
                var selected = new Dictionary<DataCategory, List<object>>();
                foreach (var category in new[] { DataCategory.Photo, DataCategory.Books, DataCategory.Zip })
                {
                    var read = new DataCategoryBase(category, false, false);
                    await AndroidDataCacheService.Instance.QueryData("EMUMV03", read);
                    read.RegistCheckChangedEvent();
                    read.IsChecked = true;
                    selected[category] = read.GetSelectedItem(false);
                }

                var export = new ExportToDeviceService("EMUMV03", "EMUMV04", selected, EExportType.Android_To_Android_Native);
                var finished = new TaskCompletionSource<bool>();
                export.ExportFinishedEvent += ok => finished.TrySetResult(ok);
                export.StartExport();
                Assert.Same(finished.Task, await Task.WhenAny(finished.Task, Task.Delay(120000)));

                Assert.True(finished.Task.Result);
                string moved = Path.Combine(_folder, "target", "sdcard");
                Assert.Equal("photo a", File.ReadAllText(Path.Combine(moved, "DCIM", "Camera", "Camera", "a.jpg")));
                Assert.Equal("photo b", File.ReadAllText(Path.Combine(moved, "DCIM", "Camera", "Camera", "b.jpg")));
                Assert.Equal("a tale", File.ReadAllText(Path.Combine(moved, "Documents", "tale.epub")));
                Assert.Equal("a pack", File.ReadAllText(Path.Combine(moved, "Archives", "pack.zip")));
                // The packages pushed are removed once unpacked.
                Assert.Empty(Directory.GetFiles(moved, "*.tar", SearchOption.AllDirectories));
                await PhoneOnUsb.PlugIn("EMUMV03", true);
                await PhoneOnUsb.PlugIn("EMUMV04", true);
            }
        }
    }
}
