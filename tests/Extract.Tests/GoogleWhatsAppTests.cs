using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AndroidPhone;
using Core.AndroidSupport.AdbTool;
using Core.Google;
using Core.Google.Data.Login;
using Core.Google.Data.Models.user;
using GoogleServer;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.ViewModel.CommonControl.DataDisplayed;
using Module.Extract.Model;
using Module.Extract.Model.Google;
using Module.Extract.ViewModel.GoogleBackup;
using Module.Extract.ViewModel.GoogleBackup.WhatsApp;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Project.AndroidData.Connect;
using Project.DB.WhatsApp.AndroidEntity;
using Project.Enums.Data;
using Service.Export.Model.SocailModel;
using Service.Google;
using Service.Google.Model;
using Service.Google.Record;
using Service.Google.Service;
using Tests.Shared;
using Utilities.Config;
using Xunit;

namespace Extract.Tests
{
    /// <summary>
    /// The Google account's WhatsApp backup as the extract module's pages take it: sign in, the
    /// backup list, its download, the key that opens its databases and the chats read from them.
    /// (The Google tests share the hosts and the backup record, so they run one at a time.)
    /// </summary>
    [Collection("Google account")]
    public class GoogleWhatsAppTests : IDisposable
    {
        private const string Account = "tester@gmail.com";
        private const string Key = "00112233445566778899aabbccddeeff0123456789abcdef0f1e2d3c4b5a6978";
        private readonly string _cloud = Path.Combine(Path.GetTempPath(), "extract-wa-" + Guid.NewGuid().ToString("N"));
        private readonly string _number = "1555" + DateTime.Now.Ticks % 10000000;
        private readonly GoogleStandIn _server;
        private InfoModel _backup;

        public GoogleWhatsAppTests()
        {
            WpfTypesForMono.Install();
            Directory.CreateDirectory(_cloud);
            _server = new GoogleStandIn(_cloud, Account, "secret");
            GoogleHosts.AuthUrl = _server.BaseUrl + "/auth";
            GoogleHosts.OAuthUrl = _server.BaseUrl + "/oauth";
            GoogleHosts.WhatsAppBackupUrl = _server.BaseUrl + "/whatsapp";
            BackupRecordService.Instance.RecordPath = _cloud + "-record.json";
        }

        public void Dispose()
        {
            _server.Dispose();
            SQLiteConnection.ClearAllPools();
            if (_backup?.BackupPath != null)
            {
                Directory.Delete(_backup.BackupPath, true);
                unlink(_backup.BackupPath + @"\WhatsApp\Databases\db\msgstore.db");
                unlink(_backup.BackupPath + @"\WhatsApp\Databases\db\wa.db");
            }
            Directory.Delete(_cloud, true);
            File.Delete(BackupRecordService.Instance.RecordPath);
        }

