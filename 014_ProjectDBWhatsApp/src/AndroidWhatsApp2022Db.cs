using System;
using System.Collections.Generic;
using System.Linq;
using Project.DB.DataAccessBase.Database;
using Project.DB.WhatsApp.AndroidEntity;
using Project.DB.WhatsApp.Model;

namespace Project.DB.WhatsApp
{
    /// <summary>
    /// Reads and writes the Android phone's WhatsApp message store (msgstore.db) in its 2022 and
    /// later layout (jid, chat, message and the message_* tables), with the older tables that
    /// stay beside them (messages, receipts, frequents, group_participants). Each insert returns
    /// the new row's _id, which the database gives.
    /// </summary>
    public class AndroidWhatsApp2022Db : DbContext
    {
        public AndroidWhatsApp2022Db(string dbPath) : base(dbPath, true)
        {
        }

        #region SELECT
        public List<jid> GetJids()
        {
            return Db.Queryable<jid>().ToList();
        }

        public List<chat> GetChats()
        {
            return Db.Queryable<chat>().ToList();
        }

        /// <summary>
        /// In the order of their _id.
        /// </summary>
        public List<message> GetMessage()
        {
            return Db.Queryable<message>().ToList().OrderBy(p => p._id).ToList();
        }

        public List<messages> GetMessages()
        {
            return Db.Queryable<messages>().ToList();
        }

        public List<message_link> GetMessage_Links()
        {
            return Db.Queryable<message_link>().ToList();
        }

        public List<message_text> GetMessage_Texts()
        {
            return Db.Queryable<message_text>().ToList();
        }

        public List<message_thumbnail> GetMessage_Thumbnails()
        {
            return Db.Queryable<message_thumbnail>().ToList();
        }

        public List<message_media> GetMessage_Medias()
        {
            return Db.Queryable<message_media>().ToList();
        }

        public List<message_location> GetMessage_Locations()
        {
            return Db.Queryable<message_location>().ToList();
        }

        public List<message_vcard> GetMessage_Vcards()
        {
            return Db.Queryable<message_vcard>().ToList();
        }

        public List<message_poll_option> GetMessagePollOptions()
        {
            return Db.Queryable<message_poll_option>().ToList();
        }

        public List<receipts> GetReceipts()
        {
            return Db.Queryable<receipts>().ToList();
        }

        public List<frequent> GetFrequent()
        {
            return Db.Queryable<frequent>().ToList();
        }

        public List<frequents> GetFrequents()
        {
            return Db.Queryable<frequents>().ToList();
        }

        public List<group_participants> GetGroup_Participants()
        {
            return Db.Queryable<group_participants>().ToList();
        }

        public List<group_participant_user> GetGroup_Participant_Users(int groupJidRowId)
        {
            return Db.Queryable<group_participant_user>().Where(p => p.group_jid_row_id == groupJidRowId).ToList();
        }

        /// <summary>
        /// The call log with each call's jid (and the jid of the device that made it) read as text.
        /// </summary>
        public List<WACall> GetCalls()
        {
            Dictionary<int, string> jids = GetJids().ToDictionary(p => p._id, p => p.raw_string);
            string Jid(int? id) => id != null && jids.TryGetValue(id.Value, out string raw) ? raw : null;
            return Db.Queryable<call_log>().ToList().Select(call => new WACall
            {
                JidString = Jid(call.jid_row_id),
                CreateDeviceJid = Jid(call.call_creator_device_jid_row_id),
                call_id = call.call_id,
                IsIncoming = call.from_me != true,
                IsVideo = call.video_call == true,
                Duration = call.duration ?? 0,
                CallResult = call.call_result ?? 0,
                BytesReceived = call.bytes_transferred ?? 0,
                CallDate = call.timestamp ?? 0,
                CallTime = DateTimeOffset.FromUnixTimeMilliseconds(call.timestamp ?? 0).LocalDateTime,
                AndroidData = call,
            }).ToList();
        }
        #endregion

        #region INSERT
        /// <summary>
        /// Also sets the jid's _id to the new row's.
        /// </summary>
        public int InsertJid(jid jid)
        {
            jid._id = Db.Insertable(jid).IgnoreColumns(i => i._id).ExecuteReturnIdentity();
            return jid._id;
        }

        public int InsertChat(chat chat)
        {
            return Db.Insertable(chat).IgnoreColumns(i => i._id).ExecuteReturnIdentity();
        }

        public int InsertMessage(message message)
        {
            return Db.Insertable(message).IgnoreColumns(i => i._id).ExecuteReturnIdentity();
        }

        public int InsertMessageMedia(message_media media)
        {
            return Db.Insertable(media).ExecuteCommand();
        }

        public int InsertThumbnail(message_thumbnail thumbnail)
        {
            return Db.Insertable(thumbnail).ExecuteCommand();
        }

        public int InsertLocation(message_location location)
        {
            return Db.Insertable(location).ExecuteCommand();
        }

        public int InsertVCard(message_vcard vcard)
        {
            return Db.Insertable(vcard).IgnoreColumns(i => i._id).ExecuteReturnIdentity();
        }

        public int InsertCall(call_log call)
        {
            return Db.Insertable(call).IgnoreColumns(i => i._id).ExecuteReturnIdentity();
        }

        public int InsertFrequent(frequent frequent)
        {
            return Db.Insertable(frequent).IgnoreColumns(i => i._id).ExecuteReturnIdentity();
        }

        public int InsertFrequents(frequents frequents)
        {
            return Db.Insertable(frequents).IgnoreColumns(i => i._id).ExecuteReturnIdentity();
        }

        public int InsertGroupParticipantUser(group_participant_user user)
        {
            return Db.Insertable(user).IgnoreColumns(i => i._id).ExecuteReturnIdentity();
        }
        #endregion

        #region UPDATE
        /// <summary>
        /// Makes messageId the chat's last (and shown) message.
        /// </summary>
        public int UpdateChatList(int chatId, int messageId)
        {
            return Db.Updateable<chat>().SetColumns(i => new chat()
            {
                last_message_row_id = messageId,
                display_message_row_id = messageId,
            }).Where(i => i._id == chatId).ExecuteCommand();
        }
        #endregion
    }
}
