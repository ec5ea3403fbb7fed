using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AndroidPhone;
using CommonServiceLocator;
using DorlaNo.Parsers.Photo;
using Backup.Tests;
using Core.AndroidConnect.New.Info;
using IPhoneConnector;
using Module.Base.Model;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.Tool;
using Project.DB.WhatsApp.Entity;
using Project.DB.WhatsApp.Model;
using Prism.Events;
using Project.Enums.Data;
using Service.Apple;
using Service.Export.Enums;
using Service.Export.ExportService.Android;
using Tests.Shared;
using WhatsApp.Tests;
using Xunit;

namespace IPhone.Tests
{
    /// <summary>
    /// The device manager's jobs from an iPhone to an Android phone: the phone mover, and the
    /// WhatsApp transfer. The emulated iPhone holds its data as its backup holds it (Data).
    /// </summary>
    [Collection("EmulatedIPhone")]
    public class IPhoneToAndroidTests
    {
        private const string Serial = "TESTSERIAL01";
        private const string Udid = "00008030-TESTUDID";
        private const string AndroidSerial = "EMUMOVER1";

        /// <summary>
        /// The program's models find the event aggregator through the service locator.
        /// </summary>
        private sealed class Locator : ServiceLocatorImplBase
        {
            private readonly IEventAggregator _events = new EventAggregator();

            protected override object DoGetInstance(Type serviceType, string key)
            {
                return serviceType == typeof(IEventAggregator) ? _events : null;
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return new object[0];
            }
        }

