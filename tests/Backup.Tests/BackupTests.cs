using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Core.MobileBackup;
using SqliteDAO.DeviceData;
using SqliteDAO.Model;
using Xunit;

namespace Backup.Tests
{
    public class BackupTests
    {
        private const string CameraRoll = "CameraRollDomain";
        private const string PhotosDb = "Media/PhotoData/Photos.sqlite";

        [Fact]
        public void PhotosOfABackupAreReadWithTheFilesThatHoldThem()
        {
            using (var backup = new BackupFolder())
            {
                byte[] jpg = { 0xFF, 0xD8, 1, 2, 3 };
                backup.WriteManifestPlist(false, null);
                backup.WriteManifestDb((CameraRoll, PhotosDb, null), (CameraRoll, "Media/DCIM/100APPLE/IMG_0001.JPG", jpg),
                    ("HomeDomain", "Library/SMS/sms.db", new byte[] { 1 }));
                using (var photos = BackupFolder.Open(backup.StoredFile(BackupFolder.Key(CameraRoll, PhotosDb))))
                {
                    BackupFolder.Execute(photos, "CREATE TABLE ZASSET (Z_PK INTEGER PRIMARY KEY, ZHEIGHT INTEGER, ZWIDTH INTEGER, ZKIND INTEGER, ZSAVEDASSETTYPE INTEGER, ZDATECREATED REAL, ZMODIFICATIONDATE REAL, ZKINDSUBTYPE INTEGER, ZTRASHEDSTATE INTEGER, ZDIRECTORY TEXT, ZFILENAME TEXT)");
                    BackupFolder.Execute(photos, "CREATE TABLE ZADDITIONALASSETATTRIBUTES (Z_PK INTEGER PRIMARY KEY, ZASSET INTEGER, ZORIGINALFILESIZE INTEGER, ZORIGINALFILENAME TEXT)");
                    BackupFolder.Execute(photos, "INSERT INTO ZASSET VALUES (1, 3024, 4032, 0, 3, 600000000.5, 600000100, 0, 0, 'DCIM/100APPLE', 'IMG_0001.JPG')");
                    BackupFolder.Execute(photos, "INSERT INTO ZASSET VALUES (2, 720, 1280, 1, 2, 600000200, 600000300, 0, 1, 'DCIM/100APPLE', 'IMG_0002.MOV')");
                    BackupFolder.Execute(photos, "INSERT INTO ZASSET VALUES (3, 10, 10, 0, 7, 600000400, 600000400, 0, 0, 'DCIM/100APPLE', 'IMG_0003.PNG')");
                    // A photo without its sizes and trash state, and a video of 3 GB.
                    BackupFolder.Execute(photos, "INSERT INTO ZASSET VALUES (4, NULL, NULL, 0, 3, 600000500, 600000500, 0, NULL, 'DCIM/100APPLE', 'IMG_0004.JPG')");
                    BackupFolder.Execute(photos, "INSERT INTO ZASSET VALUES (5, 1080, 1920, 1, 3, 600000600, 600000600, 0, 0, 'DCIM/100APPLE', 'IMG_0005.MOV')");
                    BackupFolder.Execute(photos, "INSERT INTO ZADDITIONALASSETATTRIBUTES VALUES (1, 1, 5, 'IMG_0001.JPG')");
                    BackupFolder.Execute(photos, "INSERT INTO ZADDITIONALASSETATTRIBUTES VALUES (2, 2, 900, 'IMG_0002.MOV')");
                    BackupFolder.Execute(photos, "INSERT INTO ZADDITIONALASSETATTRIBUTES VALUES (3, 5, 3000000000, 'IMG_0005.MOV')");
                }

                var dal = new PhotoDataDAL(new Version(15, 0), backup.Path);
                Assert.True(dal.InitNormalDataBase(backup.Path));
                Assert.True(dal.QueryDataBaseData());

                Assert.Equal(4, dal.PhotoItemList.Count);
                PhotoModel photo = dal.PhotoItemList.Single(p => p.Zpk == 1);
                Assert.Equal("/DCIM/100APPLE/IMG_0001.JPG", photo.Path);
                Assert.Equal(PhotoType.CameroRoll, photo.Type);
                Assert.Equal(3024, photo.Height);
                Assert.Equal(5, photo.FileSize);
                Assert.Equal(600000000.5, photo.CreatTime);
                Assert.False(photo.IsVideo);
                Assert.Equal(jpg, File.ReadAllBytes(photo.BackupPath));

                PhotoModel video = dal.PhotoItemList.Single(p => p.Zpk == 2);
                Assert.Equal(PhotoType.PhotoStream, video.Type);
                Assert.True(video.IsVideo);
                Assert.True(video.IsDeletedPhoto);
                Assert.True(string.IsNullOrEmpty(video.BackupPath));
                Assert.Equal(0, dal.PhotoItemList.Single(p => p.Zpk == 4).Height);
                Assert.Equal(int.MaxValue, dal.PhotoItemList.Single(p => p.Zpk == 5).FileSize);
            }
        }

