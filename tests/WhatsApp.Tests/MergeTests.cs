using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using calriVio.Service.WhatsApp;
using calriVio.Service.WhatsApp.Merge;
using Project.DB.WhatsApp;
using Project.DB.WhatsApp.AndroidEntity;
using Project.DB.WhatsApp.Entity;
using Project.DB.WhatsApp.iOSEntity.CallHistory;
using Project.DB.WhatsApp.Model;
using Xunit;

namespace WhatsApp.Tests
{
    public class MergeTests
    {
        private const string Anna = "491701111111@s.whatsapp.net";
        private const string Ben = "491702222222@s.whatsapp.net";
        private const string Group = "120363000000000001@g.us";
        private const string ImagePath = "Media/491701111111@s.whatsapp.net/a/b/IMG-1.jpg";

        /// <summary>
        /// An iPhone backup: a chat with Anna (a text and a picture), a group of Anna (admin) and
        /// Ben with a message from Ben, then one from Anna, and a member change, and a video call with Ben.
        /// </summary>
        private static void WriteIOSBackup(ChatDatabases dbs)
        {
            double now = (DateTime.UtcNow - new DateTime(2001, 1, 1)).TotalSeconds;
            using (var ios = ChatDatabases.Open(dbs.IOSFile(ChatDatabases.ChatStorageKey)))
            {
                ChatDatabases.CreateTable<ZWACHATSESSION>(ios, "Z_PK");
                ChatDatabases.CreateTable<ZWAMESSAGE>(ios, "Z_PK");
                ChatDatabases.CreateTable<ZWAMEDIAITEM>(ios, "Z_PK");
                ChatDatabases.CreateTable<ZWAGROUPINFO>(ios, "Z_PK");
                ChatDatabases.CreateTable<ZWAGROUPMEMBER>(ios, "Z_PK");
                ChatDatabases.CreateTable<ZWAGROUPMEMBERSCHANGE>(ios, "Z_PK");
                ChatDatabases.Execute(ios, "CREATE TRIGGER count_message AFTER INSERT ON ZWAMESSAGE BEGIN UPDATE ZWACHATSESSION SET ZMESSAGECOUNTER = ZMESSAGECOUNTER + 1; END");
                ChatDatabases.Execute(ios, "INSERT INTO ZWACHATSESSION (Z_PK, ZARCHIVED, ZCONTACTJID, ZPARTNERNAME, ZLASTMESSAGEDATE, ZMESSAGECOUNTER) VALUES (1, 0, @p0, 'Anna', @p1, 0)", Anna, now);
                ChatDatabases.Execute(ios, "INSERT INTO ZWACHATSESSION (Z_PK, ZARCHIVED, ZCONTACTJID, ZPARTNERNAME, ZLASTMESSAGEDATE, ZMESSAGECOUNTER) VALUES (2, 1, @p0, 'Family', @p1, 0)", Group, now);
                ChatDatabases.Execute(ios, "INSERT INTO ZWAMESSAGE (Z_PK, ZCHATSESSION, ZISFROMME, ZMESSAGESTATUS, ZMESSAGETYPE, ZSORT, ZMESSAGEDATE, ZSTANZAID, ZTEXT, ZFROMJID) VALUES (1, 1, 0, 8, 0, 1, @p0, 'A1', 'Hello', @p1)", now - 60, Anna);
                ChatDatabases.Execute(ios, "INSERT INTO ZWAMESSAGE (Z_PK, ZCHATSESSION, ZISFROMME, ZMESSAGESTATUS, ZMESSAGETYPE, ZSORT, ZMESSAGEDATE, ZSTANZAID, ZMEDIAITEM, ZTOJID) VALUES (2, 1, 1, 8, 1, 2, @p0, 'A2', 1, @p1)", now - 30, Anna);
                ChatDatabases.Execute(ios, "INSERT INTO ZWAMESSAGE (Z_PK, ZCHATSESSION, ZISFROMME, ZMESSAGESTATUS, ZMESSAGETYPE, ZSORT, ZMESSAGEDATE, ZSTANZAID, ZTEXT, ZFROMJID, ZGROUPMEMBER) VALUES (3, 2, 0, 8, 0, 1, @p0, 'G1', 'Hi all', @p1, 2)", now - 10, Group);
                ChatDatabases.Execute(ios, "INSERT INTO ZWAMESSAGE (Z_PK, ZCHATSESSION, ZISFROMME, ZMESSAGESTATUS, ZMESSAGETYPE, ZSORT, ZMESSAGEDATE, ZSTANZAID, ZTEXT, ZFROMJID, ZGROUPMEMBER) VALUES (4, 2, 0, 8, 0, 2, @p0, 'G2', 'Hi Ben', @p1, 1)", now - 5, Group);
                ChatDatabases.Execute(ios, "INSERT INTO ZWAMEDIAITEM (Z_PK, ZMESSAGE, ZFILESIZE, ZLATITUDE, ZLONGITUDE, ZMOVIEDURATION, ZMEDIAORIGIN, ZMEDIALOCALPATH, ZVCARDSTRING, ZMEDIAKEY) VALUES (1, 2, 4, 1920, 1080, 0, 0, @p0, 'image/jpeg', @p1)", ImagePath, new byte[] { 7, 7 });
                ChatDatabases.Execute(ios, "INSERT INTO ZWAGROUPINFO (Z_PK, ZCHATSESSION, ZCREATIONDATE, ZCREATORJID, ZSUBJECTOWNERJID) VALUES (1, 2, @p0, @p1, @p1)", now - 1000, Anna);
                ChatDatabases.Execute(ios, "INSERT INTO ZWAGROUPMEMBER (Z_PK, ZCHATSESSION, ZISACTIVE, ZISADMIN, ZMEMBERJID) VALUES (1, 2, 1, 1, @p0)", Anna);
                ChatDatabases.Execute(ios, "INSERT INTO ZWAGROUPMEMBER (Z_PK, ZCHATSESSION, ZISACTIVE, ZISADMIN, ZMEMBERJID) VALUES (2, 2, 1, 0, @p0)", Ben);
                ChatDatabases.Execute(ios, "INSERT INTO ZWAGROUPMEMBERSCHANGE (Z_PK, ZCHANGETYPE, ZCHANGEDATE, ZGROUPJID, ZMEMBERJIDS) VALUES (1, 1, @p0, @p1, @p2)", now - 500, Group, Anna + "," + Ben);
            }
            string image = ChatDatabases.BackupKey("AppDomainGroup-group.net.whatsapp.WhatsApp.shared-Message/" + ImagePath);
            Directory.CreateDirectory(Path.Combine(dbs.IOSBackup, image.Substring(0, 2)));
            File.WriteAllBytes(Path.Combine(dbs.IOSBackup, image.Substring(0, 2), image), new byte[] { 0xFF, 0xD8, 1, 2 });

            using (var calls = ChatDatabases.Open(dbs.IOSFile(ChatDatabases.CallHistoryKey)))
            {
                ChatDatabases.CreateTable<ZWACDCALLEVENT>(calls, "Z_PK");
                ChatDatabases.CreateTable<ZWAAGGREGATECALLEVENT>(calls, "Z_PK");
                ChatDatabases.CreateTable<ZWACDCALLEVENTPARTICIPANT>(calls, "Z_PK");
                ChatDatabases.Execute(calls, "INSERT INTO ZWAAGGREGATECALLEVENT (Z_PK, ZINCOMING, ZMISSED, ZVIDEO) VALUES (1, 1, 0, 1)");
                ChatDatabases.Execute(calls, "INSERT INTO ZWACDCALLEVENT (Z_PK, Z1CALLEVENTS, ZDATE, ZDURATION, ZBYTESRECEIVED, ZGROUPJIDSTRING) VALUES (1, 1, @p0, 95, 5000, 'call-1')", now - 100);
                ChatDatabases.Execute(calls, "INSERT INTO ZWACDCALLEVENTPARTICIPANT (Z_PK, Z1PARTICIPANTS, ZJIDSTRING) VALUES (1, 1, @p0)", Ben);
            }
        }

