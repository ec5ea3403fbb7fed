using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidPhone;
using Core.AndroidConnect.New.Info;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.Tool;
using Module.Recover;
using Module.Recover.ViewModel.Analysis.Deep;
using Module.Recover.ViewModel.Analysis.Guide;
using Project.Enums.Control;
using Project.Enums.Data;
using Service.Export.ExportService;
using Service.Export.ExportService.Android;
using Tests.Shared;
using Utilities.Config;
using Xunit;

namespace Recover.Tests
{
    /// <summary>
    /// Recover's quick scan of a phone on USB: the phone's contacts and messages, read from the
    /// emulated phone's helper app as the scan page reads them, then written to the computer as
    /// the transfer page writes them; LINE's attachments, read through adb's "ls -R"; the deep scan
    /// of the same phone lists each record once, with the WhatsApp chats of the message store it pulls.
    /// </summary>
    [Collection("Recover pages")]
    public class QuickScanTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "quickscan-" + Guid.NewGuid().ToString("N"));
        private readonly string _apk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceConfig.appPath);
        private readonly string[] _pulled = { Path.Combine(Path.GetTempPath(), "DeviceDB", "EMUQR01"), Path.Combine(Path.GetTempPath(), "DeviceDB", "EMUDR01") };

        public QuickScanTests()
        {
            RecoverPagesTests.Init();
            Directory.CreateDirectory(_folder);
            File.WriteAllLines(_apk, new[] { DeviceConfig.packageName, "1.0.0" });
            PhoneOnUsb.StartMonitor();
        }

        public void Dispose()
        {
            File.Delete(_apk);
            Directory.Delete(_folder, true);
            foreach (string pulled in _pulled.Where(Directory.Exists))
            {
                Directory.Delete(pulled, true);
            }
        }

        [Fact]
        public async Task ListsThePhonesContactsAndMessages_AndWritesThemToTheComputer_TheDeepScanListsEachOnce()
        {
            File.WriteAllText(Path.Combine(_folder, "deviceinfo.json"), "{\"deviceName\":\"Scan Pixel\"}");
            File.WriteAllText(Path.Combine(_folder, "contacts.json"),
                "[{\"id\":\"3\",\"displayname\":{\"value\":\"Ann Lee\"},\"companyName\":{\"value\":\"Acme\"},\"phoneData\":[{\"value\":\"+15550101\",\"lable\":\"mobile\"}]}," +
                "{\"id\":\"4\",\"phoneData\":[{\"value\":\"+15550102\",\"lable\":\"home\"}]}]");
            File.WriteAllText(Path.Combine(_folder, "sms.json"),
                "[{\"id\":11,\"threadId\":5,\"address\":\"+15550101\",\"body\":\"Lunch at noon?\",\"date\":1700000000000,\"type\":1}," +
                "{\"id\":12,\"threadId\":5,\"address\":\"+15550101\",\"body\":\"Yes, see you\",\"date\":1700000060000,\"type\":2}]");
            File.WriteAllText(Path.Combine(_folder, "calllog.json"), "[{\"id\":\"1\",\"number\":\"+15550101\",\"duration\":42,\"type\":2,\"date\":1700000000000}]");
            // LINE's attachments: a chat's photo and a sticker (listed with "ls -R"), and a file elsewhere in its folder.
            string line = Path.Combine(_folder, "sdcard", "Android", "data", "jp.naver.line.android", "files");
            Directory.CreateDirectory(Path.Combine(line, "chats", "room1"));
            Directory.CreateDirectory(Path.Combine(line, "stickers", "pack"));
            File.WriteAllText(Path.Combine(line, "chats", "room1", "pic.jpg"), "jpeg");
            File.WriteAllText(Path.Combine(line, "stickers", "pack", "wave.png"), "png");
            File.WriteAllText(Path.Combine(line, "settings.dat"), "other");
            using (var phone = new EmulatedPhone(_folder, "EMUQR01"))
            {
                phone.Start();
                await PhoneOnUsb.Connect("EMUQR01");
                AndroidDataCacheService.Instance.IsDeviceManagerModule = false;
                AndroidDataCacheService.Instance.SetAllDataInvalid("EMUQR01");
                var service = new AndroidDataService("EMUQR01");
                var contacts = new DataCategoryBase(DataCategory.Contact);
                var messages = new DataCategoryBase(DataCategory.Message);
                var lineFiles = new DataCategoryBase(DataCategory.LineAttachment);

                service.QueryData(contacts, false, true);
                service.QueryData(messages, false, true);
                service.QueryData(lineFiles, false, true);

                var people = contacts.Child.Cast<DataContact>().ToList();
                Assert.Equal(new[] { "Ann Lee", "+15550102" }, people.Select(c => c.FullName));
                Assert.Equal("Acme", people[0].Organization);
                var chat = (DataChat)messages.Child.Single();
                Assert.Equal("+15550101", chat.Title);
                Assert.Equal(new[] { "Lunch at noon?", "Yes, see you" }, chat.Child.Cast<DataChat>().Select(m => m.MsgText));
                Assert.Equal(new[] { false, true }, chat.Child.Cast<DataChat>().Select(m => m.IsOneself));
                Assert.Equal(new[] { "pic.jpg", "wave.png" }, lineFiles.Child.Cast<DataFileBase>().Select(f => f.FileName).OrderBy(n => n));

                // Everything checked, the transfer page hands it to the export to the computer.
                foreach (var category in new[] { contacts, messages })
                {
                    category.RegistCheckChangedEvent();
                    category.IsChecked = true;
                }
                var selected = new Dictionary<DataCategory, List<object>>
                {
                    { DataCategory.Contact, contacts.GetSelectedItem(false, -1) },
                    { DataCategory.Message, messages.GetSelectedItem(false, -1) }
                };
                string exportPath = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath, Path.Combine(_folder, "pc"), true);
                var export = new ExportToPCService("EMUQR01", selected);
                var finished = new TaskCompletionSource<bool>();
                export.ExportFinishedEvent += ok => finished.TrySetResult(ok);
                try
                {
                    export.StartExport();
                    Assert.Same(finished.Task, await Task.WhenAny(finished.Task, Task.Delay(60000)));
                }
                finally
                {
                    ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath, exportPath ?? "", true);
                }
                Assert.True(finished.Task.Result);
                string written = string.Concat(Directory.GetFiles(ExportBase.ExportPath, "*", SearchOption.AllDirectories).Select(File.ReadAllText));
                Assert.Contains("Ann Lee", written);
                Assert.Contains("+15550102", written);
                Assert.Contains("Lunch at noon?", written);
                Assert.Contains("Yes, see you", written);

                // The deep scan page reads the same categories again, deleted records asked for.
                AndroidDataCacheService.Instance.SetAllDataInvalid("EMUQR01");
                var deep = new[] { DataCategory.Message, DataCategory.Contact, DataCategory.CallLog, DataCategory.WhatsApp }.Select(c => new DataCategoryBase(c)).ToList();
                // A rooted phone: the scan copies WhatsApp's message store out as root and pulls it.
                File.WriteAllText(Path.Combine(_folder, "rooted.txt"), "");
                WriteMsgStore(Path.Combine(_folder, "data", "data", "com.whatsapp", "databases", "msgstore.db"));
                foreach (var category in deep)
                {
                    service.QueryData(category, true, true);
                }
                Assert.Equal(new[] { 1, 2, 1, 1 }, deep.Select(c => c.Child.Count));
                var waChat = (DataChat)deep[3].Child.Single();
                Assert.Equal("15550103", waChat.Title);
                Assert.Equal("See you at the station", ((DataChat)waChat.Child.Single()).MsgText);
                await PhoneOnUsb.PlugIn("EMUQR01", true);
            }
        }

        /// <summary>
        /// The deep scan of a rooted phone, page by page: the WhatsApp and LINE it selects list the
        /// chats of the databases it pulls and bring their attachment nodes, which list the media on
        /// the phone (under WhatsApp/Media, asked for as whatsapp/media); all are written to the computer,
        /// a captioned photo as an image entry, a captioned document as a document entry, each WhatsApp
        /// message as sent or received, and each LINE message under its date's day line, with its time.
        /// </summary>
        [Fact]
        public async Task TheDeepScanListsWhatsAppAndLineAttachments_AndWritesThemToTheComputer()
        {
            PageWindows.Install(false);
            PageWindows.Reset();
            File.WriteAllText(Path.Combine(_folder, "deviceinfo.json"), "{\"deviceName\":\"Deep Pixel\"}");
            File.WriteAllText(Path.Combine(_folder, "rooted.txt"), "");
            WriteMsgStore(Path.Combine(_folder, "data", "data", "com.whatsapp", "databases", "msgstore.db"),
                "INSERT INTO jid VALUES (2, '120363', 'g.us', '120363@g.us')", "INSERT INTO chat VALUES (2, 2, 'Hiking club')",
                "INSERT INTO message VALUES (2, 2, 0, 'k2', 1700000180000, 0, 'Trail at nine')", "INSERT INTO message VALUES (3, 2, 1, 'k3', 1700000240000, 0, 'Bring water')",
                "INSERT INTO message VALUES (4, 1, 0, 'k4', 1700000150000, 1, 'Photo of the greenhouse')", "INSERT INTO message VALUES (5, 1, 0, 'k5', 1700000160000, 9, 'Greenhouse plan')");
            WriteDb(Path.Combine(_folder, "data", "data", "jp.naver.line.android", "databases", "naver_line"),
                "CREATE TABLE chat (chat_id TEXT, chat_name TEXT)", "CREATE TABLE chat_history (chat_id TEXT, content TEXT, created_time INTEGER, attachement_type INTEGER)",
                "INSERT INTO chat VALUES ('u1', 'Mia Sato'), ('c2', 'Book club')",
                "INSERT INTO chat_history VALUES ('u1', 'Dinner at seven?', 1700000300000, 0), ('u1', NULL, 1700000360000, 1), ('c2', 'Chapter three tonight', 1700100000000, 0), ('c2', 'Chapter four', 1702692000000, 0)");
            var media = new Dictionary<string, string>
            {
                { "sdcard/WhatsApp/Media/WhatsApp Images/IMG-1.jpg", "wa photo" },
                { "sdcard/WhatsApp/Media/WhatsApp Documents/notes.pdf", "wa document" },
                { "sdcard/Android/data/jp.naver.line.android/files/chats/room1/pic.jpg", "line photo" },
                { "sdcard/Android/data/jp.naver.line.android/files/chats/room1/voice.m4a", "line voice" }
            };
            foreach (var file in media)
            {
                string path = Path.Combine(_folder, file.Key);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, file.Value);
            }
            string exportPath = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath);
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath, Path.Combine(_folder, "pc"), true);
            try
            {
                using (var phone = new EmulatedPhone(_folder, "EMUDR01"))
                {
                    phone.Start();
                    await PhoneOnUsb.Connect("EMUDR01");
                    var pages = new ModulePages(new ModuleContainerRecover());
                    var main = new DRMainViewModel();
                    var parameter = RecoverPagesTests.Open(main);
                    main.CategoryRoot.Child.Cast<DataCategoryBase>().Where(c => c.CategoryType != DataCategory.WhatsApp && c.CategoryType != DataCategory.Line)
                        .ToList().ForEach(c => c.IsChecked = false);
                    main.CommandNext.Execute(null);
                    var next = RecoverPagesTests.LastNavigation();
                    ((AndroidConnectedViewModel)pages.Open(next.Source, next.Parameters)).CommandStart.Execute(null);
                    next = RecoverPagesTests.LastNavigation();
                    Assert.Equal(nameof(NavigationName.DR_CheckRoot), next.Source);
                    int before = RecoverPagesTests.NavigationCount;
                    pages.Open(next.Source, next.Parameters);
                    for (int i = 0; i < 600 && RecoverPagesTests.NavigationCount == before; i++)
                    {
                        await Task.Delay(100);
                    }
                    next = RecoverPagesTests.LastNavigation();
                    Assert.Equal(nameof(NavigationName.BackUpRecord_DC), next.Source);
                    var data = (Module.Base.ViewModel.CommonControl.DataDisplayed.DataDisplayedViewModel)pages.Open(next.Source, next.Parameters, next.Region);
                    for (int i = 0; i < 600 && data.IsLoadingData; i++)
                    {
                        await Task.Delay(100);
                    }

                    var found = data.CategoryItems.ToDictionary(c => c.CategoryType);
                    Assert.Equal(new[] { "15550103", "Hiking club" }, found[DataCategory.WhatsApp].Child.Cast<DataChat>().Select(c => c.Title));
                    // Each WhatsApp chat carries its last message's date.
                    Assert.Equal(new[] { 1700000160000, 1700000240000 }.Select(ms => DateTimeOffset.FromUnixTimeMilliseconds(ms).LocalDateTime), found[DataCategory.WhatsApp].Child.Cast<DataChat>().Select(c => c.ChatDateTime));
                    Assert.Equal(new[] { "Mia Sato", "Book club" }, found[DataCategory.Line].Child.Cast<DataChat>().Select(c => c.Title));
                    Assert.Equal(new[] { "IMG-1.jpg", "notes.pdf" }, found[DataCategory.WhatsAppAttachment].Child.Cast<DataFileBase>().Select(f => f.FileName).OrderBy(n => n));
                    Assert.Equal(new[] { "pic.jpg", "voice.m4a" }, found[DataCategory.LineAttachment].Child.Cast<DataFileBase>().Select(f => f.FileName).OrderBy(n => n));

                    // All checked, "to PC" hands them on (the unregistered program stops there) and the
                    // transfer page writes them.
                    foreach (var category in data.CategoryItems)
                    {
                        category.RegistCheckChangedEvent();
                        category.IsChecked = true;
                    }
                    data.OnCommandToPC();
                    RecoverPagesTests.Transfer(parameter);
                    Assert.True(parameter.IsTransferSuccess);
                    var written = Directory.GetFiles(ExportBase.ExportPath, "*", SearchOption.AllDirectories);
                    Assert.Empty(media.Values.Except(written.Select(File.ReadAllText)));
                    string html = string.Concat(written.Where(f => f.EndsWith(".html")).Select(File.ReadAllText));
                    Assert.Empty(new[] { "See you at the station", "Trail at nine", "Bring water", "Dinner at seven?", "Chapter three tonight" }.Where(t => !html.Contains(t)));
                    Assert.Matches("\"text\":\"Photo of the greenhouse\"[^}]*\"type\":\"image\"", html);
                    Assert.Matches("\"text\":\"Greenhouse plan\"[^}]*\"type\":\"doc\"", html);
                    Assert.Matches("\"fromMe\":true[^}]*\"text\":\"Bring water\"", html);
                    Assert.Matches("\"fromMe\":false[^}]*\"text\":\"Trail at nine\"", html);
                    // Each LINE page dates its message: the day line (one a date, months apart too), then the message's time.
                    foreach (var line in new[] { ("Mia Sato", "Dinner at seven?", 1700000300000), ("Book club", "Chapter three tonight", 1700100000000), ("Book club", "Chapter four", 1702692000000) })
                    {
                        DateTime at = DateTimeOffset.FromUnixTimeMilliseconds(line.Item3).LocalDateTime;
                        string page = File.ReadAllText(written.Single(f => Path.GetFileName(f) == line.Item1 + ".html"));
                        Assert.Contains($"\"text\":\"{at:yyyy-MM-dd}\"", page);
                        Assert.Contains($"\"text\":\"{line.Item2}\",\"time\":\"{at:HH:mm}\"", page);
                    }
                }
            }
            finally
            {
                await PhoneOnUsb.PlugIn("EMUDR01", true);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath, exportPath ?? "", true);
            }
        }

        /// <summary>
        /// A WhatsApp message store (2022 layout) with one chat of one message, and the rows given.
        /// </summary>
        private static void WriteMsgStore(string path, params string[] rows)
        {
            WriteDb(path, new[]
            {
                "CREATE TABLE jid (_id INTEGER PRIMARY KEY, user TEXT, server TEXT, raw_string TEXT)",
                "CREATE TABLE chat (_id INTEGER PRIMARY KEY, jid_row_id INTEGER, subject TEXT)",
                "CREATE TABLE message (_id INTEGER PRIMARY KEY, chat_row_id INTEGER, from_me INTEGER, key_id TEXT, timestamp INTEGER, message_type INTEGER, text_data TEXT)",
                "INSERT INTO jid VALUES (1, '15550103', 's.whatsapp.net', '15550103@s.whatsapp.net')",
                "INSERT INTO chat VALUES (1, 1, NULL)",
                "INSERT INTO message VALUES (1, 1, 1, 'k1', 1700000120000, 0, 'See you at the station')"
            }.Concat(rows).ToArray());
        }

        private static void WriteDb(string path, params string[] sqls)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var store = new SQLiteConnection("Data Source=" + path))
            {
                store.Open();
                foreach (string sql in sqls)
                {
                    using (var command = new SQLiteCommand(sql, store))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
