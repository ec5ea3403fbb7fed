/*
 * Writes converted WhatsApp chats, messages and calls into an Android msgstore database under a
 * target folder, and can then copy iOS attachment files into the matching Android media folders.
 * InsertDb does all of this inside one transaction. For each chat it resolves or creates the jid
 * row, inserts the chat, group members and frequent-contact rows, then each message with its
 * media, vCard and location rows, and finally the call log. Records that already carry Android row
 * data are inserted as given once their foreign keys are rewritten; all other records are built
 * field by field. An in-memory jid list, loaded when InsertDb starts and extended on every jid
 * insert, is shared by all lookups, and CopyiOSAttachment relies on the Android media paths that
 * InsertDb stores on each message, so it runs afterwards.
 */
using Project.DB.DataAccessBase.Database;
using Project.DB.WhatsApp;
using Project.DB.WhatsApp.AndroidEntity;
using Project.DB.WhatsApp.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace calriVio.Service.WhatsApp.Merge
{
    /// <summary>
    /// Progress is reported through ProgressEvent, and Skip can cancel the message phase, which
    /// rolls the whole transaction back.
    /// </summary>
    public class ToAndroid2023
    {
        #region 进度条
        /// <summary>
        /// The first argument is a percentage from 0 to 100 and the second is always 100; messages
        /// fill the share given by chatProportion and calls fill the rest.
        /// </summary>
        public event Action<double, double> ProgressEvent;

        /// <summary>
        /// Declared as double so the progress division is floating-point rather than integer
        /// division.
        /// </summary>
        public double CurrentCallLogIndex { get; set; }

        public int TotalCallLogCount { get; set; }

        /// <summary>
        /// Declared as double for the same reason, so the message share of progress is not
        /// truncated to 0.
        /// </summary>
        public double CurrentMessageIndex { get; set; }

        public int TotalMessageCount { get; set; }
        #endregion

        /// <summary>
        /// Filled from the target database when InsertDb starts and appended to by every jid
        /// insert, so later lookups by raw string reuse rows instead of inserting duplicates. It is
        /// null until InsertDb runs, so the private insert helpers depend on that call.
        /// </summary>
        private List<jid> jids;
        /// <summary>
        /// Share of the progress range given to messages: 1 with chats only, 0.9 with both chats
        /// and calls, and 0 when there are no chats, so calls then cover the full 0 to 100.
        /// </summary>
        double chatProportion; //条数比例
        /// <summary>
        /// Set by Skip and cleared at the start of InsertDb; checked before each chat, message and
        /// call.
        /// </summary>
        bool _isSkip;

        List<WAChat> _WAChats;
        List<WACall> _WACalls;
        string _targetPath;
        /// <summary>
        /// Wrapper for the target msgstore.db; every read and write made by this class goes through
        /// it.
        /// </summary>
        AndroidWhatsApp2022Db _WhatsApp2022Db { get; set; }

        public ToAndroid2023(List<WAChat> waChats, List<WACall> wACalls, string targetPath)
        {
            if (waChats != null && waChats.Any())
            {
                chatProportion = 1;
                if (wACalls != null && wACalls.Any())
                {
                    chatProportion = 0.9;
                }
            }

            _WAChats = waChats;
            _WACalls = wACalls;
            _targetPath = targetPath;

            // The database is expected at targetPath/WhatsApp/Databases/db/msgstore.db, and the
            // same targetPath is the root that attachments are copied under.
            string _targetDbPath = Path.Combine(new string[] { targetPath, "WhatsApp", "Databases", "db", "msgstore.db" });
            _WhatsApp2022Db = new AndroidWhatsApp2022Db(_targetDbPath);
        }

        /// <summary>
        /// Returns false only when Skip was called during the chat phase, after rolling back.
        /// Otherwise it inserts the calls, restores the triggers, commits, checkpoints and returns
        /// true.
        /// </summary>
        public bool InsertDb()
        {
            _isSkip = false;
            _WhatsApp2022Db.BeginTran();
            // Triggers are removed for the duration of the inserts and, on the success path,
            // recreated by CreateTrigger just before the commit.
            _WhatsApp2022Db.ClearTrigger();

            jids = _WhatsApp2022Db.GetJids();
            if (jids == null)
            {
                jids = new List<jid>();
            }
            if (_WAChats == null)
            {
                _WAChats = new List<WAChat>();
            }
            if (_WAChats.Count > 0)
            {
                CurrentMessageIndex = 0;
                // The total counts every message, including ones the date filter below drops, and
                // those dropped messages never advance CurrentMessageIndex.
                TotalMessageCount = _WAChats.Sum(p => p.Messages.Count);

                // New messages continue from the last existing message row, so Last() needs the
                // table to hold at least one message. From here on _id holds the value returned by
                // the latest message insert and is threaded through InsertMessage.
                int _id = _WhatsApp2022Db.GetMessage().Last()._id;
                foreach (var waChat in _WAChats)
                {
                    if (_isSkip)
                    {
                        break;
                    }
                    int jid_id = -1;
                    // The jid has to exist before the chat, group and frequent rows, because all
                    // of them reference its row id.
                    jid_id = InsertJID(waChat);
                    int chatId = -1;
                    chatId = InsertChat(waChat, jid_id);

                    InsertGroupUser(waChat, jid_id);
                    InsertFrequent(waChat, jid_id);

                    foreach (var waMessage in waChat.Messages)
                    {
                        if (_isSkip)
                        {
                            break;
                        }

                        //转换可能发生异常，跳过
                        //跳过一年等消息附件
                        if (waMessage.iOSData != null && waMessage.Media != null && waMessage.Media.iOSManifestPath == null)
                        {
                            if ((waMessage.MessageType != MessageType.Location) && (waMessage.MessageType != MessageType.VCard) && (waMessage.MessageType != MessageType.MultipleVcards))
                            {
                                if (waMessage.SendTime.Year < DateTime.Now.Year)
                                {
                                    continue;

                                }
                                if (waMessage.SendTime.Month < DateTime.Now.Month - 1)
                                {
                                    continue;
                                }
                            }


                        }
                        // The returned id becomes the message_row_id of the media, vCard and
                        // location rows written next.
                        _id = InsertMessage(waMessage, _id, chatId, waChat.GroupMembers != null);
                        InsertMessageMedia(waMessage, _id, chatId);
                        InsertVCard(waMessage, _id);
                        InsertLocation(waMessage, chatId, _id);

                        CurrentMessageIndex++;
                        // Example: with chats and calls present, after 50 of 200 messages this
                        // reports 50 / 200 * 100 * 0.9 = 22.5.
                        ProgressEvent?.Invoke(CurrentMessageIndex / TotalMessageCount * 100 * chatProportion, 100);
                    }
                    // Passes the id of the last message inserted. If this chat inserted none, that
                    // is still the previous chat's last message id.
                    _WhatsApp2022Db.UpdateChatList(chatId, _id);
                }
                // Skipping during the message phase discards every row written so far, and the
                // call log is never reached.
                if (_isSkip)
                {
                    _WhatsApp2022Db.RollBackTrans();
                    return false;

                }
            }

            // Calls come after all chats, so jids created for chats are already in the cache for
            // the call lookups.
            InsertCallDb();
            _WhatsApp2022Db.CreateTrigger();
            _WhatsApp2022Db.CommitTran();
            _WhatsApp2022Db.CheckPoint();
            return true;
        }

        /// <summary>
        /// Android location rows are reused with their chat and message ids replaced. Otherwise a
        /// row is built only for Location and LiveLocationStart messages, and other types write
        /// nothing.
        /// </summary>
        private void InsertLocation(WAMessage waMessage, int chatId, int messageId)
        {
            if (waMessage.AndroidLocationData != null)
            {
                waMessage.AndroidLocationData.chat_row_id = chatId;
                waMessage.AndroidLocationData.message_row_id = messageId;
                _WhatsApp2022Db.InsertLocation(waMessage.AndroidLocationData);
            }
            else if (waMessage.MessageType == MessageType.Location || waMessage.MessageType == MessageType.LiveLocationStart)
            {
                if (waMessage.MessageType == MessageType.Location)
                {
                    message_location message_Location = new message_location();
                    message_Location.chat_row_id = chatId;
                    message_Location.message_row_id = messageId;
                    message_Location.latitude = waMessage.Media.Latitude;
                    message_Location.longitude = waMessage.Media.Longitude;
                    // Example: the text "Cafe\nMain St" gives place name "Cafe" and address "Main
                    // St"; any lines after the second are ignored.
                    if (waMessage.Text != null && waMessage.Text.Contains('\n'))
                    {
                        message_Location.place_name = waMessage.Text.Split('\n')[0];
                        message_Location.place_address = waMessage.Text.Split('\n')[1];
                    }
                    else if (waMessage.Media != null && waMessage.Media.VCardName != null)
                    {
                        message_Location.place_name = waMessage.Media.VCardName;
                        message_Location.place_address = waMessage.Media.MediaUrl;
                    }
                    else
                    {
                        message_Location.place_name = waMessage.Text;
                        message_Location.place_address = waMessage.Text;
                    }
                    message_Location.map_download_status = 2;
                    _WhatsApp2022Db.InsertLocation(message_Location);
                }
                else
                {
                    // A live location start keeps only its coordinates, with map_download_status 0
                    // instead of the 2 used for a static location.
                    message_location message_Location = new message_location();
                    message_Location.chat_row_id = chatId;
                    message_Location.message_row_id = messageId;
                    message_Location.latitude = waMessage.Media.Latitude;
                    message_Location.longitude = waMessage.Media.Longitude;
                    message_Location.map_download_status = 0;
                    _WhatsApp2022Db.InsertLocation(message_Location);
                }
            }
        }

        /// <summary>
        /// Returns without writing when AndroidFrequent is null. Each of its rows is pointed at
        /// this chat's jid, while the AndroidFrequents rows are inserted unchanged.
        /// </summary>
        private void InsertFrequent(WAChat waChat, int jid_id)
        {
            if (waChat.AndroidFrequent == null)
            {
                return;
            }
            foreach (var item in waChat.AndroidFrequent)
            {
                item.jid_row_id = jid_id;
                _WhatsApp2022Db.InsertFrequent(item);
            }

            foreach (var item in waChat.AndroidFrequents)
            {
                _WhatsApp2022Db.InsertFrequents(item);
            }
        }

        /// <summary>
        /// Android vCard rows are reused with the new message id. Otherwise one row is built for a
        /// VCard message, or one per card for MultipleVcards, all sharing the same message_row_id.
        /// </summary>
        private void InsertVCard(WAMessage waMessage, int messageId)
        {
            if (waMessage.VCardAndroidData != null)
            {
                foreach (var vcardData in waMessage.VCardAndroidData)
                {
                    vcardData.message_row_id = messageId;
                    _WhatsApp2022Db.InsertVCard(vcardData);
                }
            }
            else if (waMessage.MessageType == MessageType.VCard || waMessage.MessageType == MessageType.MultipleVcards)
            {
                if (waMessage.MessageType == MessageType.VCard)
                {
                    message_vcard message_Vcard = new message_vcard();
                    message_Vcard.message_row_id = messageId;
                    message_Vcard.vcard = waMessage.Media.VCardString; _WhatsApp2022Db.InsertVCard(message_Vcard);
                }
                else if (waMessage.MessageType == MessageType.MultipleVcards)
                {
                    // Example: "A_$!<VCard-Separator>!$_B" gives two rows, A and B;
                    // RemoveEmptyEntries drops the empty piece that a leading or trailing
                    // separator would leave.
                    string[] vcardStringArr = waMessage.Media.VCardString.Split(new[] { "_$!<VCard-Separator>!$_" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var vcardString in vcardStringArr)
                    {
                        message_vcard message_Vcard = new message_vcard();
                        message_Vcard.message_row_id = messageId;
                        message_Vcard.vcard = vcardString;
                        _WhatsApp2022Db.InsertVCard(message_Vcard);
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once when the call list is null. Each call's contact jid is found by raw
        /// string in the cache or created. Calls with Android data are inserted as given, and the
        /// others are built from the converted fields.
        /// </summary>
        private void InsertCallDb()
        {
            if (_WACalls == null)
            {
                return;
            }
            CurrentCallLogIndex = 0;
            TotalCallLogCount = _WACalls.Count;
            foreach (var waCall in _WACalls)
            {
                if (_isSkip)
                {
                    return;
                }
                if (waCall.AndroidData != null)
                {
                    // The ?. yields null when the cache has no match, which leads to the CreateJID
                    // step below.
                    waCall.AndroidData.jid_row_id = jids.FirstOrDefault(jid => jid.raw_string.Equals(waCall.JidString))?._id;
                    if (waCall.AndroidData.jid_row_id == null)
                    {
                        int jid_id = CreateJID(waCall.JidString, false);
                        waCall.AndroidData.jid_row_id = jid_id;
                    }
                    // A call with Android data but no creator device jid is not inserted and does
                    // not advance the progress counter.
                    if (waCall.CreateDeviceJid == null)
                    {
                        continue;
                    }
                    waCall.AndroidData.call_creator_device_jid_row_id = jids.FirstOrDefault(jid => jid.raw_string.Equals(waCall.CreateDeviceJid))?._id;
                    if (waCall.AndroidData.call_creator_device_jid_row_id == null)
                    {
                        int jid_id = CreateJID(waCall.CreateDeviceJid, false);
                        waCall.AndroidData.call_creator_device_jid_row_id = jid_id;
                    }

                    _WhatsApp2022Db.InsertCall(waCall.AndroidData);
                }
                else
                {

                    call_log call_Log = new call_log();
                    call_Log.call_id = waCall.call_id;
                    call_Log.jid_row_id = jids.FirstOrDefault(jid => jid.raw_string.Equals(waCall.JidString))?._id;
                    if (call_Log.jid_row_id == null)
                    {
                        int jid_id = CreateJID(waCall.JidString, false);
                        call_Log.jid_row_id = jid_id;
                    }
                    // from_me is the inverse of IsIncoming, and the timestamp goes through
                    // GetAndroidTime like the message times.
                    call_Log.from_me = !waCall.IsIncoming;
                    call_Log.transaction_id = -1;
                    call_Log.timestamp = GetAndroidTime(waCall.CallTime);
                    call_Log.video_call = waCall.IsVideo;
                    call_Log.duration = waCall.Duration;
                    call_Log.call_result = waCall.CallResult;
                    call_Log.bytes_transferred = waCall.BytesReceived;

                    _WhatsApp2022Db.InsertCall(call_Log);
                }
                CurrentCallLogIndex++;
                // Example: with chats and calls, after 5 of 10 calls this reports (0.9 + 5 / 10 *
                // 0.1) * 100 = 95. With no chats, chatProportion is 0 and calls run from 0 to 100.
                ProgressEvent?.Invoke((chatProportion + CurrentCallLogIndex / TotalCallLogCount * (1 - chatProportion)) * 100, 100);
            }
        }

        /// <summary>
        /// Writes nothing when the message has no media. A thumbnail row is inserted when present.
        /// Then either the Android media row is reused with new ids, or a row is built, which also
        /// stores the Android relative path on the message for CopyiOSAttachment.
        /// </summary>
        private void InsertMessageMedia(WAMessage waMessage, int messageId, int chat_id)
        {
            if (waMessage.Media != null)
            {
                if (waMessage.ThumbnailAndroidData != null)
                {
                    waMessage.ThumbnailAndroidData.message_row_id = messageId;
                    _WhatsApp2022Db.InsertThumbnail(waMessage.ThumbnailAndroidData);
                }

                if (waMessage.Media.AndroidData != null)
                {
                    //android原有消息附件
                    waMessage.Media.AndroidData.message_row_id = messageId;
                    waMessage.Media.AndroidData.chat_row_id = chat_id;
                    _WhatsApp2022Db.InsertMessageMedia(waMessage.Media.AndroidData);
                }
                else
                {
                    //android原始数据里没有，mediaLocalPath不存在，就不用进行转换
                    message_media message_Media = new message_media();
                    message_Media.chat_row_id = chat_id;
                    message_Media.message_row_id = messageId;
                    message_Media.autotransfer_retry_enabled = waMessage.FromMe ? 1 : 0;
                    // Example: a sent photo with local file "x.jpg" gets media_job_uuid "x" and
                    // file_path "Media/WhatsApp Images/Sent/x.jpg". Without a local path,
                    // file_path stays unset and iOSToAndroidPath is not assigned here.
                    if (!string.IsNullOrEmpty(waMessage.Media.MediaLocalPath))
                    {
                        message_Media.media_job_uuid = Path.GetFileNameWithoutExtension(waMessage.Media.MediaLocalPath);
                        waMessage.Media.iOSToAndroidPath = Path.GetFileName(waMessage.Media.MediaLocalPath);
                        waMessage.Media.iOSToAndroidPath = GetAndroidPath(waMessage.FromMe, waMessage.Media.MimeType, waMessage.MessageType, waMessage.Media.iOSToAndroidPath);
                        message_Media.file_path = waMessage.Media.iOSToAndroidPath;
                    }
                    message_Media.transferred = 1;
                    message_Media.transcoded = 0;
                    message_Media.file_size = waMessage.Media.FileSize;
                    message_Media.suspicious_content = 0;
                    message_Media.trim_from = 0;
                    message_Media.trim_to = 0;
                    message_Media.face_x = 0;
                    message_Media.face_y = 0;
                    message_Media.media_key = waMessage.Media.MediaKey;
                    message_Media.media_key_timestamp = GetAndroidTime(waMessage.Media.MediaUrlDate);
                    message_Media.thumbnail_height_width_ratio = 0;
                    // Width and height travel in the coordinate fields, in swapped order for iOS
                    // data: iOS takes width from Longitude and height from Latitude, and other
                    // data takes them the other way round. The ratio is height over width either
                    // way; for example, iOS Longitude 800 and Latitude 600 give width 800, height
                    // 600 and ratio 0.75. The int casts truncate fractions.
                    if (waMessage.iOSData != null)
                    {
                        message_Media.width = (int)waMessage.Media.Longitude;
                        message_Media.height = (int)waMessage.Media.Latitude;
                        message_Media.thumbnail_height_width_ratio = (float)(waMessage.Media.Latitude / waMessage.Media.Longitude);

                    }
                    else
                    {
                        message_Media.width = (int)waMessage.Media.Latitude;
                        message_Media.height = (int)waMessage.Media.Longitude;
                        message_Media.thumbnail_height_width_ratio = (float)(waMessage.Media.Longitude / waMessage.Media.Latitude);
                    }
                    // Media without dimensions gives 0 / 0, which is NaN, so the ratio is stored
                    // as 0.
                    if (double.IsNaN(message_Media.thumbnail_height_width_ratio.Value))
                    {
                        message_Media.thumbnail_height_width_ratio = 0;
                    }
                    message_Media.has_streaming_sidecar = 1;
                    message_Media.gif_attribution = waMessage.MessageType == MessageType.Photo_GIF ? 1 : 0;
                    message_Media.direct_path = waMessage.Media.DirectPath;
                    message_Media.first_scan_length = 0;
                    message_Media.message_url = waMessage.Media.MediaUrl;
                    message_Media.mime_type = waMessage.Media.MimeType;
                    message_Media.file_length = waMessage.Media.FileSize;
                    message_Media.mute_video = 0;
                    // The name comes from VCardName for contact cards, MediaHash for locations and
                    // MediaName for everything else.
                    message_Media.media_name = waMessage.MessageType == MessageType.VCard ? waMessage.Media?.VCardName : waMessage.MessageType == MessageType.Location ? waMessage.Media?.MediaHash : waMessage.Media?.MediaName;
                    message_Media.file_hash = waMessage.Media.MediaHash;
                    message_Media.media_duration = (int)waMessage.Media.MediaDuration;
                    message_Media.page_count = waMessage.Media.MimeType == "application/pdf" ? 1 : 0;
                    message_Media.is_animated_sticker = waMessage.MessageType == MessageType.Sticker ? 1 : 0;

                    _WhatsApp2022Db.InsertMessageMedia(message_Media);
                }
            }
        }

        /// <summary>
        /// Skips chats that have Android chat data and messages that have Android message data. The
        /// source is iOSManifestPath under the backup folder, and the target is iOSToAndroidPath
        /// under targetPath/WhatsApp, as set by InsertMessageMedia. A file is copied only when its
        /// source exists and its target does not, so existing files are never overwritten and
        /// missing sources are passed over.
        /// </summary>
        public void CopyiOSAttachment(string iOSBackupPath)
        {
            foreach (var chat in _WAChats)
            {
                if (chat.AndroidChat != null)
                {
                    continue;
                }
                foreach (var waMessage in chat.Messages)
                {
                    if (waMessage.Android2022Data == null && waMessage.Media != null && waMessage.Media.iOSManifestPath != null)
                    {
                        FileInfo sourceFile = new FileInfo(Path.Combine(iOSBackupPath, waMessage.Media.iOSManifestPath));
                        FileInfo targetFile = new FileInfo(Path.Combine(_targetPath, "WhatsApp", waMessage.Media.iOSToAndroidPath));
                        if (sourceFile.Exists && !targetFile.Exists)
                        {
                            // Creates the target folder on demand so CopyTo has somewhere to
                            // write.
                            if (!targetFile.Directory.Exists)
                            {
                                targetFile.Directory.Create();
                            }
                            sourceFile.CopyTo(targetFile.FullName);
                            System.Diagnostics.Trace.TraceInformation("CopyiOSAttachment source:{0} target:{1}", sourceFile.FullName, targetFile.FullName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds "Media/&lt;folder&gt;/", then "Sent/" for own messages, then the file name. The
        /// folder depends on the message type, and for Audio and Link also on the MIME type.
        /// Example: a received "a.opus" with MIME "audio/ogg; codecs=opus" gives "Media/WhatsApp
        /// Voice Notes/a.opus".
        /// </summary>
        private string GetAndroidPath(bool fromMe, string mimeType, MessageType messageType, string iOSToAndroidPath)
        {
            switch (messageType)
            {
                case MessageType.Photo:
                    return "Media/WhatsApp Images/" + (fromMe ? "Sent/" : "") + iOSToAndroidPath;
                case MessageType.Photo_GIF:
                    return "Media/WhatsApp Animated Gifs/" + (fromMe ? "Sent/" : "") + iOSToAndroidPath;
                case MessageType.Audio:
                    if (mimeType == "audio/ogg; codecs=opus")
                    {
                        return "Media/WhatsApp Voice Notes/" + (fromMe ? "Sent/" : "") + iOSToAndroidPath;
                    }
                    else
                    {
                        return "Media/WhatsApp Audio/" + (fromMe ? "Sent/" : "") + iOSToAndroidPath;
                    }
                // A Link whose MIME type starts with "audio" goes to the audio folder, and any
                // other Link goes to Documents.
                case MessageType.Link:
                    {
                        if (mimeType.StartsWith("audio"))
                        {
                            return "Media/WhatsApp Audio/" + (fromMe ? "Sent/" : "") + iOSToAndroidPath;
                        }
                        else
                        {
                            return "Media/WhatsApp Documents/" + (fromMe ? "Sent/" : "") + iOSToAndroidPath;
                        }
                    }
                case MessageType.Sticker:
                    return "Media/WhatsApp Stickers/" + (fromMe ? "Sent/" : "") + iOSToAndroidPath;
                case MessageType.Video:
                    return "Media/WhatsApp Video/" + (fromMe ? "Sent/" : "") + iOSToAndroidPath;
                // Types without a case of their own, Location and VCard among them, go to the
                // Documents folder.
                default:
                    return "Media/WhatsApp Documents/" + (fromMe ? "Sent/" : "") + iOSToAndroidPath;
            }
        }

        /// <summary>
        /// Messages with Android data keep their row, with chat, sender and sort id rewritten; all
        /// others go to CreateMessage. Either way the method returns the value from the database
        /// insert, which the caller passes back as messageId for the next message.
        /// </summary>
        private int InsertMessage(WAMessage waMessage, int messageId, int chat_id, bool isGroup)
        {
            if (waMessage.Android2022Data != null)
            {
                waMessage.Android2022Data.chat_row_id = chat_id;

                // A group message from me records no sender jid.
                int sender_jid_row_id = 0;
                // A missing FromAccount also leaves the sender at 0. Otherwise the sender is
                // looked up in the jid cache and created when absent.
                if ((!isGroup || !waMessage.FromMe) && waMessage.FromAccount != null)
                {
                    if (jids.FirstOrDefault(jid => jid.raw_string.Equals(waMessage.FromAccount)) == null)
                    {
                        sender_jid_row_id = CreateJID(waMessage.FromAccount, false);
                    }
                    else
                    {
                        sender_jid_row_id = jids.First(jid => jid.raw_string.Equals(waMessage.FromAccount))._id;
                    }
                }
                waMessage.Android2022Data.sender_jid_row_id = sender_jid_row_id;
                // sort_id is the previous message id plus one, so 1200 follows row 1199.
                waMessage.Android2022Data.sort_id = messageId + 1;
                messageId = _WhatsApp2022Db.InsertMessage(waMessage.Android2022Data);
            }
            else
            {
                messageId = CreateMessage(waMessage, messageId, chat_id, isGroup);
            }
            return messageId;
        }

        /// <summary>
        /// Builds a message row from the converted fields, using the same sender and sort_id rules
        /// as InsertMessage. Broadcast, starred, lookup_tables and add-on flags are written as 0.
        /// </summary>
        private int CreateMessage(WAMessage waMessage, int messageId, int chat_id, bool isGroup)
        {
            message message_Iphone = new message();
            message_Iphone.chat_row_id = chat_id;

            int sender_jid_row_id = 0;
            if ((!isGroup || !waMessage.FromMe) && waMessage.FromAccount != null)
            {
                if (jids.FirstOrDefault(jid => jid.raw_string.Equals(waMessage.FromAccount)) == null)
                {
                    sender_jid_row_id = CreateJID(waMessage.FromAccount, false);
                }
                else
                {
                    sender_jid_row_id = jids.First(jid => jid.raw_string.Equals(waMessage.FromAccount))._id;
                }
            }
            message_Iphone.sender_jid_row_id = sender_jid_row_id;
            message_Iphone.from_me = waMessage.FromMe ? 1 : 0;
            message_Iphone.key_id = waMessage.StanzaID;
            message_Iphone.status = waMessage.Status;
            message_Iphone.broadcast = 0;
            message_Iphone.recipient_count = waMessage.RecipientCount;
            message_Iphone.participant_hash = null;
            message_Iphone.origination_flags = GetOriginationFlags(waMessage.MessageType);
            message_Iphone.origin = waMessage.Media != null ? waMessage.Media.MediaOrigin : 0;
            // MessageDate, ReceivedTime and SendTime go to timestamp, received_timestamp and
            // receipt_server_timestamp respectively, all as epoch milliseconds.
            message_Iphone.timestamp = GetAndroidTime(waMessage.MessageDate);
            message_Iphone.received_timestamp = GetAndroidTime(waMessage.ReceivedTime);
            message_Iphone.receipt_server_timestamp = GetAndroidTime(waMessage.SendTime);
            message_Iphone.message_type = GetMessageType(waMessage.MessageType);
            message_Iphone.text_data = waMessage.Text;
            message_Iphone.starred = 0;
            message_Iphone.lookup_tables = 0;
            message_Iphone.sort_id = messageId + 1;
            message_Iphone.message_add_on_flags = 0;
            messageId = _WhatsApp2022Db.InsertMessage(message_Iphone);
            return messageId;
        }

        /// <summary>
        /// Maps the converted type to the integer stored in message_type; any type without a case
        /// returns 0.
        /// </summary>
        private int GetMessageType(MessageType messageType)
        {
            int message_type = 0;
            switch (messageType)
            {
                case MessageType.Link:
                    message_type = 9;
                    break;
                case MessageType.Photo:
                    message_type = 1;
                    break;
                case MessageType.Sticker:
                    message_type = 20;
                    break;
                case MessageType.Video:
                    message_type = 3;
                    break;
                case MessageType.Photo_GIF:
                    message_type = 13;
                    break;
                case MessageType.Contact:
                    message_type = 81;
                    break;
                case MessageType.VCard:
                    message_type = 4;
                    break;
                case MessageType.MultipleVcards:
                    message_type = 14;
                    break;
                case MessageType.Audio:
                    message_type = 2;
                    break;
                case MessageType.Location:
                    message_type = 5;
                    break;
                case MessageType.LiveLocationStart:
                    message_type = 16;
                    break;
                case MessageType.MultiImagesVideo:
                    message_type = 15;
                    break;
                case MessageType.Deleted:
                    message_type = -1;
                    break;
            }
            return message_type;
        }

        /// <summary>
        /// Only Audio, Photo, Video and Link get non-zero flags; every other type, Sticker
        /// included, returns 0.
        /// </summary>
        private int GetOriginationFlags(MessageType messageType)
        {
            switch (messageType)
            {
                case MessageType.Audio:
                    return 32768;
                case MessageType.Photo:
                    return 65;
                case MessageType.Video:
                    return 65;
                case MessageType.Link:
                    return 64;
                case MessageType.Sticker:
                    return 0;
            }
            return 0;
        }

        /// <summary>
        /// Writes one participant row per member, ranked 2 for admins and 0 otherwise, all pointing
        /// at the group's jid. A member jid that is not yet cached is created first, and because
        /// CreateJID appends to the cache, the lookup below then finds an entry.
        /// </summary>
        private void InsertGroupUser(WAChat waChat, int jid_id)
        {
            if (waChat.GroupMembers != null)
            {
                waChat.GroupMembers.ForEach(member =>
                {
                    group_participant_user group_Participant_User = new group_participant_user();
                    group_Participant_User.rank = member.IsAdmin ? 2 : 0;
                    group_Participant_User.group_jid_row_id = jid_id;

                    if (jids.FirstOrDefault(jid => jid.raw_string.Equals(member.MemberJID)) == null)
                    {
                        CreateJID(member.MemberJID, false);
                    }

                    group_Participant_User.user_jid_row_id = jids.FirstOrDefault(jid => jid.raw_string.Equals(member.MemberJID))._id;
                    group_Participant_User.pending = 0;
                    _WhatsApp2022Db.InsertGroupParticipantUser(group_Participant_User);
                });
            }
        }

        /// <summary>
        /// Reuses the Android chat data with its jid replaced, or else builds a new chat, and
        /// returns the chat row id.
        /// </summary>
        private int InsertChat(WAChat waChat, int jid_id)
        {
            int chat_id;
            if (waChat.AndroidChat == null)
            {
                chat_id = CreateChat(waChat, jid_id);
            }
            else
            {
                waChat.AndroidChat.jid_row_id = jid_id;
                chat_id = _WhatsApp2022Db.InsertChat(waChat.AndroidChat);
            }
            return chat_id;
        }

        /// <summary>
        /// The raw string comes from the Android jid when present, and from ChatAccount otherwise.
        /// A cached match is reused; failing that, the chat's own Android jid row is inserted, or a
        /// new jid is built from the account.
        /// </summary>
        private int InsertJID(WAChat waChat)
        {
            int jid_id;
            string rawString = waChat.AndroidJid == null ? waChat.ChatAccount : waChat.AndroidJid.raw_string;
            jid existingJid = jids.FirstOrDefault(jid => jid.raw_string.Equals(rawString));
            if (existingJid != null)
            {
                jid_id = existingJid._id;
            }
            else if (waChat.AndroidJid == null)
            {
                jid_id = CreateJID(waChat);
            }
            else
            {
                // The jid is cached before the insert, so later lookups in this run find it by raw
                // string.
                jids.Add(waChat.AndroidJid);
                jid_id = _WhatsApp2022Db.InsertJid(waChat.AndroidJid);
            }

            return jid_id;
        }

        /// <summary>
        /// Both the created and the sort timestamps come from the chat's CreateTime. Counters, read
        /// markers and flags start at 0, except spam_detection, which is 1.
        /// </summary>
        private int CreateChat(WAChat waChat, int jid_id)
        {
            chat chat = new chat();
            chat.jid_row_id = jid_id;
            chat.hidden = 0;
            chat.subject = waChat.ChatName;
            chat.created_timestamp = GetAndroidTime(waChat.CreateTime);
            chat.last_read_message_row_id = 0;
            chat.last_read_receipt_sent_message_row_id = 0;
            chat.last_important_message_row_id = 0;
            chat.archived = waChat.Archived ? 1 : 0;
            chat.sort_timestamp = GetAndroidTime(waChat.CreateTime);
            chat.mod_tag = 0;
            chat.gen = 0;
            chat.spam_detection = 1;
            chat.unseen_earliest_message_received_time = 0;
            chat.unseen_message_count = 0;
            chat.unseen_missed_calls_count = 0;
            chat.unseen_row_count = 0;
            chat.plaintext_disabled = 0;
            chat.vcard_ui_dismissed = 0;
            chat.change_number_notified_message_row_id = 0;
            chat.show_group_description = 0;
            chat.ephemeral_expiration = 0;
            chat.last_read_ephemeral_message_row_id = 0;
            chat.unseen_important_message_count = 0;
            return _WhatsApp2022Db.InsertChat(chat);
        }

        /// <summary>
        /// Splits the account at '@' into user and server, so the account has to contain an '@'.
        /// For example, "abc@xyz" gives user "abc" and server "xyz"; any text after a second '@' is
        /// dropped.
        /// </summary>
        private int CreateJID(string chatAccount, bool isGroup)
        {
            jid jid = new jid();
            jid.user = chatAccount.Split('@')[0];
            jid.server = chatAccount.Split('@')[1];
            jid.agent = 0;
            jid.device = 0;
            jid.type = isGroup ? 1 : 0;
            jid.raw_string = chatAccount;
            int jid_id = _WhatsApp2022Db.InsertJid(jid);
            jids.Add(jid);
            return jid_id;
        }

        /// <summary>
        /// Works like the string overload, but reads the account from the chat and sets type to 1
        /// when the chat has GroupInfo, or 0 otherwise.
        /// </summary>
        private int CreateJID(WAChat chat)
        {
            jid jid = new jid();
            jid.user = chat.ChatAccount.Split('@')[0];
            jid.server = chat.ChatAccount.Split('@')[1];
            jid.agent = 0;
            jid.device = 0;
            jid.type = chat.GroupInfo == null ? 0 : 1;
            jid.raw_string = chat.ChatAccount;
            int jid_id = _WhatsApp2022Db.InsertJid(jid);
            jids.Add(jid);
            return jid_id;
        }

        private long GetAndroidTime(DateTime createTime)
        {
            DateTime androidTimeStart = new DateTime(1970, 1, 1, 0, 0, 0);
            // The epoch is moved forward by the local UTC offset, so a local DateTime becomes UTC
            // epoch milliseconds. Example: at UTC+8, local 2023-01-01 08:00 gives 1672531200000.
            // The full offset is taken, including half hours, and it is the one in effect at
            // createTime.
            androidTimeStart = androidTimeStart.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(createTime).TotalHours);
            // The Kind of createTime is not considered. The cast truncates to whole milliseconds,
            // and times before the shifted epoch give negative values.
            TimeSpan delta = createTime - androidTimeStart;
            return (long)delta.TotalMilliseconds;
        }

        /// <summary>
        /// Only sets the flag. The loops in InsertDb and InsertCallDb see it before their next
        /// chat, message or call.
        /// </summary>
        public void Skip()
        {
            _isSkip = true;
        }
    }
}
