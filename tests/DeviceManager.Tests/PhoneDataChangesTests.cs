using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AndroidPhone;
using Core.AndroidConnect.New.Info;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.Tool;
using Newtonsoft.Json.Linq;
using Project.Enums.Data;
using Tests.Shared;
using Xunit;

namespace DeviceManager.Tests
{
    /// <summary>
    /// What the device manager's data and file pages change on the phone, through the service they
    /// call (AndroidDataService), on what the data cache read from the emulated phone. The pages
    /// hand some categories on under other names (Contacts, SMS, OtherFiles): the service is driven
    /// here with the names it takes.
    /// </summary>
    [Collection("EmulatedPhone")]
    public class PhoneDataChangesTests : IDisposable
    {
        private string _serial;

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dm-" + Guid.NewGuid().ToString("N"));
        private readonly string _apk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceConfig.appPath);

        public PhoneDataChangesTests()
        {
            WpfTypesForMono.Install();
            RuntimeHelpers.RunClassConstructor(typeof(ImportAndTrackingTests).TypeHandle);
            Directory.CreateDirectory(Path.Combine(_folder, "sdcard", "DCIM", "Camera"));
            File.WriteAllText(Path.Combine(_folder, "deviceinfo.json"), "{\"deviceName\":\"DM Pixel\"}");
            File.WriteAllText(Path.Combine(_folder, "contacts.json"), "[{\"id\":\"1\",\"displayname\":{\"value\":\"Bo Ek\"}},{\"id\":\"2\",\"displayname\":{\"value\":\"Al Fry\"}}]");
            File.WriteAllText(Path.Combine(_folder, "calendar.json"), "[{\"id\":3,\"name\":\"Home\",\"accountName\":\"bo@example.org\",\"events\":[]}]");
            File.WriteAllLines(_apk, new[] { DeviceConfig.packageName, "1.0.0" });
            PhoneOnUsb.StartMonitor();
        }

        public void Dispose()
        {
            // Unplugged, the phone leaves the program's list, which the pairing pages read.
            if (_serial != null)
            {
                PhoneOnUsb.PlugIn(_serial, true).Wait();
            }
            File.Delete(_apk);
            Directory.Delete(_folder, true);
        }

        private string FolderFile(string name)
        {
            return Path.Combine(_folder, name);
        }

        private async Task<DataCategoryBase> Read(DataCategory category)
        {
            var read = new DataCategoryBase(category, false, false);
            await AndroidDataCacheService.Instance.QueryData(_serial, read, false);
            return read;
        }

        /// <summary>
        /// Plugs the phone in under its own serial number (the program keeps a phone it met).
        /// </summary>
        private async Task<EmulatedPhone> Connect(string serial)
        {
            _serial = serial;
            var phone = new EmulatedPhone(_folder, serial);
            phone.Start();
            await PhoneOnUsb.Connect(serial);
            AndroidDataCacheService.Instance.IsDeviceManagerModule = true;
            AndroidDataCacheService.Instance.SetAllDataInvalid(serial);
            return phone;
        }

