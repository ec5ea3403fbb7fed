using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AndroidPhone;
using Core.AndroidConnect.New.Info;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.Tool;
using Project.Enums.Data;
using Tests.Shared;
using Xunit;

namespace DeviceManager.Tests
{
    /// <summary>
    /// The data manager's category page reads its categories, under the page's names, from the
    /// emulated phone's helper app through the data cache, as the page refreshes one.
    /// </summary>
    [Collection("EmulatedPhone")]
    public class CategoryPageTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dm-" + Guid.NewGuid().ToString("N"));
        private readonly string _apk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceConfig.appPath);

        public CategoryPageTests()
        {
            WpfTypesForMono.Install();
            RuntimeHelpers.RunClassConstructor(typeof(ImportAndTrackingTests).TypeHandle);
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
        public async Task ReadsThePhonesContactsMessagesCalendarPhotosAndCalls()
        {
            File.WriteAllText(Path.Combine(_folder, "deviceinfo.json"), "{\"deviceName\":\"DM Pixel\"}");
            File.WriteAllText(Path.Combine(_folder, "contacts.json"), "[{\"id\":\"1\",\"displayname\":{\"value\":\"Bo Ek\"},\"emailData\":[{\"value\":\"bo@example.org\",\"lable\":\"work\"}]}]");
            File.WriteAllText(Path.Combine(_folder, "sms.json"),
                "[{\"id\":1,\"threadId\":1,\"address\":\"+4670001\",\"body\":\"Hej\",\"date\":1700000000000,\"type\":1}," +
                "{\"id\":2,\"threadId\":2,\"address\":\"+4670002\",\"body\":\"Tack\",\"date\":1700000100000,\"type\":2}]");
            File.WriteAllText(Path.Combine(_folder, "calendar.json"),
                "[{\"id\":3,\"name\":\"Home\",\"accountName\":\"bo@example.org\",\"events\":[{\"id\":9,\"title\":\"Dentist\",\"start\":1700000000000,\"end\":1700003600000}]}]");
            File.WriteAllText(Path.Combine(_folder, "calllog.json"), "[{\"id\":\"1\",\"number\":\"+4670003\",\"duration\":42,\"type\":2,\"date\":1700000000000}]");
            Directory.CreateDirectory(Path.Combine(_folder, "sdcard", "DCIM", "Camera"));
            File.WriteAllText(Path.Combine(_folder, "sdcard", "DCIM", "Camera", "beach.jpg"), "jpeg");
            using (var phone = new EmulatedPhone(_folder, "EMUDM01"))
            {
                phone.Start();
                await PhoneOnUsb.Connect("EMUDM01");
                AndroidDataCacheService.Instance.IsDeviceManagerModule = true;
                AndroidDataCacheService.Instance.SetAllDataInvalid("EMUDM01");
                var contacts = new DataCategoryBase(DataCategory.Contacts, false, false);
                var messages = new DataCategoryBase(DataCategory.SMS, false, false);
                var calendar = new DataCategoryBase(DataCategory.Calendar, false, false);
                var photos = new DataCategoryBase(DataCategory.LocalPhoto, false, false);
                var calls = new DataCategoryBase(DataCategory.Call_Log, false, false);

                foreach (var category in new[] { contacts, messages, calendar, photos, calls })
                {
                    await AndroidDataCacheService.Instance.QueryData("EMUDM01", category, false);
                    Assert.True(category.IsDataLoaded);
                }

                var contact = (DataContact)contacts.Child.Single();
                Assert.Equal("Bo Ek", contact.FullName);
                Assert.Equal("bo@example.org", contact.Email.Single().Value);
                Assert.Equal(new[] { "+4670001", "+4670002" }, messages.Child.Cast<DataChat>().Select(c => c.Title));
                Assert.Equal(2, messages.ItemCount);
                var home = calendar.Child.Single();
                Assert.Equal("Dentist", ((DataCalendar)home.Child.Single()).Title);
                Assert.Equal("beach.jpg", ((DataPhoto)photos.Child.Single().Child.Single()).FileName);
                Assert.Equal(1, calls.ItemCount);
                await PhoneOnUsb.PlugIn("EMUDM01", true);
            }
        }
    }
}