        /// <summary>
        /// An Android message store (2022 layout) holding the phone's one earlier message.
        /// </summary>
        private static void WriteMsgStore(string path, bool withMessage = true)
        {
            using (var android = ChatDatabases.Open(path))
            {
                ChatDatabases.CreateTable<jid>(android, "_id");
                ChatDatabases.CreateTable<chat>(android, "_id");
                ChatDatabases.CreateTable<message>(android, "_id");
                ChatDatabases.CreateTable<message_media>(android, "message_row_id");
                ChatDatabases.CreateTable<message_location>(android, "message_row_id");
                ChatDatabases.CreateTable<message_vcard>(android, "_id");
                ChatDatabases.CreateTable<message_thumbnail>(android, "message_row_id");
                ChatDatabases.CreateTable<call_log>(android, "_id");
                ChatDatabases.CreateTable<group_participant_user>(android, "_id");
                foreach (string table in new[] { "messages", "message_link", "message_text", "message_poll_option", "group_participants", "frequent", "frequents", "receipts" })
                    ChatDatabases.Execute(android, "CREATE TABLE " + table + " (_id)");
                ChatDatabases.Execute(android, "CREATE TRIGGER message_bd BEFORE DELETE ON message BEGIN DELETE FROM message_media WHERE message_row_id = old._id; END");
                if (withMessage)
                {
                    ChatDatabases.Execute(android, "INSERT INTO message (_id, chat_row_id, from_me, key_id, text_data, sort_id) VALUES (1, -1, 0, '-1', NULL, 1)");
                }
            }
        }