        [Fact]
        public async Task DeletingAPhotoAMessageAContactACallAndAnEventRemovesThemFromThePhone()
        {
            File.WriteAllText(FolderFile("calendar.json"), "[{\"id\":3,\"name\":\"Home\",\"events\":[{\"id\":9,\"title\":\"Dentist\",\"start\":1700000000000,\"end\":1700003600000}]}]");
            File.WriteAllText(Path.Combine(_folder, "sdcard", "DCIM", "Camera", "beach.jpg"), "jpeg");
            File.WriteAllText(Path.Combine(_folder, "sdcard", "DCIM", "Camera", "dune.jpg"), "jpeg");
            File.WriteAllText(FolderFile("sms.json"),
                "[{\"id\":1,\"threadId\":1,\"address\":\"+4670001\",\"body\":\"Hej\",\"date\":1700000000000,\"type\":1}," +
                "{\"id\":2,\"threadId\":1,\"address\":\"+4670001\",\"body\":\"Tack\",\"date\":1700000100000,\"type\":2}]");
            File.WriteAllText(FolderFile("calllog.json"),
                "[{\"id\":\"1\",\"number\":\"+4670003\",\"duration\":42,\"type\":\"2\",\"date\":1700000000000},{\"id\":\"2\",\"number\":\"+4670004\",\"duration\":7,\"type\":\"1\",\"date\":1700000100000}]");
            using (await Connect("EMUDM02"))
            {
                var photos = await Read(DataCategory.LocalPhoto);
                var messages = await Read(DataCategory.Message);
                var contacts = await Read(DataCategory.Contact);
                var calls = await Read(DataCategory.CallLog);
                var calendar = await Read(DataCategory.Calendar);
                var service = new AndroidDataService(_serial);

                Assert.True(service.DeleteData(photos.Child.Single().Child.Where(p => ((DataPhoto)p).FileName == "dune.jpg").ToList(), DataCategory.LocalPhoto));
                Assert.True(service.DeleteData(new List<DataItemBase> { messages.Child.Single().Child.Single(m => ((DataChat)m).MsgText == "Tack") }, DataCategory.Message));
                Assert.True(service.DeleteData(contacts.Child.Where(c => ((DataContact)c).FullName == "Al Fry").ToList(), DataCategory.Contact));
                Assert.True(service.DeleteData(calls.Child.Single(c => ((DataCallLog)c).PhoneNumber == "+4670004").Child.ToList(), DataCategory.CallLog));
                Assert.True(service.DeleteData(calendar.Child.Single().Child.ToList(), DataCategory.Calendar));
                // Of two apps removed at once, the first is no longer on the phone: the removal is
                // reported failed though the second goes.
                File.WriteAllLines(FolderFile("maps.apk"), new[] { "org.example.maps", "2.0" });
                Assert.Contains("Success", service.ExecuteCmd($"adb -s {_serial} install \"{FolderFile("maps.apk")}\""));
                Assert.False(service.DeleteData(new List<DataItemBase> { new DataApp { PackageName = "org.example.gone" }, new DataApp { PackageName = "org.example.maps" } }, DataCategory.App));
                Assert.False(Directory.Exists(Path.Combine(_folder, "data", "app", "org.example.maps")));

                Assert.Equal(new[] { "beach.jpg" }, Directory.GetFiles(Path.Combine(_folder, "sdcard", "DCIM", "Camera")).Select(Path.GetFileName));
                Assert.Equal(new[] { "Hej" }, JArray.Parse(File.ReadAllText(FolderFile("sms.json"))).Select(m => (string)m["body"]));
                Assert.Equal(new[] { "Bo Ek" }, JArray.Parse(File.ReadAllText(FolderFile("contacts.json"))).Select(c => (string)c["displayname"]["value"]));
                Assert.Equal(new[] { "+4670003" }, JArray.Parse(File.ReadAllText(FolderFile("calllog.json"))).Select(c => (string)c["number"]));
                Assert.Empty(JArray.Parse(File.ReadAllText(FolderFile("calendar.json"))).Single()["events"]);
            }
        }