        [Fact]
        public void MessagesAndCallsOfABackupAreRead()
        {
            using (var backup = new BackupFolder())
            {
                byte[] picture = { 0xFF, 0xD8, 9 };
                string attachment = "Library/SMS/Attachments/ab/11/ID-1/IMG_0009.jpeg";
                backup.WriteManifestDb(("HomeDomain", "Library/SMS/sms.db", null), ("MediaDomain", attachment, picture),
                    ("HomeDomain", "Library/CallHistoryDB/CallHistory.storedata", null));
                Assert.Equal(BackupManager.FN_Message, BackupFolder.Key("HomeDomain", "Library/SMS/sms.db"));
                using (var smsDb = BackupFolder.Open(backup.StoredFile(BackupManager.FN_Message)))
                {
                    BackupFolder.Execute(smsDb, "CREATE TABLE chat (ROWID INTEGER PRIMARY KEY, chat_identifier TEXT, style INTEGER, display_name TEXT)");
                    BackupFolder.Execute(smsDb, "CREATE TABLE message (ROWID INTEGER PRIMARY KEY, text TEXT, subject TEXT, date INTEGER, is_from_me INTEGER, is_sent INTEGER, cache_has_attachments INTEGER)");
                    BackupFolder.Execute(smsDb, "CREATE TABLE chat_message_join (chat_id INTEGER, message_id INTEGER)");
                    BackupFolder.Execute(smsDb, "CREATE TABLE attachment (ROWID INTEGER PRIMARY KEY, filename TEXT, mime_type TEXT, created_date INTEGER, transfer_name TEXT)");
                    BackupFolder.Execute(smsDb, "CREATE TABLE message_attachment_join (message_id INTEGER, attachment_id INTEGER)");
                    BackupFolder.Execute(smsDb, "INSERT INTO chat VALUES (1, '+491701111111', 45, ''), (2, 'chat123', 43, 'Team')");
                    BackupFolder.Execute(smsDb, "INSERT INTO message VALUES (1, 'Hi', NULL, 600000000000000000, 0, 0, 0), (2, NULL, NULL, 600000100000000000, 1, 1, 1), (3, 'Team news', NULL, 600000050000000000, 0, 0, 0)");
                    BackupFolder.Execute(smsDb, "INSERT INTO chat_message_join VALUES (1, 2), (1, 1), (2, 3)");
                    BackupFolder.Execute(smsDb, "INSERT INTO attachment VALUES (1, @p0, 'image/jpeg', 600000100, 'IMG_0009.jpeg')", "~/" + attachment);
                    BackupFolder.Execute(smsDb, "INSERT INTO message_attachment_join VALUES (2, 1)");
                }
                using (var callDb = BackupFolder.Open(backup.StoredFile(BackupManager.FN_Callhistory8)))
                {
                    BackupFolder.Execute(callDb, "CREATE TABLE ZCALLRECORD (Z_PK INTEGER PRIMARY KEY, ZADDRESS TEXT, ZDATE REAL, ZDURATION REAL, ZORIGINATED INTEGER, ZANSWERED INTEGER, ZCALLTYPE INTEGER)");
                    BackupFolder.Execute(callDb, "INSERT INTO ZCALLRECORD VALUES (1, '+491701111111', 600000000, 61.5, 1, 1, 1), (2, '+491702222222', 600000100, 0, 0, 0, 1), (3, 'a@b.c', 600000200, 30, 0, 1, 8)");
                }

                var sms = new SMSDataDAL(new Version(15, 0), backup.Path);
                Assert.True(sms.InitNormalDataBase(backup.Path));
                Assert.True(sms.QueryDataBaseData());
                SMSChatModel person = sms.SMSItemList.Single(c => c.ChatId == 1);
                Assert.Equal("+491701111111", person.ContactName);
                Assert.Equal(new[] { 1, 2 }, person.MsgModelList.Select(m => m.RowId).ToArray());
                Assert.Equal(1578307300000, person.LastMsgDate);
                SMSMessageModel sent = person.MsgModelList[1];
                Assert.Equal(1, sent.IsFromMe);
                SMSAttachmentModel jpeg = Assert.Single(sent.AttachmentList);
                Assert.Equal("image/jpeg", jpeg.MimeType);
                Assert.Equal(picture, File.ReadAllBytes(Assert.Single(jpeg.AttachDetailList).AttachFilePath));
                Assert.Equal("Team", sms.SMSItemList.Single(c => c.ChatId == 2).ContactName);

                var calls = new CallHistoryDataDAL(new Version(15, 0));
                Assert.True(calls.InitNormalDataBase(backup.Path));
                Assert.True(calls.QueryDataBaseData());
                Assert.Equal(new[] { CallingFlags.OutgoingCall, CallingFlags.MissedCall, CallingFlags.IncomingFaceTime }, calls.CallHistoryList.Select(c => c.CallingType).ToArray());
                Assert.Equal(61.5, calls.CallHistoryList[0].Duration);
                Assert.Equal(new DateTime(2020, 1, 6, 10, 40, 0, DateTimeKind.Utc), calls.CallHistoryList[0].Date.ToUniversalTime());

                // A backup without them: nothing to read.
                Assert.False(new CallHistoryDataDAL(new Version(7, 0)).InitNormalDataBase(backup.Path));
            }
        }