        [Fact]
        public void AnIPhoneChatDatabaseIsMergedIntoAnAndroidMessageStore()
        {
            using (var dbs = new ChatDatabases())
            {
                WriteIOSBackup(dbs);
                WriteMsgStore(dbs.MsgStore);

                List<WAChat> chats = new FromiOS(dbs.IOSBackup).GetWAChats();
                List<WACall> calls = new FromiOSCallLog(dbs.IOSBackup).GetWACalls();
                Assert.Equal(2, chats.Count);
                Assert.Single(calls);
                WAChat group = chats.Single(c => c.ChatAccount == Group);
                Assert.Equal(Anna, group.GroupInfo.CreatorJID);
                Assert.Equal(new[] { Anna, Ben }, group.GroupMembersChange.MemberJIDs);

                var merge = new ToAndroid2023(chats, calls, dbs.AndroidFolder);
                Assert.True(merge.InsertDb());
                merge.CopyiOSAttachment(dbs.IOSBackup);

                using (var android = new AndroidWhatsApp2022Db(dbs.MsgStore))
                {
                    List<jid> jids = android.GetJids();
                    Assert.Equal(new[] { Anna, Group, Ben }, jids.Select(j => j.raw_string).ToArray());
                    Assert.Equal(1, jids.Single(j => j.raw_string == Group).type);
                    Assert.Equal("s.whatsapp.net", jids.Single(j => j.raw_string == Ben).server);

                    List<chat> androidChats = android.GetChats();
                    chat annaChat = androidChats.Single(c => c.subject == "Anna");
                    chat groupChat = androidChats.Single(c => c.subject == "Family");
                    Assert.Equal(1, groupChat.archived);

                    List<message> messages = android.GetMessage();
                    Assert.Equal(5, messages.Count);
                    message hello = messages.Single(m => m.key_id == "A1");
                    message picture = messages.Single(m => m.key_id == "A2");
                    message groupMessage = messages.Single(m => m.key_id == "G1");
                    Assert.Equal(annaChat._id, hello.chat_row_id);
                    Assert.Equal("Hello", hello.text_data);
                    Assert.Equal(0, hello.from_me);
                    Assert.Equal(1, picture.from_me);
                    Assert.Equal(1, picture.message_type);
                    Assert.Equal(new int?[] { 2, 3, 4 }, new[] { hello.sort_id, picture.sort_id, groupMessage.sort_id });
                    Assert.Equal(picture._id, annaChat.last_message_row_id);
                    Assert.Equal(messages.Single(m => m.key_id == "G2")._id, android.GetChats().Single(c => c._id == groupChat._id).last_message_row_id);

                    message_media media = Assert.Single(android.GetMessage_Medias());
                    Assert.Equal(picture._id, media.message_row_id);
                    Assert.Equal("Media/WhatsApp Images/Sent/IMG-1.jpg", media.file_path);
                    Assert.Equal("image/jpeg", media.mime_type);
                    Assert.Equal(1080, media.width);
                    Assert.Equal(1920, media.height);
                    Assert.Equal(new byte[] { 7, 7 }, media.media_key);
                    Assert.Equal(new byte[] { 0xFF, 0xD8, 1, 2 }, File.ReadAllBytes(Path.Combine(dbs.AndroidFolder, "WhatsApp", "Media", "WhatsApp Images", "Sent", "IMG-1.jpg")));

                    List<group_participant_user> members = android.GetGroup_Participant_Users(jids.Single(j => j.raw_string == Group)._id);
                    Assert.Equal(2, members.Count);
                    Assert.Equal(2, members.Single(m => m.user_jid_row_id == jids.Single(j => j.raw_string == Anna)._id).rank);

                    WACall call = Assert.Single(android.GetCalls());
                    Assert.Equal(Ben, call.JidString);
                    Assert.False(call.AndroidData.from_me);
                    Assert.True(call.IsVideo);
                    Assert.Equal(95, call.Duration);
                    Assert.Equal(5000, call.BytesReceived);
                    // The raw stamp read back gives the call's time, as the call list shows it.
                    Assert.Equal(call.CallTime, Utilities.TimeStamp.TimeStampConverter.GetDateTimeFromTimeStamp1970(call.CallDate));
                }
                // Read back as the phone's store, each group message keeps its sender.
                ChatDatabases.WindowsPath(WhatsAppBackupNameConfig.GetDataBaseFullPath(dbs.AndroidFolder, WhatsAppDataBaseType.Message));
                using (var wa = ChatDatabases.Open(ChatDatabases.WindowsPath(WhatsAppBackupNameConfig.GetDataBaseFullPath(dbs.AndroidFolder, WhatsAppDataBaseType.Contact))))
                    ChatDatabases.CreateTable<wa_contacts>(wa);
                WAChat family = new FromAndroid2022(dbs.AndroidFolder).GetWAChats().Single(c => c.ChatAccount == Group);
                Assert.Equal(new[] { Ben, Anna }, family.Messages.Select(m => m.FromAccount).ToArray());
                // The triggers dropped for the bulk writes are back, on both phones' databases.
                Assert.Equal(1L, ChatDatabases.Scalar(dbs.MsgStore, "SELECT count(*) FROM sqlite_master WHERE type = 'trigger' AND name = 'message_bd'"));
                Assert.Equal(1L, ChatDatabases.Scalar(dbs.IOSFile(ChatDatabases.ChatStorageKey), "SELECT count(*) FROM sqlite_master WHERE type = 'trigger'"));
            }
        }

