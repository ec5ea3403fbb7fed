using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using calriVio.Service.WhatsApp;
using calriVio.Service.WhatsApp.Merge;
using Project.DB.WhatsApp;
using Project.DB.WhatsApp.AndroidEntity;
using Project.DB.WhatsApp.Model;
using Xunit;

namespace WhatsApp.Tests
{
    public class FromAndroidTests
    {
        private const string Me = "491700000000";
        private const string Carl = "491703333333@s.whatsapp.net";
        private const string Dora = "491704444444@s.whatsapp.net";
        private const string Group = "120363000000000002@g.us";

        /// <summary>
        /// An Android WhatsApp backup (2022 layout): a chat with Carl (a text and a picture with its
        /// file), a group with Carl (admin) and Dora, wa.db naming Carl, the account file.
        /// </summary>
        internal static string WriteAndroidBackup(ChatDatabases dbs)
        {
            string backup = Path.Combine(dbs.Root, "androidbackup");
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            string msgstore = ChatDatabases.WindowsPath(WhatsAppBackupNameConfig.GetDataBaseFullPath(backup, WhatsAppDataBaseType.Message));
            using (var android = ChatDatabases.Open(msgstore))
            {
                ChatDatabases.CreateTable<jid>(android, "_id");
                ChatDatabases.CreateTable<chat>(android, "_id");
                ChatDatabases.CreateTable<message>(android, "_id");
                ChatDatabases.CreateTable<messages>(android, "_id");
                ChatDatabases.CreateTable<message_media>(android, "message_row_id");
                ChatDatabases.CreateTable<message_location>(android, "message_row_id");
                ChatDatabases.CreateTable<message_vcard>(android, "_id");
                ChatDatabases.CreateTable<message_thumbnail>(android, "message_row_id");
                ChatDatabases.CreateTable<message_link>(android, "_id");
                ChatDatabases.CreateTable<message_text>(android, "message_row_id");
                ChatDatabases.CreateTable<message_poll_option>(android, "_id");
                ChatDatabases.CreateTable<call_log>(android, "_id");
                ChatDatabases.CreateTable<group_participant_user>(android, "_id");
                ChatDatabases.CreateTable<group_participants>(android, "_id");
                ChatDatabases.CreateTable<frequent>(android, "_id");
                ChatDatabases.CreateTable<frequents>(android, "_id");
                ChatDatabases.CreateTable<receipts>(android, "_id");
                ChatDatabases.Execute(android, "INSERT INTO jid (_id, user, server, type, raw_string) VALUES (1, '491703333333', 's.whatsapp.net', 0, @p0)", Carl);
                ChatDatabases.Execute(android, "INSERT INTO jid (_id, user, server, type, raw_string) VALUES (2, '120363000000000002', 'g.us', 1, @p0)", Group);
                ChatDatabases.Execute(android, "INSERT INTO jid (_id, user, server, type, raw_string) VALUES (3, '491704444444', 's.whatsapp.net', 0, @p0)", Dora);
                ChatDatabases.Execute(android, "INSERT INTO chat (_id, jid_row_id, subject, created_timestamp, archived) VALUES (1, 1, NULL, @p0, 0)", now - 100000);
                ChatDatabases.Execute(android, "INSERT INTO chat (_id, jid_row_id, subject, created_timestamp, archived) VALUES (2, 2, 'Club', @p0, 0)", now - 100000);
                ChatDatabases.Execute(android, "INSERT INTO message (_id, chat_row_id, from_me, key_id, sender_jid_row_id, status, timestamp, received_timestamp, receipt_server_timestamp, message_type, text_data, origin, sort_id) VALUES (1, -1, 0, '-1', 0, 0, 0, 0, -1, 0, NULL, 0, 1)");
                ChatDatabases.Execute(android, "INSERT INTO message (_id, chat_row_id, from_me, key_id, sender_jid_row_id, status, timestamp, received_timestamp, receipt_server_timestamp, message_type, text_data, origin, sort_id) VALUES (2, 1, 0, 'C1', 0, 0, @p0, @p0, @p0, 0, 'Hi Carl', 0, 2)", now - 5000);
                ChatDatabases.Execute(android, "INSERT INTO message (_id, chat_row_id, from_me, key_id, sender_jid_row_id, status, timestamp, received_timestamp, receipt_server_timestamp, message_type, text_data, origin, sort_id) VALUES (3, 1, 1, 'C2', 0, 13, @p0, @p0, @p0, 1, NULL, 0, 3)", now - 4000);
                ChatDatabases.Execute(android, "INSERT INTO message (_id, chat_row_id, from_me, key_id, sender_jid_row_id, status, timestamp, received_timestamp, receipt_server_timestamp, message_type, text_data, origin, sort_id) VALUES (4, 2, 0, 'G1', 3, 0, @p0, @p0, @p0, 0, 'Hello club', 0, 4)", now - 3000);
                ChatDatabases.Execute(android, "INSERT INTO message_media (message_row_id, chat_row_id, file_path, file_size, mime_type, media_name, media_key, media_duration, width, height) VALUES (3, 1, 'Media/WhatsApp Images/Sent/IMG-2.jpg', 3, 'image/jpeg', 'IMG-2.jpg', @p0, 0, 640, 480)", new byte[] { 5 });
                ChatDatabases.Execute(android, "INSERT INTO group_participant_user (_id, group_jid_row_id, user_jid_row_id, rank, pending) VALUES (1, 2, 1, 2, 0)");
                ChatDatabases.Execute(android, "INSERT INTO group_participant_user (_id, group_jid_row_id, user_jid_row_id, rank, pending) VALUES (2, 2, 3, 0, 0)");
            }
            using (var wa = ChatDatabases.Open(ChatDatabases.WindowsPath(WhatsAppBackupNameConfig.GetDataBaseFullPath(backup, WhatsAppDataBaseType.Contact))))
            {
                ChatDatabases.CreateTable<wa_contacts>(wa, "_id");
                ChatDatabases.Execute(wa, "INSERT INTO wa_contacts (jid, display_name) VALUES (@p0, 'Carl C.')", Carl);
            }
            File.WriteAllText(WhatsAppBackupNameConfig.GetDataBaseFullPath(backup, WhatsAppDataBaseType.Account).Replace('\\', Path.DirectorySeparatorChar),
                "<map><string name=\"registration_jid\">" + Me + "</string></map>");
            string image = Path.Combine(backup, "WhatsApp", "Media", "WhatsApp Images", "Sent", "IMG-2.jpg");
            Directory.CreateDirectory(Path.GetDirectoryName(image));
            File.WriteAllBytes(image, new byte[] { 1, 2, 3 });
            return backup;
        }

