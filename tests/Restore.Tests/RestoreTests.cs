using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using AndroidPhone;
using calriVio.Service.WhatsApp;
using calriVio.Service.WhatsApp.Restore;
using Core.AndroidSupport.AdbTool;
using Core.AndroidSupport.Communicate.Restore;
using Core.AndroidSupport.Communicate.Wifi.entity;
using Core.Google.AndroidBackup.Models;
using Core.Google.Data.Model.contact;
using Newtonsoft.Json.Linq;
using Project.DB.WhatsApp;
using Project.DB.WhatsApp.AndroidEntity;
using Project.DB.WhatsApp.Model;
using Project.Enums.Data;
using Service.Google;
using Service.GoogleBuffTransfer.ConvertBak;
using Utilities.AppTool;
using WhatsApp.Tests;
using Xunit;

namespace Restore.Tests
{
    /// <summary>
    /// Restores data to the emulated phone the way the program does: the helper app runs and its
    /// port is forwarded with adb, then the program's classes upload to it over HTTP.
    /// </summary>
    public class RestoreTests : IDisposable
    {
        private const string Serial = "EMU0100";
        private const string Carl = "491703333333@s.whatsapp.net";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "restore-" + Guid.NewGuid().ToString("N"));
        private readonly EmulatedPhone _phone;
        private readonly string _ip;

        public RestoreTests()
        {
            Directory.CreateDirectory(_folder);
            _phone = new EmulatedPhone(_folder, Serial);
            _phone.Start();
            foreach (var app in new[] { "com.helper.app", "com.fwhatsapp" })
            {
                string apk = Path.Combine(_folder, app + ".apk");
                File.WriteAllLines(apk, new[] { app, "1.0" });
                Assert.Contains("Success", AdbHelper.ExecuteAdb(Serial, "install \"" + apk + "\""));
            }
            Assert.True(AdbHelper.startApp(Serial, "com.helper.app", ".Main"));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            AdbHelper.ExecuteAdb(Serial, "forward tcp:" + port + " tcp:" + EmulatedPhone.AppPort);
            _ip = "127.0.0.1:" + port;
        }

        public void Dispose()
        {
            _phone.Dispose();
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            Directory.Delete(_folder, true);
        }

        private static bool Wait(Action<GoolgeRestoreServer> start)
        {
            var server = new GoolgeRestoreServer();
            var done = new System.Threading.Tasks.TaskCompletionSource<bool>();
            server.CompleteEvent += result => done.TrySetResult(result);
            start(server);
            Assert.True(done.Task.Wait(120000));
            return done.Task.Result;
        }

        private static EntryItem Contact(string name, string number)
        {
            return new EntryItem
            {
                contactName = new ContactName { fullName = new FullName { name = name } },
                phoneNumber = new List<PhoneNumber> { new PhoneNumber { label = "mobile", phoneNumber = number } }
            };
        }

        /// <summary>
        /// Runs one restore step of GoolgeRestoreServer.TransferDataToAndroid. Under Mono the
        /// method's own selection code can't load (it names a model with WPF fields), so the test
        /// hands each step the data that code makes with the same converters.
        /// </summary>
        private static void Step(GoolgeRestoreServer server, string name, params object[] arguments)
        {
            typeof(GoolgeRestoreServer).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(server, arguments);
        }

        private static Dictionary<DataCategory, IMBDevice> Contacts(params EntryItem[] contacts)
        {
            var device = new IMBDevice();
            device.Contact.AddRange(AndroidConvert.Instance().ConvertContact(contacts.ToList()));
            return new Dictionary<DataCategory, IMBDevice> { [DataCategory.Contact] = device };
        }

        [Fact]
        public void ContactsMessagesAndWifiReachThePhone()
        {
            ResultDataManager.ClearRecord();
            var server = new GoolgeRestoreServer();
            var info = Contacts(Contact("Ann", "+15550001"), Contact("Bob", "+15550002"));
            info[DataCategory.SMS] = new IMBDevice();
            info[DataCategory.SMS].SmsChat.AddRange(AndroidConvert.Instance().ConvertMessage(new List<Message>
            {
                new Message { recipients = { "+15550001" }, body = "Hi Ann", date = 1700000000000, type = 2 },
                new Message { recipients = { "+15550001" }, body = "Hi back", date = 1700000001000, type = 1 }
            }));

            Step(server, "TransferWifi", _ip, new List<WifiInfo> { new WifiInfo { name = "Home", password = "secret12" } });
            Step(server, "TransferInfo", _ip, info);

            var restored = _phone.RestoredData.ToDictionary(p => p.Key, p => IMBDevice.Parser.ParseFrom(p.Value));
            Assert.Equal(new[] { "Ann", "Bob" }, restored["Contact"].Contact.Select(c => c.CFullName.Value).ToArray());
            Assert.Equal("+15550002", restored["Contact"].Contact[1].CPhoneNumber.Single().Value);
            IMBSMSChat chat = restored["SMS"].SmsChat.Single();
            Assert.Equal("+15550001", chat.CName);
            Assert.Equal(new[] { "Hi Ann", "Hi back" }, chat.SmsMessage.Select(s => s.MName).ToArray());
            // Reading the phone afterwards shows them.
            var contacts = JArray.Parse(File.ReadAllText(Path.Combine(_folder, "contacts.json")));
            Assert.Equal(new[] { "Ann", "Bob" }, contacts.Select(c => (string)c["displayname"]["value"]));
            Assert.Equal("+15550002", (string)contacts[1]["phoneData"].Single()["value"]);
            Assert.Equal(new[] { "Hi Ann", "Hi back" }, JArray.Parse(File.ReadAllText(Path.Combine(_folder, "sms.json"))).Select(m => (string)m["body"]));
            var wifi = JArray.Parse(File.ReadAllText(Path.Combine(_folder, "wifi.json"))).Single();
            Assert.Equal("Home", (string)wifi["name"]);
            Assert.Equal("secret12", (string)wifi["password"]);
            Assert.Equal(4, ResultDataManager.Instance.SuccessCount);
        }