        /// <summary>
        /// West of UTC, an iPhone call database with a call that has no date (0) still gives its
        /// calls. Mono reads the time zone from TZ; System.TimeZone keeps the one it read first.
        /// </summary>
        [Fact]
        public void ACallWithoutADateIsReadWestOfUtc()
        {
            string zone = Environment.GetEnvironmentVariable("TZ");
            using (var dbs = new ChatDatabases())
            {
                using (var calls = ChatDatabases.Open(dbs.IOSFile(ChatDatabases.CallHistoryKey)))
                {
                    ChatDatabases.CreateTable<ZWACDCALLEVENT>(calls, "Z_PK");
                    ChatDatabases.CreateTable<ZWAAGGREGATECALLEVENT>(calls, "Z_PK");
                    ChatDatabases.CreateTable<ZWACDCALLEVENTPARTICIPANT>(calls, "Z_PK");
                    ChatDatabases.Execute(calls, "INSERT INTO ZWAAGGREGATECALLEVENT (Z_PK, ZINCOMING, ZMISSED, ZVIDEO) VALUES (1, 1, 0, 0)");
                    ChatDatabases.Execute(calls, "INSERT INTO ZWACDCALLEVENT (Z_PK, Z1CALLEVENTS, ZDATE, ZDURATION, ZBYTESRECEIVED, ZGROUPJIDSTRING) VALUES (1, 1, 0, 30, 100, 'call-1')");
                    ChatDatabases.Execute(calls, "INSERT INTO ZWACDCALLEVENTPARTICIPANT (Z_PK, Z1PARTICIPANTS, ZJIDSTRING) VALUES (1, 1, @p0)", Ben);
                }
                try
                {
                    SetTimeZone("America/New_York");
                    WACall call = Assert.Single(new FromiOSCallLog(dbs.IOSBackup).GetWACalls());
                    Assert.Equal(Ben, call.JidString);
                    Assert.Equal(30, call.Duration);
                }
                finally
                {
                    SetTimeZone(zone);
                }
            }
        }