        [Fact]
        public void AnAndroidMessageStoreIsReadAndMergedIntoAnotherPhone()
        {
            using (var dbs = new ChatDatabases())
            {
                string backup = WriteAndroidBackup(dbs);
                // Carl also sent two contact cards in one message.
                using (var android = ChatDatabases.Open(ChatDatabases.WindowsPath(WhatsAppBackupNameConfig.GetDataBaseFullPath(backup, WhatsAppDataBaseType.Message))))
                {
                    ChatDatabases.Execute(android, "INSERT INTO message (_id, chat_row_id, from_me, key_id, sender_jid_row_id, status, timestamp, received_timestamp, receipt_server_timestamp, message_type, text_data, origin, sort_id) VALUES (5, 1, 0, 'C3', 0, 0, @p0, @p0, @p0, 14, '2 contacts', 0, 5)", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 2000);
                    ChatDatabases.Execute(android, "INSERT INTO message_vcard (_id, message_row_id, vcard) VALUES (1, 5, 'BEGIN:VCARD\nFN:Eve\nEND:VCARD'), (2, 5, 'BEGIN:VCARD\nFN:Finn\nEND:VCARD')");
                }

                List<WAChat> chats = new FromAndroid2022(backup).GetWAChats();

                Assert.Equal(2, chats.Count);
                WAChat carl = chats.Single(c => c.ChatAccount == Carl);
                Assert.Equal("Carl C.", carl.ChatName);
                Assert.Null(carl.GroupMembers);
                Assert.Equal(new[] { "C1", "C2", "C3" }, carl.Messages.Select(m => m.StanzaID).ToArray());
                WAMessage hi = carl.Messages[0];
                Assert.Equal("Hi Carl", hi.Text);
                Assert.Equal(Carl, hi.FromAccount);
                Assert.Equal(Me + "@s.whatsapp.net", hi.ToAccount);
                WAMessage picture = carl.Messages[1];
                Assert.True(picture.FromMe);
                Assert.Equal(MessageType.Photo, picture.MessageType);
                Assert.Equal("image/jpeg", picture.Media.MimeType);
                Assert.Equal("Media/WhatsApp Images/Sent/IMG-2.jpg", picture.Media.AndroidToAndroidPath);
                Assert.Equal(MessageType.MultipleVcards, carl.Messages[2].MessageType);

                WAChat club = chats.Single(c => c.ChatAccount == Group);
                Assert.Equal("Club", club.ChatName);
                Assert.Equal(new[] { Carl, Dora }, club.GroupMembers.Select(m => m.MemberJID).ToArray());
                Assert.True(club.GroupMembers[0].IsAdmin);
                Assert.Equal(Dora, club.Messages.Single().FromAccount);

                // ... and written to the other phone's message store as the same rows.
                string target = Path.Combine(dbs.Root, "target");
                string msgstore = Path.Combine(target, "WhatsApp", "Databases", "db", "msgstore.db");
                using (var store = ChatDatabases.Open(msgstore))
                {
                    ChatDatabases.CreateTable<jid>(store, "_id");
                    ChatDatabases.CreateTable<chat>(store, "_id");
                    ChatDatabases.CreateTable<message>(store, "_id");
                    ChatDatabases.CreateTable<message_media>(store, "message_row_id");
                    ChatDatabases.CreateTable<message_location>(store, "message_row_id");
                    ChatDatabases.CreateTable<message_vcard>(store, "_id");
                    ChatDatabases.CreateTable<message_thumbnail>(store, "message_row_id");
                    ChatDatabases.CreateTable<call_log>(store, "_id");
                    ChatDatabases.CreateTable<group_participant_user>(store, "_id");
                    ChatDatabases.CreateTable<frequent>(store, "_id");
                    ChatDatabases.CreateTable<frequents>(store, "_id");
                    ChatDatabases.Execute(store, "INSERT INTO message (_id, chat_row_id, from_me, key_id, sort_id) VALUES (1, -1, 0, '-1', 1)");
                }
                Assert.True(new ToAndroid2023(chats, null, target).InsertDb());
                using (var android = new AndroidWhatsApp2022Db(msgstore))
                {
                    List<message> messages = android.GetMessage();
                    Assert.Equal(new[] { "-1", "C1", "C2", "C3", "G1" }, messages.Select(m => m.key_id).ToArray());
                    Assert.Equal(14, messages.Single(m => m.key_id == "C3").message_type);
                    message copied = messages.Single(m => m.key_id == "C2");
                    Assert.Equal(1, copied.message_type);
                    Assert.Equal(13L, copied.status);
                    message_media media = Assert.Single(android.GetMessage_Medias(), m => m.file_path != null);
                    Assert.Equal(copied._id, media.message_row_id);
                    Assert.Equal(copied.chat_row_id, media.chat_row_id);
                    Assert.Equal("Media/WhatsApp Images/Sent/IMG-2.jpg", media.file_path);
                    chat carlChat = android.GetChats().Single(c => c._id == copied.chat_row_id);
                    Assert.Equal(android.GetJids().Single(j => j.raw_string == Carl)._id, carlChat.jid_row_id);
                    Assert.Equal(messages.Single(m => m.key_id == "C3")._id, carlChat.last_message_row_id);
                }
            }
        }