        [Fact]
        public async Task AnUnencryptedBackupIsRegisteredAndTakesAnyPassword()
        {
            using (var backup = new BackupFolder())
            {
                backup.WriteManifestPlist(false, null);
                backup.WriteManifestDb(("HomeDomain", "Library/SMS/sms.db", new byte[] { 1, 2 }), (CameraRoll, "Media/DCIM", null));

                int key = await BackupManager.Instance.GetBackupKey(backup.Path);
                Assert.DoesNotContain(key, new[] { -10001, -10002, -10003, -10004 });
                Assert.False(BackupManager.Instance.IsBackupEncrypted(key));
                Assert.True(await BackupManager.Instance.VerifyPassword(key, "", null));

                using (var manifest = ManifestDBManager.Instance.GetManifestDBContext(backup.Path, null))
                {
                    var records = manifest.Read(p => p.domain == "HomeDomain");
                    var sms = Assert.Single(records);
                    Assert.Equal("Library/SMS/sms.db", sms.Path);
                    Assert.Equal(BackupFolder.Key("HomeDomain", "Library/SMS/sms.db"), sms.key);
                    Assert.Equal(2, manifest.Read(null).Count);
                }
            }
        }

        [Fact]
        public async Task AnEncryptedBackupOpensWithItsPasswordOnly()
        {
            using (var backup = new BackupFolder())
            {
                backup.WriteManifestPlist(true, BackupFolder.KeyBag("p@ss 1234"));
                backup.WriteManifestDb(("HomeDomain", "Library/SMS/sms.db", new byte[] { 9 }));

                int key = await BackupManager.Instance.GetBackupKey(backup.Path);
                Assert.True(BackupManager.Instance.IsBackupEncrypted(key));
                Assert.True(BackupManager.Instance.IsBackupEncrypted(backup.Path));
                Assert.False(await BackupManager.Instance.VerifyPassword(key, "p@ss 4321", null));
                Assert.False(await BackupManager.Instance.VerifyPassword(key, "", null));
                Assert.True(await BackupManager.Instance.VerifyPassword(key, "p@ss 1234", null));
            }
        }