        [Fact]
        public void UploadsThePhoneRefusesOrThatAreMissingFail()
        {
            // The phone has no room: the contacts are recorded as failed.
            ResultDataManager.ClearRecord();
            _phone.FreeSpace = 0;
            Step(new GoolgeRestoreServer(), "TransferInfo", _ip, Contacts(Contact("Ann", "+15550001")));
            Assert.Empty(_phone.RestoredData);
            Assert.Equal(0, ResultDataManager.Instance.SuccessCount);
            Assert.Equal("Ann", ((SELLEVEXLabelValue)ResultDataManager.Instance.ResultList.Single().TransferItem).Value);

            // A WhatsApp restore without its message database sends nothing and leaves WhatsApp as it is.
            _phone.FreeSpace = long.MaxValue;
            Assert.False(new RestoreAndroid(_ip, Serial, _folder, null).Restore());
            Assert.False(new HttpRestore(_ip, true).UploadFile("", Path.Combine(_folder, "missing.jpg"), "DCIM/missing.jpg"));
            Assert.False(Directory.Exists(Path.Combine(_folder, "sdcard")));
            Assert.DoesNotContain(_phone.AdbLog, l => l.Contains("force-stop com.fwhatsapp"));
            // With it and no media list, the database goes up and WhatsApp is restarted to read it.
            File.WriteAllText(Path.Combine(_folder, "msgstore.db"), "store");
            Assert.True(new RestoreAndroid(_ip, Serial, _folder, null).Restore());
            Assert.Equal("store", File.ReadAllText(Path.Combine(_folder, "data", "data", "com.fwhatsapp", "databases", "msgstore.db")));
            Assert.Contains(_phone.AdbLog, l => l.EndsWith("shell am force-stop com.fwhatsapp"));
            // Its media go to the phone's WhatsApp folder from "Media" on, or at their path without one.
            Directory.CreateDirectory(Path.Combine(_folder, "Media"));
            File.WriteAllText(Path.Combine(_folder, "Media", "a.jpg"), "pic");
            File.WriteAllText(Path.Combine(_folder, "note.opus"), "voice");
            var medias = new List<WAMedia> { new WAMedia { MediaLocalPath = "Media/a.jpg" }, new WAMedia { MediaLocalPath = "note.opus" } };
            Assert.True(new RestoreAndroid(_ip, Serial, _folder, medias).Restore());
            Assert.Equal("pic", File.ReadAllText(Path.Combine(_folder, "sdcard", "WhatsApp", "Media", "a.jpg")));
            Assert.Equal("voice", File.ReadAllText(Path.Combine(_folder, "sdcard", "WhatsApp", "note.opus")));
        }

