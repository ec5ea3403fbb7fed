using System;
using System.IO;
using Core.Google;
using GoogleServer;
using Module.Extract.Model.Google;
using Service.Google.Model;
using Service.Google.Record;
using Service.Google.Service;
using Xunit;

namespace Extract.Tests
{
    /// <summary>
    /// The WhatsApp backups of the Google account, as the extract module's backup list downloads
    /// them, against the Google stand-in.
    /// </summary>
    [Collection("Google account")]
    public class GoogleBackupTests : IDisposable
    {
        private const string Account = "tester@gmail.com";
        private const string Password = "secret";
        private readonly string _cloud = Path.Combine(Path.GetTempPath(), "extract-google-" + Guid.NewGuid().ToString("N"));
        private readonly GoogleStandIn _server;

        public GoogleBackupTests()
        {
            Directory.CreateDirectory(_cloud);
            _server = new GoogleStandIn(_cloud, Account, Password);
            GoogleHosts.AuthUrl = _server.BaseUrl + "/auth";
            GoogleHosts.WhatsAppBackupUrl = _server.BaseUrl + "/whatsapp";
            BackupRecordService.Instance.RecordPath = _cloud + "-record.json";
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_cloud, true);
            File.Delete(BackupRecordService.Instance.RecordPath);
        }

        private static GoogleBackupItem Item(string password, string number)
        {
            var account = new WhatsAppAccount { Email = Account, Password = password, PhoneNumber = number };
            return new GoogleBackupItem(new WhatsAppGoogleBackupClient(), account, null, null)
            {
                InfoModel = new InfoModel { name = number, FromCloud = true },
            };
        }

        [Fact]
        public void DriveBackup_DownloadsIntoTheProgramFolder_AndIsListedAsLocal()
        {
            string number = "1555" + DateTime.Now.Ticks % 10000000;
            string file = Path.Combine(_cloud, "whatsapp", number, "Databases", "msgstore.db.crypt14");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "database bytes");
            GoogleBackupItem item = Item(Password, number);
            try
            {
                Assert.True(item.Download());

                Assert.True(item.IsDownloaded);
                Assert.False(item.IsShowDownload);
                Assert.False(item.IsShowProgress);
                Assert.Equal(100, item.Progress);
                Assert.Equal("database bytes", File.ReadAllText(Path.Combine(item.InfoModel.BackupPath, "Databases", "msgstore.db.crypt14")));
                GoogleBackupInfo record = Assert.Single(BackupRecordService.Instance.GetGoogleBackups());
                Assert.Equal(item.InfoModel.BackupPath, record.BackupPath);
            }
            finally
            {
                if (item.InfoModel.BackupPath != null) Directory.Delete(item.InfoModel.BackupPath, true);
            }
        }

        [Fact]
        public void RefusedDownload_ShowsTheDownloadButtonAgain_AndRecordsNothing()
        {
            GoogleBackupItem item = Item("wrong", "15550000001");

            Assert.False(item.Download());

            Assert.False(item.IsDownloaded);
            Assert.True(item.IsShowDownload);
            Assert.False(item.IsShowProgress);
            Assert.Null(item.InfoModel.BackupPath);
            Assert.Empty(BackupRecordService.Instance.GetGoogleBackups());
        }
    }
}
