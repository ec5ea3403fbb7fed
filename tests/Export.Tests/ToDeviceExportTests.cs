using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AndroidPhone;
using Core.AndroidConnect.New;
using Core.AndroidConnect.New.Info;
using DB.AndroidDataBase.Model.InfomationModel;
using Newtonsoft.Json.Linq;
using Project.AndroidData.Connect;
using Project.AndroidData.Connect.Enums;
using Project.Enums.Data;
using Service.Android.Connection;
using Service.Export.Enums;
using Service.Export.ExportService.Android;
using Tests.Shared;
using Xunit;

namespace Export.Tests
{
    /// <summary>
    /// The "to device" job: ExportToDeviceService writes the data, under the categories the pages
    /// hand it (the SIM card's contacts, SMS, Photo), to the emulated phone.
    /// </summary>
    [Collection("ResultDataManager")]
    public class ToDeviceExportTests : IDisposable
    {
        private const string Serial = "EMUTODEV1";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "to-device-" + Guid.NewGuid().ToString("N"));
        private readonly string _apk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceConfig.appPath);

        static ToDeviceExportTests()
        {
            WpfTypesForMono.Install();
        }

        public ToDeviceExportTests()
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
        public async Task SIMContactsMessagesAndAPhotoAreWrittenToThePhone()
        {
            File.WriteAllText(Path.Combine(_folder, "deviceinfo.json"), "{\"deviceName\":\"Target Pixel\"}");
            string recoveredPhoto = Path.Combine(_folder, "recovered", "IMG_1.jpg");
            Directory.CreateDirectory(Path.GetDirectoryName(recoveredPhoto));
            File.WriteAllBytes(recoveredPhoto, new byte[] { 1, 2, 3 });

            var contact = new SELLEVEXContact { CFullName = new SELLEVEXLabelValue { Value = "Ann" } };
            contact.CPhoneNumber.Add(new SELLEVEXLabelValue { Label = "mobile", Value = "+15550001" });
            var chat = new IMBSMSChat { CName = "+15550001" };
            chat.SmsMessage.Add(new IMBSMSChat.Types.Message { MName = "Hi Ann", MDate = 1700000000000, MKindType = 2 });
            var album = new IMBAlbum { AName = "Camera" };
            album.Photo.Add(new IMBAlbum.Types.Photo { PName = "IMG_1.jpg", PUrl = recoveredPhoto, PSize = 3 });
            var data = new Dictionary<DataCategory, List<object>>
            {
                [DataCategory.SIMContact] = new List<object> { contact },
                [DataCategory.SMS] = new List<object> { chat },
                [DataCategory.Photo] = new List<object> { album },
            };

            using (var phone = new EmulatedPhone(_folder, Serial))
            {
                phone.Start();
                await PhoneOnUsb.Connect(Serial);
                bool? finished = null;
                var export = new ExportToDeviceService(Serial, data, EExportType.Recover);
                export.ExportFinishedEvent += ok => finished = ok;
                export.StartExport();

                Assert.True(finished);
                var restored = phone.RestoredData.ToDictionary(p => p.Key, p => IMBDevice.Parser.ParseFrom(p.Value));
                Assert.Equal("Ann", restored[DataCategory.ART_ADDRESS.ToString()].Contact.Single().CFullName.Value);
                Assert.Equal("Hi Ann", restored[DataCategory.ART_CHAT.ToString()].SmsChat.Single().SmsMessage.Single().MName);
                // Reading the phone afterwards shows them.
                Assert.Equal("Ann", (string)JArray.Parse(File.ReadAllText(Path.Combine(_folder, "contacts.json"))).Single()["displayname"]["value"]);
                var message = JArray.Parse(File.ReadAllText(Path.Combine(_folder, "sms.json"))).Single();
                Assert.Equal("+15550001", (string)message["address"]);
                Assert.Equal(2, (int)message["type"]);
                string photo = Directory.GetFiles(Path.Combine(_folder, "sdcard"), "IMG_1.jpg", SearchOption.AllDirectories).Single();
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(photo));
                Assert.Equal("Photos", Path.GetFileName(Path.GetDirectoryName(photo)));
            }
        }

        [Fact]
        public async Task RecoveredContactsAndCalendarEventsAreWrittenToThePhone()
        {
            File.WriteAllText(Path.Combine(_folder, "deviceinfo.json"), "{\"deviceName\":\"Target Pixel\"}");
            // A recovered contact has no nickname or note; one event lasts all day, one has times.
            var contact = new ContactDALModel { FirstName = "Ann", LastName = "Lee" };
            contact.PhoneNumber.Add(new LabelValueDALModel { Lable = "mobile", Value = "+15550001" });
            // A vCard file's contact carries an IM address.
            string card = Path.Combine(_folder, "Bo.vcf");
            File.WriteAllText(card, "BEGIN:VCARD\r\nVERSION:3.0\r\nFN:Bo\r\nX-IMADDRESS:bo.skype\r\nEND:VCARD\r\n");
            var data = new Dictionary<DataCategory, List<object>>
            {
                [DataCategory.Contact] = new List<object> { contact, card },
                [DataCategory.Calendar] = new List<object>
                {
                    new CalendarDALModel { Summary = "Holiday", Description = "", Location = "", StartTime = 1700006400000, EndTime = 1700092800000, AllDay = 1 },
                    new CalendarDALModel { Summary = "Meeting", Description = "", Location = "", StartTime = 1700046000000, EndTime = 1700049600000, AllDay = 0 },
                },
            };

            using (var phone = new EmulatedPhone(_folder, "EMUTODEV2"))
            {
                phone.Start();
                await PhoneOnUsb.Connect("EMUTODEV2");
                bool? finished = null;
                var export = new ExportToDeviceService("EMUTODEV2", data, EExportType.Recover);
                export.ExportFinishedEvent += ok => finished = ok;
                export.StartExport();

                Assert.True(finished);
                var saved = JArray.Parse(File.ReadAllText(Path.Combine(_folder, "contacts.json")));
                Assert.Equal(2, saved.Count);
                Assert.Equal("+15550001", (string)saved[0]["phoneData"].Single()["value"]);
                var sent = IMBDevice.Parser.ParseFrom(phone.RestoredData.Single(p => p.Key == DataCategory.ART_ADDRESS.ToString()).Value).Contact;
                Assert.Equal("bo.skype", sent.SelectMany(c => c.CIM).Single().Value);
                var events = JArray.Parse(File.ReadAllText(Path.Combine(_folder, "calendar.json"))).SelectMany(c => c["events"]).ToList();
                Assert.Equal(new[] { "Holiday", "Meeting" }, events.Select(e => (string)e["title"]));
                Assert.Equal(new[] { true, false }, events.Select(e => (bool)e["allDay"]));
            }
        }
    }
}