        [Fact]
        public async Task AFolderWithoutManifestTakesTheErrorPaths()
        {
            using (var backup = new BackupFolder())
            {
                Assert.Equal(-10002, await BackupManager.Instance.GetBackupKey(Path.Combine(backup.Path, "none")));
                Assert.Equal(-10003, await BackupManager.Instance.GetBackupKey(backup.Path));
                Assert.Null(ManifestDBManager.Instance.GetManifestDBContext(backup.Path, null));
                Assert.Null(BackupManager.Instance.IsBackupEncrypted(backup.Path));

                // A Manifest.db without its Manifest.plist: registered, but its encryption is unknown.
                backup.WriteManifestDb(("HomeDomain", "Library/SMS/sms.db", new byte[] { 1 }));
                int key = await BackupManager.Instance.GetBackupKey(backup.Path);
                Assert.Null(BackupManager.Instance.IsBackupEncrypted(key));
                Assert.Null(await BackupManager.Instance.VerifyPassword(key, "1234", null));

                var dal = new PhotoDataDAL(new Version(15, 0), backup.Path);
                Assert.True(dal.InitNormalDataBase(backup.Path));
                Assert.False(dal.QueryDataBaseData());
            }
        }

        [Fact]
        public async Task AnOldManifestMbdbIsReadRecordByRecord()
        {
            using (var backup = new BackupFolder())
            {
                var mbdb = new MemoryStream();
                mbdb.Write(new byte[] { (byte)'m', (byte)'b', (byte)'d', (byte)'b', 5, 0 }, 0, 6);
                Record(mbdb, "HomeDomain", "Library/SMS/sms.db", 0x81A4, 12345, 501);
                Record(mbdb, "MediaDomain", "Library/SMS/Attachments", 0x41ED, 0, 501);
                File.WriteAllBytes(Path.Combine(backup.Path, "Manifest.mbdb"), mbdb.ToArray());
                Assert.DoesNotContain(await BackupManager.Instance.GetBackupKey(backup.Path), new[] { -10001, -10002, -10003, -10004 });

                using (var manifest = ManifestDBManager.Instance.GetManifestDBContext(backup.Path, null))
                {
                    var records = manifest.Read(null);
                    Assert.Equal(2, records.Count);
                    Assert.Equal("Library/SMS/sms.db", records[0].Path);
                    Assert.Equal(BackupFolder.Key("HomeDomain", "Library/SMS/sms.db"), records[0].key);
                    Assert.Equal(12345, records[0].FileLength);
                    Assert.Equal(501u, records[0].UserId);
                    Assert.Null(records[0].Encryption_Key);
                    Assert.True(records[0].is_regular_file());
                    Assert.True(records[1].is_directory());
                    Assert.Equal("HomeDomain", Assert.Single(manifest.Read(p => p.relativePath.EndsWith(".db"))).Domain);
                }
            }
        }

        private static void Record(Stream mbdb, string domain, string path, ushort mode, long size, int uid)
        {
            Action<byte[]> write = bytes => mbdb.Write(bytes, 0, bytes.Length);
            Action<string> text = s => { byte[] b = Encoding.UTF8.GetBytes(s); write(new[] { (byte)(b.Length >> 8), (byte)b.Length }); write(b); };
            Func<long, int, byte[]> bigEndian = (value, count) => Enumerable.Range(0, count).Select(i => (byte)(value >> (8 * (count - 1 - i)))).ToArray();
            text(domain);
            text(path);
            write(new byte[] { 0xFF, 0xFF });
            write(new byte[] { 0, 20 });
            write(new byte[20]);
            write(new byte[] { 0xFF, 0xFF });
            write(bigEndian(mode, 2));
            write(bigEndian(77, 8));
            write(bigEndian(uid, 4));
            write(bigEndian(uid, 4));
            write(new byte[12]);
            write(bigEndian(size, 8));
            write(new byte[] { 3, 0 });
        }
    }
}