        /// <summary>
        /// The Drive backup (Carl's chat and the group's, each with a picture) signed in to, listed,
        /// downloaded and opened with its key, as the sign-in page, the backup list and the password
        /// dialog take it; extract then holds the sign-in and the backup.
        /// </summary>
        private GoolgeRestoreServer OpenDriveBackup(ExtractModuleParameter extract)
        {
            string drive = Path.Combine(_cloud, "whatsapp", _number);
            Directory.CreateDirectory(Path.Combine(drive, "files", "Databases"));
            Directory.CreateDirectory(Path.Combine(drive, "files", "Media", "WhatsApp Images"));
            File.WriteAllText(Path.Combine(drive, "files", "Media", "WhatsApp Images", "IMG-1.jpg"), "Carl's picture");
            File.WriteAllText(Path.Combine(drive, "files", "Media", "WhatsApp Images", "IMG-2.jpg"), "Dora's picture");
            File.WriteAllText(Path.Combine(drive, "info.json"), "{\"size\":\"1 MB\",\"version\":\"2.24\",\"time\":\"2026-12-01 10:00:00\",\"Messages\":\"2\",\"Media_files\":\"0\"}");
            File.WriteAllBytes(Path.Combine(drive, "files", "Databases", "msgstore.db.crypt15"), Encrypt(MessageStore(), true));
            File.WriteAllBytes(Path.Combine(drive, "files", "Databases", "wa.db.crypt15"), Encrypt(Contacts(), false));
            LoginAccount.Getinstance().OpenBrowser = url => Task.Run(() => new WebClient().DownloadString(url));
            var google = new GoolgeRestoreServer();

            // The sign-in page: the browser sign-in, then the account's WhatsApp backups listed
            // with its token.
            CloudLoginInfoModel signedIn = null;
            var done = new ManualResetEventSlim();
            google.LoginGoogleEvent += (ok, info) => { signedIn = info; done.Set(); };
            google.LoginGoogle();
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            // The account page it opens, handed the module's parameter that keeps the sign-in.
            extract.googleParameter.CloudInfo = signedIn;
            extract.googleParameter.Account = signedIn.Email;
            var home = Pages.Open<GoogleUserinfoViewModel>(extract);
            Assert.Equal("tester", home.Name);
            Assert.Equal(Account, home.MyProperty);
            List<InfoModel> listed = null;
            google.WhatsappBackupResultEvent += backups => listed = backups;
            google.WhatsAppBackupLogin(signedIn.Email, signedIn.GoogleID);
            InfoModel backup = Assert.Single(listed);
            Assert.Equal(_number, backup.name);

            // The backup list's item for it, downloaded.
            var item = new GoogleBackupItem(new WhatsAppGoogleBackupClient(), new WhatsAppAccount { Email = signedIn.Email, Password = signedIn.GoogleID, PhoneNumber = backup.name }, null, null)
            {
                InfoModel = backup
            };
            Assert.True(item.Download());
            _backup = item.InfoModel;
            string db = Path.Combine(_backup.BackupPath, "WhatsApp", "Databases", "db");

            // The password dialog: a key that does not open the backup leaves it encrypted; its
            // key does, and the detail page reads the chats.
            Assert.False(WhatsAppEncryptedBackup.Decrypt(_backup, Key.Replace('0', '1')));
            Assert.False(Directory.Exists(db));
            Assert.True(WhatsAppEncryptedBackup.Decrypt(_backup, string.Join(" ", Enumerable.Range(0, 16).Select(i => Key.Substring(i * 4, 4)))));
            Assert.True(_backup.Decrypted);

            // SQLite opens the Windows path the reader names as it is.
            foreach (string name in new[] { "msgstore.db", "wa.db" })
            {
                symlink(Path.Combine(db, name), _backup.BackupPath + @"\WhatsApp\Databases\db\" + name);
            }
            extract.googleParameter.CurrentGoogleBackup = _backup;
            return google;
        }

        /// <summary>
        /// The detail page's chat category, once it shows both chats and they can be checked.
        /// </summary>
        private static DataCategoryBase Chats(WhatsAppDetailViewModel page)
        {
            DataCategoryBase chats = page.CategoryItems.Single(c => c.CategoryType == DataCategory.Chat);
            Assert.Equal(Project.Enums.Control.NavigationName.DisplayedWhatsAppChatView, chats.NavigationName);
            Assert.True(SpinWait.SpinUntil(() => chats.Child.Count == 2 && chats.IsCheckEnabled, 30000));
            return chats;
        }

        [Fact]
        public void SignIn_ShowsTheAccount_ListsTheDriveBackup_WhoseKeyOpensItsChats_WithTheirPictures()
        {
            var extract = new ExtractModuleParameter();
            GoolgeRestoreServer google = OpenDriveBackup(extract);
            SocialDetailModel detail = google.GetGoogleWhatsAppData(_backup.BackupPath);
            Assert.Equal(new[] { "Carl C.", "Club" }, detail.ChatCollection.Select(c => c.ChatTitle).OrderBy(t => t));
            Assert.Equal("Hello club", detail.ChatCollection.Single(c => c.ChatTitle == "Club").MsgList.First().MsgText);

            // The detail page's media category lists both pictures.
            var page = Pages.Open<WhatsAppDetailViewModel>(extract);
            DataCategoryBase media = page.CategoryItems.Single(c => c.CategoryType == DataCategory.Media);
            DataCategoryBase chats = Chats(page);
            Assert.True(SpinWait.SpinUntil(() => media.ItemCount == 2, 30000));
            Assert.Equal(new[] { "IMG-1.jpg", "IMG-2.jpg" }, media.Child.Cast<DataFileBase>().Select(f => f.FileName).OrderBy(n => n));

            // Carl's chat, exported to the computer, names its picture and has it copied beside it.
            object carl = chats.Child.Cast<DataChat>().Single(c => c.Title == "Carl C.").OriginalData;
            string exportFolder = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath);
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath, Path.Combine(_cloud, "export"), true);
            var exported = new TaskCompletionSource<bool>();
            google.CompleteEvent += ok => exported.TrySetResult(ok);
            try
            {
                google.TransferFileToPC(extract.googleParameter.extractType, new Dictionary<DataCategory, List<object>> { [DataCategory.RestoreWhatsApp] = new List<object> { carl } }, detail);
                Assert.True(exported.Task.Wait(60000) && exported.Task.Result);
            }
            finally
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath, exportFolder ?? "", true);
            }
            string html = Directory.GetFiles(Path.Combine(_cloud, "export"), "*.html", SearchOption.AllDirectories).Single();
            Assert.Contains("\"type\":\"image\",\"url\":\"Attachment\\/IMG-1.jpg\"", File.ReadAllText(html));
            Assert.Equal("Carl's picture", File.ReadAllText(Path.Combine(Path.GetDirectoryName(html), "Attachment", "IMG-1.jpg")));
        }

        [Fact]
        public void BothChatsCheckedOnTheDetailPage_AreRestoredIntoThePhonesWhatsApp_BesideItsOwnChat_WithTheirPictures()
        {
            string phone = Path.Combine(_cloud, "phone");
            string phoneStore = Path.Combine(phone, "data", "data", "com.fwhatsapp", "databases", "msgstore.db");
            Directory.CreateDirectory(Path.GetDirectoryName(phoneStore));
            File.WriteAllBytes(phoneStore, Database(MessageTables, "INSERT INTO jid (_id, user, server, type, raw_string) VALUES (1, '491705555555', 's.whatsapp.net', 0, '491705555555@s.whatsapp.net');" +
                "INSERT INTO chat (_id, jid_row_id, created_timestamp, archived) VALUES (1, 1, 1600000000000, 0);" +
                "INSERT INTO message (_id, chat_row_id, from_me, key_id, sender_jid_row_id, status, timestamp, received_timestamp, receipt_server_timestamp, message_type, text_data, origin, sort_id)" +
                " VALUES (1, -1, 0, '-1', 0, 0, 0, 0, -1, 0, NULL, 0, 1), (2, 1, 1, 'OWN', 0, 13, 1600000001000, 1600000001000, 1600000001000, 0, 'Hi Eve', 0, 2);"));
            using (var emulated = new EmulatedPhone(phone, "EMUGWA1"))
            {
                emulated.Start();
                foreach (var app in new[] { "com.helper.app", "com.fwhatsapp" })
                {
                    File.WriteAllLines(Path.Combine(phone, app + ".apk"), new[] { app, "1.0" });
                    Assert.Contains("Success", AdbHelper.ExecuteAdb("EMUGWA1", "install \"" + Path.Combine(phone, app + ".apk") + "\""));
                }
                Assert.True(AdbHelper.startApp("EMUGWA1", "com.helper.app", ".Main"));
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                string ip = probe.LocalEndpoint.ToString();
                probe.Stop();
                AdbHelper.ExecuteAdb("EMUGWA1", "forward tcp:" + ip.Split(':')[1] + " tcp:" + EmulatedPhone.AppPort);
                var extract = new ExtractModuleParameter();
                OpenDriveBackup(extract);
                var page = Pages.Open<WhatsAppDetailViewModel>(extract);
                Chats(page).IsChecked = true;

                // The page's hand-off to the phone chosen, past its licence check (refused here) as a
                // registered user goes on; the transfer page starts the restore.
                var handed = (List<DataItemBase>)typeof(DataDisplayedViewModel).GetMethod("GetSelectData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { false });
                extract._currentDevice = new AdbDevice { SerialNumber = "EMUGWA1", IP = ip };
                extract.googleParameter.TransferData = new Dictionary<DataCategory, List<object>>
                {
                    [DataCategory.WhatsAppMedia] = new List<object>(),
                    [DataCategory.CallLog] = new List<object>(),
                    [DataCategory.RestoreWhatsApp] = handed.Where(j => j.ItemType == DataCategory.Chat).Select(j => j.OriginalData).ToList()
                };
                Pages.Open(extract, new ExtractTransferViewModel(new GoolgeRestoreServer()));
                Assert.True(SpinWait.SpinUntil(() => extract.IsTransferSuccess, 120000));
            }

            SQLiteConnection.ClearAllPools();
            using (var store = new SQLiteConnection("Data Source=" + phoneStore))
            {
                store.Open();
                var messages = new SQLiteCommand("SELECT raw_string, key_id FROM message JOIN chat ON chat._id = chat_row_id JOIN jid ON jid._id = jid_row_id", store).ExecuteReader();
                Assert.Equal(new[] { "120363000000000002@g.us G1", "120363000000000002@g.us G2", "491703333333@s.whatsapp.net C1", "491703333333@s.whatsapp.net C2", "491705555555@s.whatsapp.net OWN" },
                    messages.Cast<IDataRecord>().Select(r => r[0] + " " + r[1]).OrderBy(m => m));
            }
            string pictures = Path.Combine(phone, "sdcard", "WhatsApp", "Media", "WhatsApp Images");
            Assert.Equal("Carl's picture", File.ReadAllText(Path.Combine(pictures, "IMG-1.jpg")));
            Assert.Equal("Dora's picture", File.ReadAllText(Path.Combine(pictures, "IMG-2.jpg")));
        }

        private static readonly Type[] MessageTables = { typeof(jid), typeof(chat), typeof(message), typeof(messages), typeof(message_media), typeof(message_location),
            typeof(message_vcard), typeof(message_thumbnail), typeof(message_link), typeof(message_text), typeof(message_poll_option),
            typeof(call_log), typeof(group_participant_user), typeof(group_participants), typeof(frequent), typeof(frequents), typeof(receipts) };

        /// <summary>
        /// A message store of the 2022 layout: a chat with Carl, who is written to and sends a
        /// picture, and a group, "Club", where one writes and Dora sends a picture.
        /// </summary>
        private byte[] MessageStore()
        {
            return Database(MessageTables,
                "INSERT INTO jid (_id, user, server, type, raw_string) VALUES (1, '491703333333', 's.whatsapp.net', 0, '491703333333@s.whatsapp.net')," +
                " (2, '120363000000000002', 'g.us', 1, '120363000000000002@g.us'), (3, '491704444444', 's.whatsapp.net', 0, '491704444444@s.whatsapp.net');" +
                "INSERT INTO chat (_id, jid_row_id, subject, created_timestamp, archived) VALUES (1, 1, NULL, 1700000000000, 0), (2, 2, 'Club', 1700000000000, 0);" +
                "INSERT INTO message (_id, chat_row_id, from_me, key_id, sender_jid_row_id, status, timestamp, received_timestamp, receipt_server_timestamp, message_type, text_data, origin, sort_id)" +
                " VALUES (1, -1, 0, '-1', 0, 0, 0, 0, -1, 0, NULL, 0, 1), (2, 1, 1, 'C1', 0, 13, 1700000005000, 1700000005000, 1700000005000, 0, 'Hi Carl', 0, 2)," +
                " (3, 2, 1, 'G1', 0, 13, 1700000006000, 1700000006000, 1700000006000, 0, 'Hello club', 0, 3)," +
                " (4, 1, 0, 'C2', 0, 0, 1700000007000, 1700000007000, 1700000007000, 1, NULL, 0, 4), (5, 2, 0, 'G2', 3, 0, 1700000008000, 1700000008000, 1700000008000, 1, NULL, 0, 5);" +
                "INSERT INTO message_media (message_row_id, chat_row_id, file_path, mime_type) VALUES (4, 1, 'Media/WhatsApp Images/IMG-1.jpg', 'image/jpeg'), (5, 2, 'Media/WhatsApp Images/IMG-2.jpg', 'image/jpeg');");
        }

        private byte[] Contacts()
        {
            return Database(new[] { typeof(wa_contacts) }, "INSERT INTO wa_contacts (jid, display_name) VALUES ('491703333333@s.whatsapp.net', 'Carl C.');");
        }

        /// <summary>
        /// The bytes of a database with a table for each entity (a column a property) and the rows
        /// sql inserts.
        /// </summary>
        private byte[] Database(Type[] tables, string sql)
        {
            string file = Path.Combine(_cloud, Guid.NewGuid().ToString("N") + ".db");
            using (var connection = new SQLiteConnection("Data Source=" + file))
            {
                connection.Open();
                foreach (Type table in tables)
                {
                    sql = $"CREATE TABLE {table.Name} ({string.Join(", ", table.GetProperties().Select(p => p.Name == "_id" ? "_id INTEGER PRIMARY KEY" : p.Name))});" + sql;
                }
                new SQLiteCommand(sql, connection).ExecuteNonQuery();
            }
            SQLiteConnection.ClearAllPools();
            return File.ReadAllBytes(file);
        }

        /// <summary>
        /// A .crypt15 file of data, as WhatsApp writes one with Key: the header with the IV, the
        /// zlib stream encrypted with AES-GCM under the HKDF of the key, the tag and (for the message
        /// store) the MD5 of what precedes.
        /// </summary>
        private static byte[] Encrypt(byte[] data, bool withChecksum)
        {
            byte[] iv = Enumerable.Range(1, 16).Select(i => (byte)(i * 7)).ToArray();
            byte[] root = Enumerable.Range(0, 32).Select(i => Convert.ToByte(Key.Substring(i * 2, 2), 16)).ToArray();
            byte[] aesKey = new HMACSHA256(new HMACSHA256(new byte[32]).ComputeHash(root)).ComputeHash(Encoding.ASCII.GetBytes("backup encryption\u0001"));
            var zlib = new MemoryStream();
            zlib.Write(new byte[] { 0x78, 0x9C }, 0, 2);
            using (var deflate = new DeflateStream(zlib, CompressionMode.Compress, true))
            {
                deflate.Write(data, 0, data.Length);
            }
            uint a = 1, b = 0;
            foreach (byte d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }
            zlib.Write(new[] { (byte)(b >> 8), (byte)b, (byte)(a >> 8), (byte)a }, 0, 4);
            byte[] plain = zlib.ToArray();
            var gcm = new GcmBlockCipher(new AesEngine());
            gcm.Init(true, new AeadParameters(new KeyParameter(aesKey), 128, iv));
            byte[] sealedData = new byte[gcm.GetOutputSize(plain.Length)];
            gcm.DoFinal(sealedData, gcm.ProcessBytes(plain, 0, plain.Length, sealedData, 0));
            byte[] header = new byte[] { 0x08, 0x01, 0x1A, 18, 0x0A, 16 }.Concat(iv).ToArray();
            byte[] file = new[] { (byte)header.Length, (byte)1 }.Concat(header).Concat(sealedData).ToArray();
            return withChecksum ? file.Concat(MD5.Create().ComputeHash(file)).ToArray() : file;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int symlink(string target, string linkpath);

        [DllImport("libc", SetLastError = true)]
        private static extern int unlink(string path);
    }
}