        private static void SetTimeZone(string zone)
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
            typeof(TimeZone).GetField("currentTimeZone", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, null);
        }

        [Fact]
        public void AnEmptyOrForeignDatabaseTakesTheErrorPath()
        {
            using (var dbs = new ChatDatabases())
            {
                // An iPhone backup whose chat database has no WhatsApp tables.
                ChatDatabases.Open(dbs.IOSFile(ChatDatabases.ChatStorageKey)).Dispose();
                Assert.ThrowsAny<SQLiteException>(() => new FromiOS(dbs.IOSBackup).GetWAChats());
                // Its highest keys can't be read, so its key table is left as it is.
                string chats = dbs.IOSFile(ChatDatabases.ChatStorageKey);
                using (var db = ChatDatabases.Open(chats))
                {
                    ChatDatabases.Execute(db, "CREATE TABLE Z_PRIMARYKEY (Z_ENT INTEGER PRIMARY KEY, Z_NAME VARCHAR, Z_MAX INTEGER)");
                    ChatDatabases.Execute(db, "INSERT INTO Z_PRIMARYKEY (Z_ENT, Z_NAME, Z_MAX) VALUES (1, 'WAMessage', 9)");
                }
                var setKeys = typeof(FromiOS).Assembly.GetType("calriVio.Service.WhatsApp.util.WhatsAppOperateDbUtil").GetMethod("SetPRIMARYKEYTABLE");
                Assert.IsType<SQLiteException>(Assert.Throws<TargetInvocationException>(() => setKeys.Invoke(null, new object[] { chats })).InnerException);
                Assert.Equal(9L, ChatDatabases.Scalar(chats, "SELECT Z_MAX FROM Z_PRIMARYKEY"));

                // A foreign database (an Android message store) read as an iPhone call database.
                WriteMsgStore(dbs.IOSFile(ChatDatabases.CallHistoryKey));
                Assert.Empty(new FromiOSCallLog(dbs.IOSBackup).GetWACalls());

                // A message store without any message: nothing is written.
                WriteMsgStore(dbs.MsgStore, withMessage: false);
                var chat = new WAChat { ChatAccount = Anna, ChatName = "Anna", Messages = new List<WAMessage> { new WAMessage { StanzaID = "X", Text = "x" } } };
                Assert.Throws<InvalidOperationException>(() => new ToAndroid2023(new List<WAChat> { chat }, null, dbs.AndroidFolder).InsertDb());
                Assert.Empty(new AndroidWhatsApp2022Db(dbs.MsgStore).GetJids());
            }
        }
    }
}