        /// <summary>
        /// A WhatsApp backup (Android layout) with a chat with Carl: a text and a picture with its file.
        /// </summary>
        private string WriteBackup()
        {
            string backup = Path.Combine(_folder, "backup");
            string msgstore = ChatDatabases.WindowsPath(WhatsAppBackupNameConfig.GetDataBaseFullPath(backup, WhatsAppDataBaseType.Message));
            using (var db = ChatDatabases.Open(msgstore))
            {
                CreateMessageTables(db);
                ChatDatabases.CreateTable<messages>(db, "_id");
                ChatDatabases.CreateTable<message_link>(db, "_id");
                ChatDatabases.CreateTable<message_text>(db, "message_row_id");
                ChatDatabases.CreateTable<message_poll_option>(db, "_id");
                ChatDatabases.CreateTable<group_participants>(db, "_id");
                ChatDatabases.CreateTable<receipts>(db, "_id");
                ChatDatabases.Execute(db, "INSERT INTO jid (_id, user, server, type, raw_string) VALUES (1, '491703333333', 's.whatsapp.net', 0, @p0)", Carl);
                ChatDatabases.Execute(db, "INSERT INTO chat (_id, jid_row_id, created_timestamp, archived) VALUES (1, 1, 1700000000000, 0)");
                ChatDatabases.Execute(db, "INSERT INTO message (_id, chat_row_id, from_me, key_id, sender_jid_row_id, status, timestamp, received_timestamp, receipt_server_timestamp, message_type, text_data, origin, sort_id) VALUES (2, 1, 0, 'C1', 0, 0, 1700000001000, 1700000001000, 1700000001000, 0, 'Hi Carl', 0, 2)");
                ChatDatabases.Execute(db, "INSERT INTO message (_id, chat_row_id, from_me, key_id, sender_jid_row_id, status, timestamp, received_timestamp, receipt_server_timestamp, message_type, text_data, origin, sort_id) VALUES (3, 1, 1, 'C2', 0, 13, 1700000002000, 1700000002000, 1700000002000, 1, NULL, 0, 3)");
                ChatDatabases.Execute(db, "INSERT INTO message_media (message_row_id, chat_row_id, file_path, file_size, mime_type, media_name, media_key, media_duration, width, height) VALUES (3, 1, 'Media/WhatsApp Images/Sent/IMG-2.jpg', 3, 'image/jpeg', 'IMG-2.jpg', @p0, 0, 640, 480)", new byte[] { 5 });
            }
            using (var wa = ChatDatabases.Open(ChatDatabases.WindowsPath(WhatsAppBackupNameConfig.GetDataBaseFullPath(backup, WhatsAppDataBaseType.Contact))))
            {
                ChatDatabases.CreateTable<wa_contacts>(wa, "_id");
            }
            string image = Path.Combine(backup, "WhatsApp", "Media", "WhatsApp Images", "Sent", "IMG-2.jpg");
            Directory.CreateDirectory(Path.GetDirectoryName(image));
            File.WriteAllBytes(image, new byte[] { 1, 2, 3 });
            return backup;
        }

        private static void CreateMessageTables(System.Data.SQLite.SQLiteConnection db)
        {
            ChatDatabases.CreateTable<jid>(db, "_id");
            ChatDatabases.CreateTable<chat>(db, "_id");
            ChatDatabases.CreateTable<message>(db, "_id");
            ChatDatabases.CreateTable<message_media>(db, "message_row_id");
            ChatDatabases.CreateTable<message_location>(db, "message_row_id");
            ChatDatabases.CreateTable<message_vcard>(db, "_id");
            ChatDatabases.CreateTable<message_thumbnail>(db, "message_row_id");
            ChatDatabases.CreateTable<call_log>(db, "_id");
            ChatDatabases.CreateTable<group_participant_user>(db, "_id");
            ChatDatabases.CreateTable<frequent>(db, "_id");
            ChatDatabases.CreateTable<frequents>(db, "_id");
        }

        [Fact]
        public void WhatsAppChatsMoveIntoThePhonesWhatsApp()
        {
            string backup = WriteBackup();
            string phoneStore = Path.Combine(_folder, "data", "data", "com.fwhatsapp", "databases", "msgstore.db");
            using (var db = ChatDatabases.Open(phoneStore))
            {
                CreateMessageTables(db);
                ChatDatabases.Execute(db, "INSERT INTO message (_id, chat_row_id, from_me, key_id, sort_id) VALUES (1, -1, 0, '-1', 1)");
                ChatDatabases.Execute(db, "INSERT INTO message (_id, chat_row_id, from_me, key_id, sort_id) VALUES (2, 5, 0, 'OWN', 2)");
            }
            System.Data.SQLite.SQLiteConnection.ClearAllPools();

            Assert.True(Wait(server => server.TransferWhatsAppToAndroid(_ip, Serial, new List<string> { Carl }, backup, false)));

            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            using (var android = new AndroidWhatsApp2022Db(phoneStore))
            {
                Assert.Equal(new[] { "-1", "OWN", "C1", "C2" }, android.GetMessage().Select(m => m.key_id).ToArray());
                Assert.Contains(Carl, android.GetJids().Select(j => j.raw_string));
            }
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(_folder, "sdcard", "WhatsApp", "Media", "WhatsApp Images", "Sent", "IMG-2.jpg")));
            Assert.Contains(_phone.AdbLog, l => l.EndsWith("shell am force-stop com.fwhatsapp"));
            Assert.Equal("com.fwhatsapp", _phone.RunningPackage);

            // As a step of TransferDataToAndroid the chat counts among its successes, and the
            // completion waits for that transfer's end.
            ResultDataManager.ClearRecord();
            var transfer = new GoolgeRestoreServer();
            var completions = new List<bool>();
            transfer.CompleteEvent += completions.Add;
            Step(transfer, "TransferWhatsApp", _ip, Serial, new List<string> { Carl }, backup);
            Assert.Empty(completions);
            Assert.Equal(1, ResultDataManager.Instance.SuccessCount);
        }
    }
}