        [Fact]
        public async Task SavingAContactWithItsPictureAnEventAndANewAlbumWritesThemOnThePhone()
        {
            using (await Connect("EMUDM03"))
            {
                var service = new AndroidDataService(_serial);
                var contact = new DataContact
                {
                    FullName = "Cy Moe",
                    IsNewAdd = true,
                    PhoneNumber = new ObservableCollection<ValueModel> { new ValueModel { Lable = "mobile", Value = "+4670009" } }
                };
                Assert.True(service.UpdateHeader(contact, new byte[] { 0xFF, 0xD8, 7 }, out _));
                Assert.True(service.CreateData(new List<DataItemBase> { contact }, DataCategory.Contact));
                // A note written on a phone contact that had none (the phone sends it no note).
                var bo = new DataContact
                {
                    FullName = "Bo Ek",
                    Note = new ValueModel { Value = "Call back" },
                    OriginalData = new SELLEVEXContact { CId = 1, CRawId = 1, CCompany = new SELLEVEXLabelValue(), CHeadImage = new SELLEVEXLabelValue() }
                };
                Assert.True(service.UpdateData(new List<DataItemBase> { bo }, DataCategory.Contact));
                // A start set onto the end's day, later than the end (the page sets a new event's end
                // first), moves the end time to an hour after the start.
                Assert.Equal(new DateTime(2026, 5, 5, 15, 0, 0), new DataCalendar { EndDateTime = new DateTime(2026, 5, 5, 13, 0, 0), StartDateTime = new DateTime(2026, 5, 5, 14, 0, 0) }.EndTime);
                var dentist = new DataCalendar { Title = "Dentist", CalendarId = 3, IsNewAdd = true, StartDateTime = new DateTime(2026, 5, 5, 14, 0, 0), EndDateTime = new DateTime(2026, 5, 6, 15, 0, 0) };
                // The end's date picked onto the start's day (at midnight) moves the end time up to
                // the start's, which the page's save joins with that date.
                dentist.EndDateTime = new DateTime(2026, 5, 5);
                dentist.EndDateTime = dentist.EndTime;
                Assert.True(service.CreateData(new List<DataItemBase> { dentist }, DataCategory.Calendar));
                Assert.True(service.CreatePhotoAlbum("Trips"));

                Assert.Equal("Call back", (string)JArray.Parse(File.ReadAllText(FolderFile("contacts.json"))).First()["note"]["value"]);
                var saved = JArray.Parse(File.ReadAllText(FolderFile("contacts.json"))).Last();
                Assert.Equal("Cy Moe", (string)saved["displayname"]["value"]);
                Assert.Equal("+4670009", (string)saved["phoneData"].Single()["value"]);
                Assert.Equal(new byte[] { 0xFF, 0xD8, 7 }, File.ReadAllBytes(Path.Combine(_folder, "contacts", saved["id"] + ".jpg")));
                var saveEvent = JArray.Parse(File.ReadAllText(FolderFile("calendar.json"))).Single()["events"].Single();
                Assert.Equal("Dentist", (string)saveEvent["title"]);
                Assert.Equal(new DateTimeOffset(new DateTime(2026, 5, 5, 14, 0, 0)).ToUnixTimeMilliseconds(), (long)saveEvent["start"]);
                Assert.Equal(new DateTimeOffset(new DateTime(2026, 5, 5, 14, 0, 0)).ToUnixTimeMilliseconds(), (long)saveEvent["end"]);
                Assert.True(Directory.Exists(Path.Combine(_folder, "sdcard", "Trips")));
            }
        }

        [Fact]
        public async Task TheFileManagerListsAFolderMakesAFolderRenamesAndDeletesOnThePhone()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "sdcard", "Download", "old"));
            File.WriteAllText(Path.Combine(_folder, "sdcard", "Download", "plan.txt"), "plan");
            File.WriteAllText(Path.Combine(_folder, "sdcard", "Download", "spam.txt"), "spam");
            using (await Connect("EMUDM04"))
            {
                var service = new AndroidDataService(_serial);
                var download = new DataCategoryBase(DataCategory.Files, false, false);
                service.FQuery(download, "/storage/emulated/0/Download");

                var entries = download.Child.Cast<DataFiles>().ToList();
                Assert.Equal(new[] { "old", "plan.txt", "spam.txt" }, entries.Select(f => f.FileName));
                Assert.True(entries[0].IsFolder);
                Assert.Equal("/storage/emulated/0/Download", entries[1].ParentPath);
                Assert.True(service.FCreateFolder("/storage/emulated/0/Download", "new"));
                Assert.True(service.FRename(entries[1], "plan-2026.txt"));
                Assert.True(service.DeleteData(new List<DataItemBase> { entries[2] }, DataCategory.Files));

                Assert.Equal(new[] { "new", "old", "plan-2026.txt" }, Directory.GetFileSystemEntries(Path.Combine(_folder, "sdcard", "Download")).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
                // What the export to the computer downloads.
                Assert.Equal("/download?key=sdcard%2FDownload%2Fplan.txt", entries[1].DownloadUrl);
            }
        }
    }
}