        static IPhoneToAndroidTests()
        {
            WpfTypesForMono.Install();
            Locator locator = new Locator();
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        /// <summary>
        /// Attaches the iPhone (media folder and data) and lets the program connect it.
        /// </summary>
        private static AppleDevice Connect(TempFolder device, BackupFolder data, params string[] apps)
        {
            File.WriteAllText(Path.Combine(data.Path, "Manifest.plist"), "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict>"
                + "<key>IsEncrypted</key><false/><key>Version</key><string>10.0</string><key>Applications</key><dict>"
                + string.Concat(apps.Select(a => "<key>" + a + "</key><dict><key>CFBundleIdentifier</key><string>" + a + "</string><key>CFBundleVersion</key><string>2.24</string></dict>"))
                + "</dict></dict></plist>");
            EmulatedIPhone.Root = device.Path;
            EmulatedIPhone.Data = data.Path;
            EmulatedIPhone.Values = new Dictionary<string, object>
            {
                { "SerialNumber", Serial }, { "UniqueDeviceID", Udid }, { "ProductVersion", "15.0" }, { "ProductType", "iPhone11,2" }, { "DeviceClass", "iPhone" }
            };
            AppleConnection.Instance.ConnectAppleDevice(IntPtr.Zero);
            IPhoneConnectionListener.CheckDevices();
            return AppleDeviceManager.Instance.GetAppleDevice(Serial);
        }

        private static void Detach(TempFolder device, BackupFolder data)
        {
            device.Dispose();
            data.Dispose();
            EmulatedIPhone.Data = null;
            IPhoneConnectionListener.CheckDevices();
            IPhoneConnectionListener.Stop();
        }

        [Fact]
        public async Task TheMoverReadsTheIPhonesCategoriesAndMovesContactsMessagesAPhotoAndAVideoToTheAndroidPhone()
        {
            TempFolder device = new TempFolder();
            BackupFolder data = new BackupFolder();
            string android = Path.Combine(Path.GetTempPath(), "mover-" + Guid.NewGuid().ToString("N"));
            string apk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceConfig.appPath);
            try
            {
                data.WriteManifestDb(("HomeDomain", "Library/SMS/sms.db", null), ("HomeDomain", "Library/AddressBook/AddressBook.sqlitedb", null));
                using (var book = BackupFolder.Open(data.StoredFile(BackupFolder.Key("HomeDomain", "Library/AddressBook/AddressBook.sqlitedb"))))
                {
                    BackupFolder.Execute(book, "CREATE TABLE ABPerson (ROWID INTEGER PRIMARY KEY, First TEXT, Last TEXT)");
                    BackupFolder.Execute(book, "CREATE TABLE ABMultiValue (UID INTEGER PRIMARY KEY, record_id INTEGER, property INTEGER, identifier INTEGER, label INTEGER, value TEXT)");
                    BackupFolder.Execute(book, "CREATE TABLE ABMultiValueLabel (value TEXT)");
                    BackupFolder.Execute(book, "INSERT INTO ABPerson VALUES (1, 'Ann', 'Lee'), (2, 'Bob', NULL), (3, 'Cy', 'Park')");
                    BackupFolder.Execute(book, "INSERT INTO ABMultiValueLabel VALUES ('_$!<Mobile>!$_')");
                    BackupFolder.Execute(book, "INSERT INTO ABMultiValue VALUES (1, 1, 3, 0, 1, '+15550001'), (2, 2, 3, 0, 1, '+15550002'), (3, 3, 3, 0, 1, '+15550003')");
                }
                using (var sms = BackupFolder.Open(data.StoredFile(BackupFolder.Key("HomeDomain", "Library/SMS/sms.db"))))
                {
                    BackupFolder.Execute(sms, "CREATE TABLE chat (ROWID INTEGER PRIMARY KEY, chat_identifier TEXT, style INTEGER, display_name TEXT)");
                    BackupFolder.Execute(sms, "CREATE TABLE message (ROWID INTEGER PRIMARY KEY, text TEXT, subject TEXT, date INTEGER, is_from_me INTEGER, is_sent INTEGER, cache_has_attachments INTEGER)");
                    BackupFolder.Execute(sms, "CREATE TABLE chat_message_join (chat_id INTEGER, message_id INTEGER)");
                    BackupFolder.Execute(sms, "CREATE TABLE attachment (ROWID INTEGER PRIMARY KEY, filename TEXT, mime_type TEXT, created_date INTEGER, transfer_name TEXT)");
                    BackupFolder.Execute(sms, "CREATE TABLE message_attachment_join (message_id INTEGER, attachment_id INTEGER)");
                    BackupFolder.Execute(sms, "INSERT INTO chat VALUES (1, '+15550001', 45, ''), (2, '+15550003', 45, '')");
                    BackupFolder.Execute(sms, "INSERT INTO message VALUES (1, 'Hi Ann', NULL, 600000000000000000, 1, 1, 0), (2, 'Hi back', NULL, 600000100000000000, 0, 0, 0), (3, 'Hi Cy', NULL, 700000000000000000, 1, 1, 0)");
                    BackupFolder.Execute(sms, "INSERT INTO chat_message_join VALUES (1, 1), (1, 2), (2, 3)");
                }
                device.File("DCIM/100APPLE/IMG_0001.JPG", "photo");
                device.File("DCIM/100APPLE/IMG_0002.MOV", "video");
                AppleDevice iphone = Connect(device, data);
                var announced = new List<DataCategory>();
                iphone.Data.EventSignleItemCompleted += c => { lock (announced) announced.Add(c); };

                // The category page loads the quick categories, backs the iPhone up and loads the rest.
                await iphone.Data.LoadFromDeviceAsync(false);
                bool? backedUp = null;
                iphone.EBackupFinished = (path, ok) => backedUp = ok;
                iphone.Backup(Service.Apple.Enums.BackupDeviceType.Source);
                Assert.True(backedUp);
                await iphone.Data.LoadFromBackupAsync(true);

                Assert.Subset(new HashSet<DataCategory>(announced), new HashSet<DataCategory> { DataCategory.Music, DataCategory.Photos, DataCategory.Videos,
                    DataCategory.Contacts, DataCategory.Podcast, DataCategory.Audiobook, DataCategory.Books, DataCategory.TVShow, DataCategory.Calender, DataCategory.SMS, DataCategory.CallLogs });
                Assert.Equal(new[] { "Ann", "Bob", "Cy" }, iphone.Data.DContact.Select(c => c.FirstName).OrderBy(n => n));

                Directory.CreateDirectory(android);
                File.WriteAllText(Path.Combine(android, "deviceinfo.json"), "{\"deviceName\":\"Target Pixel\"}");
                File.WriteAllLines(apk, new[] { DeviceConfig.packageName, "1.0.0" });
                PhoneOnUsb.StartMonitor();
                using (var phone = new EmulatedPhone(android, AndroidSerial))
                {
                    phone.Start();
                    await PhoneOnUsb.Connect(AndroidSerial);
                    var selected = new Dictionary<DataCategory, List<object>>
                    {
                        [DataCategory.Contacts] = iphone.Data.DContact.OfType<object>().ToList(),
                        [DataCategory.SMS] = iphone.Data.DMessage.OfType<object>().ToList(),
                        // The camera roll as the photo page hands it (a video is a photo with IsVideo).
                        [DataCategory.Photos] = new List<object>
                        {
                            new NewPhoto { FileName = "IMG_0001.JPG", FilePath = "/DCIM/100APPLE/IMG_0001.JPG", FileSize = 5 },
                            new NewPhoto { FileName = "IMG_0002.MOV", FilePath = "/DCIM/100APPLE/IMG_0002.MOV", FileSize = 5 },
                        },
                    };
                    bool? moved = null;
                    var export = new ExportToDeviceService(Serial, AndroidSerial, selected, EExportType.IOS_To_Android_Native);
                    export.ExportFinishedEvent += ok => moved = ok;
                    export.StartExport();

                    Assert.True(moved);
                    var restored = phone.RestoredData.ToDictionary(p => p.Key, p => IMBDevice.Parser.ParseFrom(p.Value));
                    Assert.Equal(new[] { "+15550001", "+15550002", "+15550003" }, restored[DataCategory.ART_ADDRESS.ToString()].Contact.Select(c => c.CPhoneNumber.Single().Value).OrderBy(n => n));
                    // The phone's messages carry milliseconds since 1970; the iPhone's nanoseconds since 2001.
                    Assert.Equal(new[] { 1578307200000L, 1578307300000L, 1678307200000L }, restored[DataCategory.ART_CHAT.ToString()].SmsChat.SelectMany(c => c.SmsMessage).Select(m => m.MDate));
                    Assert.Equal(new[] { 1578307300000L, 1678307200000L }, restored[DataCategory.ART_CHAT.ToString()].SmsChat.Select(c => c.CDate));

                    // The phone's data page lists each contact by name and each message at the time the iPhone showed.
                    AndroidDataCacheService.Instance.SetAllDataInvalid(AndroidSerial);
                    var contacts = new DataCategoryBase(DataCategory.Contact);
                    var messages = new DataCategoryBase(DataCategory.Message);
                    new AndroidDataService(AndroidSerial).QueryData(contacts, false, true);
                    new AndroidDataService(AndroidSerial).QueryData(messages, false, true);
                    var epoch = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    var read = messages.Child.SelectMany(c => c.Child).Cast<DataChat>().OrderBy(m => m.MsgText).ToList();
                    Assert.Equal(new[] { "Hi Ann", "Hi back", "Hi Cy" }, read.Select(m => m.MsgText));
                    Assert.Equal(new[] { 600000000, 600000100, 700000000 }.Select(t => epoch.AddSeconds(t).ToLocalTime()), read.Select(m => m.ChatDateTime));
                    Assert.Equal(new[] { "Ann Lee", "Bob", "Cy Park" }, contacts.Child.Cast<DataContact>().Select(c => c.FullName).OrderBy(n => n));
                    Assert.Equal("photo", File.ReadAllText(Path.Combine(android, "sdcard", "DCIM", "Camera", "IMG_0001.JPG")));
                    Assert.Equal("video", File.ReadAllText(Path.Combine(android, "sdcard", "DCIM", "Camera", "IMG_0002.MOV")));
                }
            }
            finally
            {
                Detach(device, data);
                File.Delete(apk);
                if (Directory.Exists(android)) Directory.Delete(android, true);
            }
        }