        /// <summary>
        /// The same backup in the older layout (its rows in "messages"): each message keeps its
        /// sender, and a link without an address, a card without a name and a contact message
        /// without data are read as they are.
        /// </summary>
        [Fact]
        public void AnOlderLayoutMessageStoreKeepsEachSender()
        {
            using (var dbs = new ChatDatabases())
            {
                string backup = WriteAndroidBackup(dbs);
                long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                using (var android = ChatDatabases.Open(ChatDatabases.WindowsPath(WhatsAppBackupNameConfig.GetDataBaseFullPath(backup, WhatsAppDataBaseType.Message))))
                {
                    ChatDatabases.Execute(android, "DELETE FROM message");
                    ChatDatabases.Execute(android, "DELETE FROM message_media");
                    const string row = "INSERT INTO messages (_id, key_remote_jid, key_from_me, key_id, status, timestamp, received_timestamp, receipt_server_timestamp, origin, media_wa_type, data, media_name, remote_resource) VALUES ";
                    ChatDatabases.Execute(android, row + "(1, @p0, 0, 'O1', 0, @p1, @p1, @p1, 0, 0, 'Hi', NULL, NULL)", Carl, now - 6000);
                    ChatDatabases.Execute(android, row + "(2, @p0, 1, 'O2', 13, @p1, @p1, @p1, 0, 0, 'Hello Carl', NULL, NULL)", Carl, now - 5000);
                    ChatDatabases.Execute(android, row + "(3, @p0, 0, 'O3', 0, @p1, @p1, @p1, 0, 0, 'see the site', NULL, NULL)", Carl, now - 4000);
                    ChatDatabases.Execute(android, "INSERT INTO message_link (_id, chat_row_id, message_row_id, link_index) VALUES (1, 1, 3, 0)");
                    ChatDatabases.Execute(android, row + "(4, @p0, 0, 'O4', 0, @p1, @p1, @p1, 0, 4, 'BEGIN:VCARD', NULL, NULL)", Carl, now - 3000);
                    ChatDatabases.Execute(android, row + "(5, @p0, 0, 'O5', 0, @p1, @p1, @p1, 0, 4, NULL, 'Eve', NULL)", Carl, now - 2000);
                    ChatDatabases.Execute(android, row + "(6, @p0, 0, 'G1', 0, @p1, @p1, @p1, 0, 0, 'Hello club', NULL, @p2)", Group, now - 1000, Dora);
                    ChatDatabases.Execute(android, row + "(7, @p0, 0, 'O6', 0, @p1, @p1, @p1, 0, 14, NULL, '2 contacts', NULL)", Carl, now - 500);
                }

                List<WAChat> chats = new FromAndroid2022(backup).GetWAChats();

                WAChat carl = chats.Single(c => c.ChatAccount == Carl);
                Assert.Equal(new[] { "O1", "O2", "O3", "O4", "O5", "O6" }, carl.Messages.Select(m => m.StanzaID).ToArray());
                Assert.Equal(new[] { Carl, Me + "@s.whatsapp.net", Carl, Carl, Carl, Carl }, carl.Messages.Select(m => m.FromAccount).ToArray());
                Assert.Equal(Carl, carl.Messages[1].ToAccount);
                Assert.Equal("see the site", carl.Messages[2].Link.Url);
                Assert.Equal("Eve", carl.Messages[4].Media.VCardName);
                Assert.Equal(MessageType.MultipleVcards, carl.Messages[5].MessageType);
                Assert.Equal(Dora, chats.Single(c => c.ChatAccount == Group).Messages.Single().FromAccount);
            }
        }
    }
}
