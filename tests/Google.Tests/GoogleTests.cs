using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Core.Google;
using Core.Google.AndroidBackup;
using Core.Google.Data.Login;
using Core.Google.Data.Model.contact;
using Core.Google.Data.Models.user;
using GoogleServer;
using Service.Google;
using Service.Google.Enums;
using Service.Google.Model;
using Service.Google.Record;
using Service.Google.Service;
using Tests.Shared;
using Xunit;

namespace Google.Tests
{
    /// <summary>
    /// The Google account jobs against the Google stand-in, serving what each test lays in a folder.
    /// </summary>
    public class GoogleTests : IDisposable
    {
        private const string Account = "tester@gmail.com";
        private const string Password = "secret";
        private readonly string _cloud = Path.Combine(Path.GetTempPath(), "google-" + Guid.NewGuid().ToString("N"));
        private readonly GoogleStandIn _server;

        public GoogleTests()
        {
            Directory.CreateDirectory(_cloud);
            _server = new GoogleStandIn(_cloud, Account, Password);
            GoogleHosts.AuthUrl = _server.BaseUrl + "/auth";
            GoogleHosts.OAuthUrl = _server.BaseUrl + "/oauth";
            GoogleHosts.AndroidBackupUrl = _server.BaseUrl + "/android";
            GoogleHosts.WhatsAppBackupUrl = _server.BaseUrl + "/whatsapp";
            GoogleHosts.ContactsUrl = _server.BaseUrl + "/contacts";
            BackupRecordService.Instance.RecordPath = Path.Combine(_cloud, "..", Path.GetFileName(_cloud) + "-record.json");
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_cloud, true);
            File.Delete(BackupRecordService.Instance.RecordPath);
        }