        /// <summary>
        /// The transfer's own source step (the program's internal AppleWhatsAppToAndroid), as the
        /// transfer page runs it: back the iPhone up, then read its chats.
        /// </summary>
        private static List<WAChat> BackUpAndReadChats()
        {
            Type type = typeof(Module.DeviceManager.Model.AndroidMoverParameter).Assembly.GetType("Module.DeviceManager.Tool.AppleWhatsAppToAndroid");
            object transfer = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { new DeviceModel() }, null);
            const BindingFlags member = BindingFlags.Instance | BindingFlags.NonPublic;
            type.BaseType.GetField("sourceNumber", member).SetValue(transfer, Serial);
            Assert.True((bool)type.GetMethod("BackupSourceWhatsApp", member).Invoke(transfer, null));
            string backup = (string)type.BaseType.GetField("sourceBackupPath", member).GetValue(transfer);
            ChatDatabases.WindowsPath(backup + "\\7c\\" + ChatDatabases.ChatStorageKey);
            return (List<WAChat>)type.GetMethod("GetSourceWhatsAppChats", member).Invoke(transfer, null);
        }

        [Fact]
        public void TheWhatsAppTransferFindsWhatsAppOnTheIPhoneAndReadsItsChatsFromTheBackup()
        {
            TempFolder device = new TempFolder();
            BackupFolder data = new BackupFolder();
            try
            {
                double now = (DateTime.UtcNow - new DateTime(2001, 1, 1)).TotalSeconds;
                using (var chats = ChatDatabases.Open(data.StoredFile(ChatDatabases.ChatStorageKey)))
                {
                    ChatDatabases.CreateTable<ZWACHATSESSION>(chats, "Z_PK");
                    ChatDatabases.CreateTable<ZWAMESSAGE>(chats, "Z_PK");
                    ChatDatabases.CreateTable<ZWAMEDIAITEM>(chats, "Z_PK");
                    ChatDatabases.CreateTable<ZWAGROUPINFO>(chats, "Z_PK");
                    ChatDatabases.CreateTable<ZWAGROUPMEMBER>(chats, "Z_PK");
                    ChatDatabases.CreateTable<ZWAGROUPMEMBERSCHANGE>(chats, "Z_PK");
                    ChatDatabases.Execute(chats, "INSERT INTO ZWACHATSESSION (Z_PK, ZARCHIVED, ZCONTACTJID, ZPARTNERNAME, ZLASTMESSAGEDATE, ZMESSAGECOUNTER) VALUES (1, 0, '491701111111@s.whatsapp.net', 'Anna', @p0, 2)", now);
                    ChatDatabases.Execute(chats, "INSERT INTO ZWAMESSAGE (Z_PK, ZCHATSESSION, ZISFROMME, ZMESSAGESTATUS, ZMESSAGETYPE, ZSORT, ZMESSAGEDATE, ZSTANZAID, ZTEXT) VALUES (1, 1, 0, 8, 0, 1, @p0, 'A1', 'Hello')", now - 60);
                    ChatDatabases.Execute(chats, "INSERT INTO ZWAMESSAGE (Z_PK, ZCHATSESSION, ZISFROMME, ZMESSAGESTATUS, ZMESSAGETYPE, ZSORT, ZMESSAGEDATE, ZSTANZAID, ZTEXT) VALUES (2, 1, 1, 8, 0, 2, @p0, 'A2', 'Hi Anna')", now - 30);
                }
                Connect(device, data, "com.example.Notes", "net.whatsapp.WhatsApp");

                Assert.True(new DeviceModel { IsiPhone = true, SerialNumber = Serial }.CheckHasInstallWhatsApp());
                WAChat chat = Assert.Single(BackUpAndReadChats());
                Assert.Equal("Anna", chat.ChatName);
                Assert.Equal(new[] { "Hello", "Hi Anna" }, chat.Messages.Select(m => m.Text));
            }
            finally
            {
                Detach(device, data);
            }
        }

        [Fact]
        public void AnIPhoneWithoutWhatsAppIsRefusedAsASource()
        {
            TempFolder device = new TempFolder();
            BackupFolder data = new BackupFolder();
            try
            {
                Connect(device, data, "com.example.Notes");

                Assert.False(new DeviceModel { IsiPhone = true, SerialNumber = Serial }.CheckHasInstallWhatsApp());
            }
            finally
            {
                Detach(device, data);
            }
        }
    }
}