        private void Lay(string path, string content)
        {
            string file = Path.Combine(_cloud, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
        }

        [Fact]
        public void WhatsAppBackup_SignIn_ListsTheBackup_AndDownloadsItsFiles()
        {
            Lay("whatsapp/15551234567/info.json", "{\"Messages\":\"12\",\"size\":\"3 MB\",\"version\":\"2.24\"}");
            Lay("whatsapp/15551234567/files/Databases/msgstore.db.crypt14", "database bytes");
            Lay("whatsapp/15551234567/files/Media/photo 1.jpg", "photo bytes");
            var client = new WhatsAppGoogleBackupClient();
            var account = new WhatsAppAccount { Email = Account, Password = Password };
            List<InfoModel> listed = null;
            client.InfoResultEvent += infos => listed = infos;
            client.ErrorResultEvent += (code, message) => throw new Exception(code + " " + message);

            client.GetInfo(account);
            var info = Assert.Single(listed);
            Assert.Equal("15551234567", info.name);
            Assert.Equal("12", info.Messages);
            Assert.Equal(Account, info.GoogleAccount);

            string target = Path.Combine(_cloud, "..", "download-" + Guid.NewGuid().ToString("N"));
            try
            {
                Assert.True(client.Download(account, info, target));
                Assert.Equal(target, info.BackupPath);
                Assert.Equal("database bytes", File.ReadAllText(Path.Combine(target, "files", "Databases", "msgstore.db.crypt14")));
                Assert.Equal("photo bytes", File.ReadAllText(Path.Combine(target, "files", "Media", "photo 1.jpg")));
                Assert.Equal(3, Directory.GetFiles(target, "*", SearchOption.AllDirectories).Length);
                var record = Assert.Single(BackupRecordService.Instance.GetGoogleBackups());
                Assert.Equal(target, record.BackupPath);
                Assert.Equal("15551234567", record.name);
            }
            finally
            {
                if (Directory.Exists(target)) Directory.Delete(target, true);
            }
        }

        [Fact]
        public void RefusedSignIn_GivesNoSession_AndTellsLoginFailed()
        {
            var client = new WhatsAppGoogleBackupClient();
            var errors = new List<WhatsAppResultCodeEnum>();
            bool listed = false;
            client.ErrorResultEvent += (code, message) => errors.Add(code);
            client.InfoResultEvent += infos => listed = true;
            client.GetInfo(new WhatsAppAccount { Email = Account, Password = "wrong" });

            Assert.Equal(WhatsAppResultCodeEnum.LoginFailed, Assert.Single(errors));
            Assert.False(listed);
        }

        [Fact]
        public void MissingBackup_TellsNoBackup_AndDownloadsNothing()
        {
            var client = new WhatsAppGoogleBackupClient();
            var account = new WhatsAppAccount { Email = Account, Password = Password };
            var errors = new List<WhatsAppResultCodeEnum>();
            client.ErrorResultEvent += (code, message) => errors.Add(code);

            client.GetInfo(account);
            string target = Path.Combine(_cloud, "download");
            Assert.False(client.Download(account, new InfoModel { name = "15550000000" }, target));

            Assert.Equal(2, errors.Count);
            Assert.All(errors, code => Assert.Equal(WhatsAppResultCodeEnum.NoBackup, code));
            Assert.False(Directory.Exists(target));
            Assert.Empty(BackupRecordService.Instance.GetGoogleBackups());
        }

        /// <summary>
        /// The sign-in page at the shipped settings' addresses, served by LocalServers.exe from a folder: the browser
        /// sign-in gives the account, whose WhatsApp backup is listed with its token and whose contacts load.
        /// </summary>
        [Fact]
        public void BrowserSignIn_AtTheShippedAddresses_ListsTheWhatsAppBackup_AndTheContacts()
        {
            Lay("servers/google/account.txt", Account + "\n" + Password);
            Lay("servers/google/v1/clients/wa/backups/15551234567/info.json", "{\"Messages\":\"12\"}");
            Lay("servers/google/m8/feeds/contacts/default/full.json", "{\"feed\":{\"entry\":[{\"contactName\":{\"fullName\":{\"name\":\"Ann Lee\"}},\"phoneNumber\":[{\"label\":\"mobile\",\"phoneNumber\":\"+15550003\"}]}," +
                "{\"contactName\":{\"fullName\":{\"name\":\"Bo Chen\"}}}]}}");
            GoogleHosts.AuthUrl = ShippedServers.Setting("Google.AuthUrl");
            GoogleHosts.OAuthUrl = ShippedServers.Setting("Google.OAuthUrl");
            GoogleHosts.WhatsAppBackupUrl = ShippedServers.Setting("Google.WhatsAppBackupUrl");
            GoogleHosts.ContactsUrl = ShippedServers.Setting("Google.ContactsUrl");
            // A browser opens the page and returns at once, as Process.Start does.
            LoginAccount.Getinstance().OpenBrowser = url => System.Threading.Tasks.Task.Run(() => new WebClient().DownloadString(url));
            var google = new GoolgeRestoreServer();
            using (new ShippedServers(Path.Combine(_cloud, "servers")))
            {
                CloudLoginInfoModel signedIn = null;
                var done = new ManualResetEventSlim();
                google.LoginGoogleEvent += (ok, info) => { signedIn = info; done.Set(); };
                google.LoginGoogle();
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
                Assert.Equal(Account, signedIn.Email);

                List<InfoModel> listed = null;
                google.WhatsappBackupResultEvent += backups => listed = backups;
                google.WhatsAppBackupLogin(signedIn.Email, signedIn.GoogleID);
                Assert.Equal("15551234567", Assert.Single(listed).name);

                var contacts = Assert.Single(google.GetGoogleData<GoogleContactData>(GoogleDataTypeEnum.Contacts, signedIn.GoogleID));
                Assert.Equal(new[] { "Ann Lee", "Bo Chen" }, contacts.feed.entry.Select(e => e.contactName.fullName.name));
                Assert.Equal("+15550003", contacts.feed.entry[0].phoneNumber.Single().phoneNumber);
            }
        }
    }
}
