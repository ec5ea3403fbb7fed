/*
 * Converts an Android WhatsApp backup into the program's chat model. The backup has a message
 * database, a contact database and an account file. The constructor opens both databases and reads
 * the owner's account. GetWAChats loads every needed table into the list fields, builds the jid id
 * map, then builds one WAChat per usable chat row; the message, group and vCard helpers depend on
 * that cached state, so GetWAChats must run first. Messages come from the newer message table, or
 * from the legacy messages table when the newer one is empty. The legacy path moves media files
 * into a Media folder, while the newer path points at files where they already are. Progress goes
 * out through ConvertUniversalProgress.
 */
using Project.DB.WhatsApp.AndroidEntity;
using Project.DB.WhatsApp.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Utilities.WPF.Photo;

using Project.DB.WhatsApp;
using AndroidEntity = Project.DB.WhatsApp.AndroidEntity;
using MessageType = Project.DB.WhatsApp.Model.MessageType;

namespace calriVio.Service.WhatsApp.Merge
{
    public class FromAndroid2022
    {
        /// <summary>
        /// Raised with a value on a 0–100 scale and a label. It fires once per chat at that chat's
        /// share of the total, and once per message at that share times the fraction of the chat's
        /// messages done. Example: for the 3rd kept chat of 10 (30) with 4 messages, the 2nd
        /// message reports 30 * 0.5 = 15.
        /// </summary>
        public event Action <double, string> ConvertUniversalProgress;

        private string _backupPath;
        /// <summary>
        /// Owner's JID, set by the constructor. Outgoing messages use it as their sender and media
        /// owner.
        /// </summary>
        private string myAccount = "";
        
        /// <summary>
        /// Message database. Every table below except the contacts comes from here.
        /// </summary>
        private AndroidWhatsApp2022Db _whatsAppDb;
        /// <summary>
        /// Contact database, read only for wa_contacts display names.
        /// </summary>
        private AndroidWADb _WADb;
        /// <summary>
        /// Maps jid table row ids to raw JID strings. GetWAChats builds it; chats, group members,
        /// senders and group info resolve row ids through it.
        /// </summary>
        private Dictionary<int, string> _jidDicts;
        private List<AndroidEntity.jid> dbJids;

        /// <summary>
        /// Table caches filled in full by GetWAChats. The message and vCard helpers search them
        /// linearly by message_row_id, so each lookup costs time proportional to the table size.
        /// </summary>
        List<message_link> walinks;
        List<message_text> waMessageText;
        List<message_thumbnail> waMessageThumbnail;
        List<message_media> waMessageMedia;
        List<message_location> waMessageLocation;
        List<message_vcard> waMessageVCard;
        List<message> waMessages;
        /// <summary>
        /// Legacy messages table. It is read only when the newer message table comes back empty.
        /// </summary>
        List<messages> waOldMessage;
        List<wa_contacts> wa_Contacts;
        List<message_poll_option> message_Poll_Options;//message_poll_option 表

        List<frequent> _AndroidFrequentList;
        List<frequents> _AndroidFrequentsList;
        List<group_participants> _AndroidGroupParticipants;
        /// <summary>
        /// Receipts are loaded on the first GetAccountForKeyId call and reused for every later
        /// message.
        /// </summary>
        private List<AndroidEntity.receipts> receipts;
        public FromAndroid2022(string backupPath)
        {
            _backupPath = backupPath;
            // Both database paths are resolved by the backup configuration from the backup root
            // and the database kind.
            _whatsAppDb = new AndroidWhatsApp2022Db(WhatsAppBackupNameConfig.GetDataBaseFullPath(_backupPath, WhatsAppDataBaseType.Message));
            _WADb = new AndroidWADb(WhatsAppBackupNameConfig.GetDataBaseFullPath(_backupPath, WhatsAppDataBaseType.Contact));
            var accountFilePath = WhatsAppBackupNameConfig.GetDataBaseFullPath(_backupPath, WhatsAppDataBaseType.Account);
            string accountTxt = "";
            var accountFileInfo = new System.IO.FileInfo(accountFilePath);
            // A missing account file leaves accountTxt empty, so the match below fails.
            if (accountFileInfo.Exists)
            {
                accountTxt = System.IO.File.ReadAllText(accountFilePath);
            }

            var phonenumberMatch = Regex.Match(accountTxt, "<string name=\"registration_jid\">(.*?)</string>");
            if (phonenumberMatch.Success)
            {
                myAccount = phonenumberMatch.Groups[1].Value + "@s.whatsapp.net";
            }
            else
            {
                // Without a match the owner account becomes this fixed all-zero JID, so outgoing
                // messages still carry a non-empty sender.
                myAccount = "00000000@s.whatsapp.net";
            }
        }

        /// <summary>
        /// Passes the database's call list straight through; returns null only when no database
        /// object exists.
        /// </summary>
        public List<WACall> GetWACalls()
        {
            if (_whatsAppDb == null)
                return null;
            return _whatsAppDb.GetCalls();
        }

        /// <summary>
        /// Loads each table once up front; the per-chat loop and helpers then read only these
        /// cached lists. Calling this again reloads everything and rebuilds the jid map.
        /// </summary>
        public List<WAChat> GetWAChats()
        {
            _AndroidGroupParticipants = _whatsAppDb.GetGroup_Participants();
            _AndroidFrequentList = _whatsAppDb.GetFrequent();
            _AndroidFrequentsList = _whatsAppDb.GetFrequents();
            wa_Contacts = _WADb.GetWa_Contacts();

            waMessages = _whatsAppDb.GetMessage();
            waOldMessage = _whatsAppDb.GetMessages();
            walinks = _whatsAppDb.GetMessage_Links();
            waMessageText = _whatsAppDb.GetMessage_Texts();
            waMessageThumbnail = _whatsAppDb.GetMessage_Thumbnails();
            waMessageMedia = _whatsAppDb.GetMessage_Medias();
            waMessageLocation = _whatsAppDb.GetMessage_Locations();
            waMessageVCard = _whatsAppDb.GetMessage_Vcards();
            message_Poll_Options = _whatsAppDb.GetMessagePollOptions();

            Trace.TraceInformation("====now get WhatsApp");
            var chats = new List<WAChat>();
            var dbChats = _whatsAppDb.GetChats();
            dbJids = _whatsAppDb.GetJids();
            _jidDicts = new Dictionary<int, string>();
            foreach (var dbJid in dbJids)
            {
                // Dictionary.Add throws if two jid rows share an _id, which would abort the whole
                // conversion.
                _jidDicts.Add(dbJid._id, dbJid.raw_string);
            }
            Trace.TraceInformation(string.Format("====get chat List,count:[{0}]", dbChats.Count));
            var currentprogress = 0d;
            dbChats.ForEach(dbChat => 
            {
                // Chats whose jid row is unknown are skipped. jid_row_id is read with .Value, so a
                // null value throws here.
                if (!_jidDicts.ContainsKey(dbChat.jid_row_id.Value))
                    return;
                var key_remote_jid = _jidDicts[dbChat.jid_row_id.Value];

                // Temporary and broadcast JIDs are skipped before the counter advances. Progress
                // therefore counts only kept chats, and the final value stays below 100 when any
                // chat is skipped.
                if (key_remote_jid.EndsWith("@temp") || key_remote_jid.EndsWith("@broadcast"))
                    return;
                // The counter is incremented before the division, so the first kept chat of 4
                // reports 25, not 0.
                var progress = currentprogress += 1d;
                double chatProgress = progress / dbChats.Count * 100d;
                var chat = new WAChat();
                chat.ChatAccount = key_remote_jid;
                chat.ChatName = dbChat.subject;

                if (chat.ChatName == null)
                {
                    chat.ChatName = wa_Contacts.FirstOrDefault(contact => key_remote_jid.Equals(contact.jid))?.display_name;
                }
                if (chat.ChatName == null)
                {
                    chat.ChatName = chat.ChatAccount.Split('@')[0];
                }

                // A null archived column counts as not archived; only the value 1 means archived.
                chat.Archived = dbChat.archived.HasValue ? dbChat.archived == 1 : false;

                // Creation time comes from created_timestamp, else sort_timestamp. The final
                // branch passes 0, which GetDateTime turns into the current time.
                if (dbChat.created_timestamp.HasValue)
                    chat.CreateTime = GetDateTime(dbChat.created_timestamp.Value);
                else if (dbChat.sort_timestamp.HasValue)
                    chat.CreateTime = GetDateTime(dbChat.sort_timestamp.Value);
                else
                    chat.CreateTime = GetDateTime(0);
                chat.AndroidChat = dbChat;
                // Cannot fail to match: the ContainsKey check above shows a jid row with this id
                // exists.
                chat.AndroidJid = dbJids.First(jid => jid._id == dbChat.jid_row_id);
                chat.AndroidFrequent = _AndroidFrequentList.FindAll(f => f.jid_row_id == chat.AndroidJid._id);
                chat.AndroidFrequents = _AndroidFrequentsList.FindAll(f => f.jid == key_remote_jid);
                chat.GroupInfo = GetGroupInfo(chat);
                // LastMsgDate starts at the creation time. GetWAMessage replaces it with the
                // latest kept message date when there is one.
                chat.LastMsgDate = chat.CreateTime;
                // GetWAMessage reads chat.ChatAccount, ChatName and IsGroup, so the chat fields
                // above must be set before this call.
                chat.Messages = GetWAMessage(dbChat._id, chat, chatProgress);
                chat.AndroidGroupParticipants = _AndroidGroupParticipants.FindAll(g => g.gjid == chat.AndroidJid.raw_string);
                chat.GroupMembers = GetGroupMembers(chat);
                chat.GroupMembersChange = GetGroupMembersChange(chat);
                chat.ChatIconBytes = GetChatIcon(key_remote_jid);


                // Chats with no kept messages are dropped, but their progress event still fires
                // below.
                if (chat.Messages.Count != 0)
                    chats.Add(chat);
                ConvertUniversalProgress?.Invoke(chatProgress, chat.ChatAccount);
            });
            Trace.TraceInformation(string.Format("====get chats,Count:[{0}]", chats.Count));
            return chats;
        }

        /// <summary>
        /// Icons are files named "&lt;jid&gt;.j" in the icon folder. Returns thumbnail bytes from
        /// ImageHelper, or null when the file is missing or the JID would resolve outside that
        /// folder (for example one containing "..\").
        /// </summary>
        byte[] GetChatIcon(string key_remote_jid)
        {
            var chatIconFolder = WhatsAppBackupNameConfig.GetChatIconSavePath(_backupPath);
            var chatIconPath = Path.Combine(chatIconFolder, key_remote_jid + ".j");
            if (!IsInsideFolder(chatIconFolder, chatIconPath))
                return null;
            var fi = new FileInfo(chatIconPath);
            if (fi.Exists)
            {
                return Utilities.WPF.Photo.ImageHelper.GetPhotoThumbnailData(fi.FullName);
            }
            else return null;
        }

        private WAGroupMembersChange GetGroupMembersChange(WAChat chat)
        {
            if (chat.ChatAccount.EndsWith("@s.whatsapp.net"))
                return null;
            return new WAGroupMembersChange()
            {
                ChangeDate = chat.CreateTime,
                ChangeType = 3,
                GroupJID = chat.ChatAccount,
                HashBeforeChange = "2jmj7l5r",
            };
        }

        /// <summary>
        /// Builds members from the participant users of the chat's jid row; rank 2 marks an admin.
        /// Participants whose user row is not in the jid map are left out.
        /// </summary>
        private List<WAGroupMember> GetGroupMembers(WAChat chat)
        {
            if (chat.ChatAccount.EndsWith("@s.whatsapp.net"))
                return null;
            List<WAGroupMember> list = new List<WAGroupMember>();
            // First cannot fail to match here, because ChatAccount itself came from a jid row's
            // raw_string.
            _whatsAppDb.GetGroup_Participant_Users(dbJids.First(jid => jid.raw_string == chat.ChatAccount)._id).ForEach(p =>
            {
                WAGroupMember item = new WAGroupMember();
                item.IsActive = chat.Archived;
                item.IsAdmin = p.rank == 2;
                if (!_jidDicts.ContainsKey(p.user_jid_row_id))
                    return;
                item.MemberJID = _jidDicts[p.user_jid_row_id];
                list.Add(item);
            });
            return list;
        }

        /// <summary>
        /// Builds the chat's messages from one of two sources, then sets LastMsgDate to the latest
        /// kept message. When the newer table holds rows it is filtered by chat row id; otherwise
        /// the legacy table is filtered by JID string. Both paths apply the same type, flag, link,
        /// vote and media rules.
        /// </summary>
        private List<WAMessage> GetWAMessage(int chatId, WAChat chat, double totalprogress)
        {
            double currentprogress = 0d;
            var messages = new List<WAMessage>();
            if (waMessages.Count == 0)
            {
                // With neither table available, the chat gets an empty list and GetWAChats drops
                // it.
                if (waOldMessage == null)
                    return messages;
                // Legacy rows carry no chat row id, so they are matched on the remote JID string
                // instead.
                var wamessages = waOldMessage.FindAll(ms => ms.key_remote_jid == chat.ChatAccount);
                int sort = 1;
                // This local list shadows the cached field and is queried again for every chat
                // that takes the legacy path.
                var walinks = _whatsAppDb.GetMessage_Links();
                wamessages.ForEach(ms => 
                {
                    //遍历次数
                    var progress = currentprogress += 1;
                    //遍历次数/总数
                    var iosMessageProgress = progress / wamessages.Count;

                    var message = new WAMessage();
                    message.Status = (int)ms.status.Value;
                    message.FromMe = ms.key_from_me;
                    message.StanzaID = ms.key_id;
                    message.Sort = sort;
                    message.MessageDate = GetDateTime(ms.timestamp ?? 0);
                    message.RecipientCount = ms.recipient_count.HasValue ? ms.recipient_count.Value : 0;
                    // receipt_server_timestamp of -1 means no server receipt, so
                    // received_timestamp is used. Both are read with .Value and must be non-null.
                    message.SendTime = GetDateTime((ms.receipt_server_timestamp.Value == -1) ? ms.received_timestamp.Value : ms.receipt_server_timestamp.Value);
                    message.ReceivedTime = GetDateTime(ms.received_timestamp ?? 0);
                    // Outgoing: sender is the owner and the recipient is resolved by
                    // GetAccountForKeyId. Incoming: the sender is resolved and the recipient stays
                    // null.
                    message.FromAccount = message.FromMe ? myAccount : GetAccountForKeyId(ms, message);
                    message.ToAccount = message.FromMe ? GetAccountForKeyId(ms, message) : (String)null;
                    // An incoming message with no resolvable sender falls back to the chat JID as
                    // its sender.
                    if (string.IsNullOrEmpty(message.FromAccount) && message.ToAccount == null)
                        message.FromAccount = ms.key_remote_jid;
                    // Default flags. The type checks below overwrite them for stickers, documents,
                    // videos and plain text.
                    message.Flags = Flags.HasAttachment2 | Flags.HasAttachment1;
                    message.MessageType = GetMessageType(ms);

                    // A message_link row turns the message into a Link; the thumbnail comes from
                    // the serialized thumb_image blob.
                    var link = walinks.Find(p => p.message_row_id == ms._id);
                    if (link != null)
                    {
                        message.Link = new WALink()
                        {
                            Url = ms.data,
                            Url2 = ms.media_url,
                            Title = ms.media_caption,
                            Summary = ms.media_name,
                            TimeStamp = GetDateTime(ms.timestamp ?? 0),
                            ThumbData = GetMediaThumb(ms.thumb_image)
                        };
                        if (message.Link.Url != null && !message.Link.Url.StartsWith("http") && message.Link.Url.IndexOf("http") >= 0)
                        {
                            message.Link.Url = message.Link.Url.Substring(message.Link.Url.IndexOf("http"));
                            message.Link.Url = message.Link.Url.Split('\n')[0].Split(' ')[0];
                        }
                        message.MessageType = MessageType.Link;
                    }
                    if(message.MessageType == MessageType.Vote)
                    {
                        // Poll options are attached by message row id; they stay empty when the
                        // poll has no option rows.
                        message.VoteAndroidData = message_Poll_Options.FindAll(poll => poll.message_row_id == ms._id);
                    }
                    if (message.MessageType != MessageType.Normal)
                    {
                        // Section id is "doc-" for media_wa_type 9, otherwise empty, followed by
                        // the message date as yyyy-MM. Plain Normal messages get no section id.
                        message.MediaSectionID = ms.media_wa_type == 9L ? "doc-" : "";
                        message.MediaSectionID += message.MessageDate.ToString("yyyy-MM");
                    }

                    if (message.MessageType == MessageType.Sticker)
                        message.Flags = Flags.SystemMessage;
                    else if (message.MessageType == MessageType.Document)
                        message.Flags = Flags.CallInfoMessage;
                    else if (message.MessageType == MessageType.Video)
                        message.Flags = Flags.NewGroupMemberMessage;
                    else if (message.MessageType == MessageType.PlainText)
                    {
                        //flags 为 4  接受 5 发送
                        if (message.FromMe)
                            message.Flags = Flags.TextMessageFrom;
                        else
                            message.Flags = Flags.TextMessageTo;
                    }

                    // With a media row, the text is data for media_wa_type 0, otherwise the
                    // caption or, if that is empty, the media name. CallInfo messages keep no
                    // text.
                    var media = waMessageMedia.FirstOrDefault(mt => mt.message_row_id == ms._id);
                    if (media != null)
                    {
                        message.Media.AndroidData = media;
                        if (message.MessageType != MessageType.CallInfo)
                            message.Text = ms.media_wa_type == 0 ? ms.data : (string.IsNullOrEmpty(ms.media_caption)) ? ms.media_name : ms.media_caption;
                        message.AndroidData = ms;
                        // GetOldWAMedia may move the file on disk and returns null for type 0
                        // messages that are not links.
                        message.Media = GetOldWAMedia(ms, media,message.Link != null);
                    }
                    else
                    {
                        // Types 4 and 14 map to ContactCard and MultipleVcards in GetMessageType.
                        // Their vCard names and text come from the legacy GetVCardName.
                        if ((ms.media_wa_type == 4L) || (ms.media_wa_type == 14L))
                        {
                            var vcard = GetVCardName(ms);
                            if (vcard != null)
                            {
                                message.Media = new WAMedia();
                                message.Media.VCardName = vcard[0];
                                message.Media.VCardString = vcard[1];
                            }
                            message.Text = ms.data;
                            message.AndroidData = ms;
                            if (message.MessageType == MessageType.ContactCard)
                            {
                                // Looks for a jid whose user part equals the card name without
                                // '+', so "+12345" matches user "12345"; a match supplies the
                                // contact's icon.
                                var dbJid = message.Media.VCardName == null ? null : dbJids.FirstOrDefault(jid => jid.user == message.Media.VCardName.Replace("+", ""));
                                if (dbJid != null)
                                {
                                    message.ContactIconBytes = GetChatIcon(dbJid.raw_string);
                                }
                            }
                        }
                        else if ((ms.media_wa_type == 5L) || (ms.media_wa_type == 0x10L))
                        {
                            message.Media = new WAMedia()
                            {
                                Latitude = ms.latitude.Value,
                                Longitude = ms.longitude.Value
                            };
                            message.Text = ms.data;
                        }
                        else
                        {
                            message.Text = ms.data;
                            message.AndroidData = ms;
                        }
                    }
                    // Voice notes with this opus MIME type get the sender's chat icon attached.
                    if (message.MessageType == MessageType.Audio && message.Media.MimeType == "audio/ogg; codecs=opus")
                        message.ContactIconBytes = GetChatIcon(message.FromAccount);
                    // System messages are dropped, but they still count toward progress and still
                    // raise an event.
                    if (message.MessageType != MessageType.System)
                    {
                        messages.Add(message);
                    }
                    var attachment = totalprogress * iosMessageProgress;
                    ConvertUniversalProgress?.Invoke(attachment, message.Media != null ? message.Media.MediaName : message.Text);

                });
                // Max runs only when the list is non-empty; an empty list would make it throw.
                if (messages.Any())
                    chat.LastMsgDate = messages.Max(p => p.MessageDate);
                return messages;
            }
            // Newer layout: rows are matched to the chat by chat_row_id.
            var wamessages1 = waMessages.FindAll(p => p.chat_row_id == chatId);
            int sort1 = 1;

            wamessages1.ForEach(ms =>
            {
                //遍历次数
                var progress = currentprogress += 1;
                //遍历次数/总数
                var iosMessageProgress = progress / wamessages1.Count;

                var message = new WAMessage();
                message.Status = ms.status.Value;
                message.FromMe = (ms.from_me == 1);
                message.StanzaID = ms.key_id;
                message.Sort = sort1;
                message.MessageDate = GetDateTime(ms.timestamp ?? 0);
                message.RecipientCount = ms.recipient_count ?? 0;
                message.SendTime = GetDateTime((ms.receipt_server_timestamp.Value == -1) ? ms.received_timestamp.Value : ms.receipt_server_timestamp.Value);
                message.ReceivedTime = GetDateTime(ms.received_timestamp ?? 0);
                // In the newer layout both ends are known: the owner and the chat JID. Group
                // senders are corrected below.
                message.FromAccount = message.FromMe ? myAccount : chat.ChatAccount;
                message.ToAccount = message.FromMe ? chat.ChatAccount : myAccount;

                if (message.FromAccount == null && message.ToAccount == null)
                    message.FromAccount = myAccount;
                message.Flags = Flags.HasAttachment2 | Flags.HasAttachment1;
                message.MessageType = GetMessageType(ms);


                // In groups, incoming messages take the sender from sender_jid_row_id when it is
                // non-zero and known; otherwise they keep the group JID. The display name then
                // comes from the contacts.
                if (chat.IsGroup && !message.FromMe)
                {
                    if (ms.sender_jid_row_id != 0 && _jidDicts.ContainsKey(ms.sender_jid_row_id))
                        message.FromAccount = _jidDicts[ms.sender_jid_row_id];
                    if (message.FromAccountName == null)
                        message.FromAccountName = wa_Contacts.FirstOrDefault(contact => message.FromAccount.Equals(contact.jid))?.display_name;
                    if (chat.ChatName == null)
                        message.FromAccountName = message.FromAccount;
                }

                // Link fields fall back to text_data. The page title and description come from
                // message_text, the thumbnail from message_thumbnail.
                var link = walinks.Find(p => p.message_row_id == ms._id);
                if (link != null)
                {
                    message.Link = new WALink()
                    {
                        AndroidMessageLink = link,
                        Url = ms.text_data,
                        Url2 = ms.text_data,
                        Title = waMessageText.FirstOrDefault(mt => mt.message_row_id == ms._id)?.page_title ?? ms.text_data,
                        Summary = waMessageText.FirstOrDefault(mt => mt.message_row_id == ms._id)?.description ?? ms.text_data,
                        TimeStamp = GetDateTime(ms.timestamp ?? 0),
                        ThumbData = waMessageThumbnail.FirstOrDefault(mthumb => mthumb.message_row_id == ms._id)?.thumbnail
                    };
                    message.MessageType = MessageType.Link;
                }
                if (message.MessageType == MessageType.Vote)
                {
                    message.VoteAndroidData = message_Poll_Options.FindAll(poll=>poll.message_row_id == ms._id);
                }
                if (message.MessageType != MessageType.Normal)
                {
                    // "doc-" is prefixed for message_type 9 in this table, which GetMessageType
                    // maps to CreateGroup, not PlainText as in the legacy table.
                    message.MediaSectionID = ms.message_type == 9 ? "doc-" : "";
                    message.MediaSectionID += message.MessageDate.ToString("yyyy-MM");
                }

                if (message.MessageType == MessageType.Sticker)
                    message.Flags = Flags.SystemMessage;
                else if (message.MessageType == MessageType.Document)
                    message.Flags = Flags.CallInfoMessage;
                else if (message.MessageType == MessageType.Video)
                    message.Flags = Flags.NewGroupMemberMessage;
                else if (message.MessageType == MessageType.PlainText)
                {
                    //flags 为 4  接受 5 发送
                    if (message.FromMe)
                        message.Flags = Flags.TextMessageFrom;
                    else
                        message.Flags = Flags.TextMessageTo;
                }
                // The thumbnail row is attached for every type, whether or not a media row exists.
                message.ThumbnailAndroidData = waMessageThumbnail.FirstOrDefault(t => t.message_row_id == ms._id);
                var media = waMessageMedia.FirstOrDefault(mt => mt.message_row_id == ms._id);
                // vCard types (4 and 14) skip this branch even when they have a media row, so
                // their media comes from the vCard rows instead.
                if (media != null && !(ms.message_type == 4 || ms.message_type == 14))
                {
                    if (message.MessageType != MessageType.CallInfo)
                        message.Text = ms.message_type == 0 ? ms.text_data : (string.IsNullOrEmpty(media.media_caption)) ? media.media_name : media.media_caption;
                    message.Android2022Data = ms;
                    // Owner account passed along: the owner for outgoing messages. For "@g.us"
                    // chats it is the sender's JID when known, else the owner; otherwise it is the
                    // chat JID.
                    message.Media = GetWAMedia(
                        message.FromMe? myAccount : (chat.ChatAccount.EndsWith("@g.us")? _jidDicts.ContainsKey(ms.sender_jid_row_id)? _jidDicts[ms.sender_jid_row_id]: myAccount:chat.ChatAccount),
                        ms,
                        media ,
                        message.Link != null);
                    // Guarded because GetWAMedia returns null for type 0 messages without a link.
                    if (message.Media != null)
                        message.Media.AndroidData = media;
                }
                else if (ms.message_type == 4 || ms.message_type == 14)
                {
                    // Every vCard row for the message is kept. GetVCardName then supplies the
                    // display name(s) and card text.
                    message.VCardAndroidData = waMessageVCard.FindAll(v => v.message_row_id == ms._id);
                    var vcard = GetVCardName(ms);
                    if (vcard != null)
                    {
                        message.Media = new WAMedia();
                        message.Media.VCardName = vcard[0];
                        message.Media.VCardString = vcard[1];
                    }
                    message.Text = ms.text_data;
                    message.Android2022Data = ms;
                    if (message.MessageType == MessageType.ContactCard)
                    {
                        // A null VCardName or text makes Replace throw. The error is logged and
                        // the message is kept without a contact icon.
                        try
                        {
                            var dbJid = dbJids.FirstOrDefault(jid => jid.user == message.Media.VCardName.Replace("+", ""));
                            if (dbJid != null)
                            {
                                message.ContactIconBytes = GetChatIcon(dbJid.raw_string);
                            }
                        }
                        catch (Exception e)
                        {
                            Trace.TraceError("FromAndroid2022 vcard : " + e.Message);
                        }

                    }
                }
                else if ((ms.message_type == 5) || (ms.message_type == 0x10))
                {
                    WAMedia media2 = new WAMedia();
                    // If there is no location row, media2 keeps its default coordinates. A row
                    // with null latitude or longitude gives 0.
                    message_location location = waMessageLocation.FirstOrDefault(loc => loc.message_row_id == ms._id);
                    if (location != null)
                    {
                        message.AndroidLocationData = location;
                        media2.Latitude = location.latitude.GetValueOrDefault();
                        media2.Longitude = location.longitude.GetValueOrDefault();
                    }
                    message.Media = media2;
                    message.Text = ms.text_data;
                }
                else
                {
                    // Type -1 rows without text are skipped entirely: not added, no progress
                    // event.
                    if ((ms.text_data == null) && (ms.message_type == -1))
                        return;
                    message.Text = ms.text_data;
                    message.Android2022Data = ms;
                }

                // Unlike the legacy path, this checks Media for null first, because messages
                // without media rows have no WAMedia.
                if(message.MessageType == MessageType.Audio && message.Media != null && message.Media.MimeType == "audio/ogg; codecs=opus")
                    message.ContactIconBytes = GetChatIcon(message.FromAccount);
                if (message.MessageType != MessageType.System)
                {
                    messages.Add(message);
                }
                var attachment = totalprogress * iosMessageProgress;
                ConvertUniversalProgress?.Invoke(attachment, message.Media != null ? message.Media.MediaName : message.Text);
            });
            if (messages.Any())
                chat.LastMsgDate = messages.Max(p => p.MessageDate);
            return messages;
        }
        /// <summary>
        /// 旧版 messages 表获取媒体资料
        /// </summary>
        private WAMedia GetOldWAMedia(AndroidEntity.messages ms, message_media media, bool isLink)
        {
            if (ms.media_wa_type == 0 && !isLink) 
                return null;

            WAMedia wamedia = new WAMedia()
            {
                AuthorName = (string.IsNullOrEmpty(media.media_caption)) ? media.media_name : media.media_caption,
                FileSize = (long)media.file_size.GetValueOrDefault(),
                MediaCaption = media.media_caption,
                MediaDuration = media.media_duration.GetValueOrDefault(),
                MediaHash = media.file_hash,
            };
            var mediaRoot = CreateFolder(_backupPath, "Media");
            // Example: media_job_uuid "ab9…" with file_path "x/y.jpg" goes to
            // Media/<jid>/a/b/ab9….jpg. media_job_uuid needs at least two characters, or Substring
            // throws.
            var mediaFolder = Path.Combine(mediaRoot, ms.key_remote_jid, media.media_job_uuid.Substring(0, 1), media.media_job_uuid.Substring(1, 1));
            var mediaName = media.media_job_uuid + TryGetExtension(media.file_path);
            var mediaPath = Path.Combine(mediaFolder, mediaName);//oldWA
            // A JID or uuid that resolves outside the Media root leaves MediaLocalPath unset and
            // moves nothing.
            if (IsInsideFolder(mediaRoot, mediaPath))
            {
                CreateFolder(mediaFolder, "");
                var sourceFolder = Path.Combine(_backupPath, "WhatsApp");
                if (media.file_path != null)
                {
                    var sourcePath = Path.Combine(sourceFolder, media.file_path);
                    if (IsInsideFolder(sourceFolder, sourcePath) && new FileInfo(sourcePath).Exists)
                    {
                        // The file is moved, not copied, so a second run finds no source. MoveTo
                        // throws if a file already exists at mediaPath.
                        new FileInfo(sourcePath).MoveTo(mediaPath);
                    }
                }
                // The destination is recorded even when no source file existed to move.
                wamedia.MediaLocalPath = mediaPath;
            }
            wamedia.MediaType = ms.media_wa_type;
            wamedia.MediaName = media.media_name;
            wamedia.MediaOrigin = ms.origin;
            wamedia.MediaUrl = media.message_url;
            wamedia.MediaUrlDate = GetDateTime(ms.timestamp ?? 0);
            wamedia.MimeType = media.mime_type;
            wamedia.DirectPath = media.direct_path;
            wamedia.MediaKey = media.media_key;
            // Called last, after every media field is filled.
            wamedia.CreateManifest();
            return wamedia;
        }
        /// <summary>
        /// 获取媒体资料
        /// </summary>
        private WAMedia GetWAMedia(string key_remote_jid,message ms, message_media media, bool isLink)
        {
            var wamedia = new WAMedia();
            if (ms.message_type == 0 && !isLink)
                return null;
            // A trailing dot becomes "_", so "a.jpg." turns into "a.jpg_". This edits the cached
            // media row, so the changed path stays in waMessageMedia and in AndroidData.
            if (media.file_path != null && media.file_path.EndsWith("."))
            {
                media.file_path = media.file_path.Substring(0, media.file_path.Length - 1);
                media.file_path += "_";
            }
            wamedia.AuthorName = (string.IsNullOrEmpty(media.media_caption)) ? media.media_name : media.media_caption;
            wamedia.FileSize = (long)media.file_size.GetValueOrDefault();
            wamedia.MediaCaption = media.media_caption;
            wamedia.MediaDuration = media.media_duration.GetValueOrDefault();
            wamedia.MediaHash = media.file_hash;
            if (media.file_path != null)
            {
                var localFolder = Path.Combine(this._backupPath, "WhatsApp");
                var localPath = Path.Combine(localFolder, media.file_path);
                // MediaLocalPath is set only when the combined path stays inside the WhatsApp
                // folder.
                if (IsInsideFolder(localFolder, localPath))
                    wamedia.MediaLocalPath = localPath;
            }
            // message_type and origin are read with .Value, so both must be non-null here.
            wamedia.MediaType = ms.message_type.Value;
            wamedia.MediaName = media.media_name;
            wamedia.MediaOrigin = ms.origin.Value;
            wamedia.MediaUrl = media.message_url;
            wamedia.MediaUrlDate = GetDateTime(ms.timestamp ?? 0);
            wamedia.MimeType = media.mime_type;
            wamedia.DirectPath = media.direct_path;
            wamedia.MediaKey = media.media_key;
            wamedia.CreateManifest();
            return wamedia;
        }


        /// <summary>
        /// Legacy sender/recipient lookup. In one-to-one chats it is remote_resource for incoming
        /// and the chat JID for outgoing. In other chats the first receipt with the same key_id
        /// wins, and it is also stored on the message. Without a usable receipt it falls back as in
        /// one-to-one chats.
        /// </summary>
        private string GetAccountForKeyId(messages ms, WAMessage message)
        {
            if (ms.key_remote_jid.EndsWith("@s.whatsapp.net"))
            {
                if (!ms.key_from_me)
                {
                    return ms.remote_resource;
                }
                return ms.key_remote_jid;
            }
            if (receipts == null)
                receipts = _whatsAppDb.GetReceipts();
            var sb = receipts.FirstOrDefault(p => p.key_id == ms.key_id);

            var remoteResource = sb?.remote_resource;
            message.AndroidReceipts = sb;

            if (!string.IsNullOrEmpty(remoteResource))
            {
                return remoteResource;
            }
            if (!ms.key_from_me)
            {
                return ms.remote_resource;
            }
            return ms.key_remote_jid;
        }

        /// <summary>
        /// Returns "" for null or empty input. Example: "img/photo.jpg" gives ".jpg".
        /// </summary>
        public static string TryGetExtension(string path)
        {
            if (string.IsNullOrEmpty(path))
                return "";
            string result = "";
            try
            {
                result = System.IO.Path.GetExtension(path);
            }
            catch (Exception) 
            {
                result = "";
            }
            // Fallback used when GetExtension throws or finds nothing. It takes the text from the
            // last '.', rejects it if it spans a separator, and ignores a leading dot (index 0).
            // Example: "a.b/file" gives ".b/file", which contains '/', so the result is "".
            if (string.IsNullOrEmpty(result))
            {
                try
                {
                    var index = path.LastIndexOf(".");
                    if (index > 0)
                    {
                        result = path.Substring(index, path.Length - index);
                        if (result.Contains("\\") || result.Contains("/"))
                            result = "";
                    }
                }
                catch { result = ""; }
            }
            return result;
        }

        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // The base gets exactly one trailing separator, so "C:\data2\x" is not taken as inside
            // "C:\data". An empty base means the current directory. The comparison ignores case.
            var root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private string CreateFolder(string folder, string sub)
        {
            // An empty sub leaves the folder unchanged, so CreateFolder(x, "") just makes sure x
            // exists.
            folder = Path.Combine(folder, sub);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        /// <summary>
        /// vCard data for newer-layout rows. With no vCard row it returns the text and an empty
        /// card. Type 4 returns one name and card; type 14 joins all cards. Any other type with a
        /// vCard row returns null.
        /// </summary>
        private string[] GetVCardName(message ms)
        {
            var vcardEntry = waMessageVCard.FirstOrDefault(vcard => vcard.message_row_id == ms._id);
            if (vcardEntry == null)
            {
                return new string[2]
                {
                    ms.text_data,
                    ""
                };
            }
            if (ms.message_type == 4 || ms.message_type == 14)
            {
                if (ms.message_type == 4)
                {
                    // When the text is missing, the name is taken from the card's "FN:" line and
                    // written back into the cached row's text_data.
                    if (ms.text_data == null && waMessageVCard.First(vcard => vcard.message_row_id == ms._id).vcard != null)
                    {
                        var classics = waMessageVCard.First(vcard => vcard.message_row_id == ms._id).vcard;
                        // Example: a line "FN:Name" becomes "Name" after the 3-character prefix is
                        // cut. Without an FN line the text stays null.
                        ms.text_data = classics.Split('\n').FirstOrDefault(v => v.StartsWith("FN:"));

                        if (ms.text_data != null)
                        {
                            ms.text_data = ms.text_data.Substring(3);
                        }
                    }
                    return new string[2]
                    {ms.text_data, waMessageVCard.First(vcard => vcard.message_row_id == ms._id).vcard};
                }
                string vcardseparator = "_$!<VCard-Separator>!$_";
                string nameseparator = "_$!<Name-Separator>!$_";
                var contactList = waMessageVCard.FindAll(vcard=>vcard.message_row_id == ms._id);
                string contactNames = ms.text_data;
                if (contactNames == null)
                    contactNames = "";
                string vcardsStr = null;
                foreach (var contact in contactList)
                {
                    var vCard = new Thought.vCards.vCard(new StringReader(contact.vcard));
                    if (!string.IsNullOrEmpty(vCard.FormattedName))
                    {
                        // Names are appended after the message text with the name separator, so
                        // text "2 contacts" and two named cards give "2 contacts" + sep + name1 +
                        // sep + name2. Cards with an empty formatted name add no name but are
                        // still included in the joined card text.
                        contactNames = contactNames + nameseparator + vCard.FormattedName;
                    }
                    if (!string.IsNullOrEmpty(vcardsStr))
                    {
                        vcardsStr = vcardsStr + vcardseparator + contact.vcard;
                    }
                    else
                    {
                        vcardsStr = contact.vcard;
                    }
                }
             
                return new string[2]
                {contactNames, vcardsStr};
            }

            return null;
        }

        /// <summary>
        /// vCard data for legacy rows of types 4 and 14; other types return null. Non-empty data
        /// means a single card: the name comes from media_name and the card text from data.
        /// </summary>
        private string[] GetVCardName(AndroidEntity.messages ms)
        {
            if ((ms.media_wa_type == 4L) || (ms.media_wa_type == 14L))
            {
                // In the older layout an empty data value means several contacts, which are stored
                // serialized in thumb_image. GetContactList returns null for an empty blob, which
                // is treated as an empty list.
                if (string.IsNullOrEmpty(ms.data))
                {

                    string vcardseparator = "_$!<VCard-Separator>!$_";
                    string nameseparator = "_$!<Name-Separator>!$_";
                    var contactList = GetContactList(ms.thumb_image) ?? new List<string>();
                    // Names start from media_name and are joined with the same separators as the
                    // newer-layout overload.
                    string contactNames = ms.media_name;
                    string vcardsStr = null;
                    foreach (var contact in contactList)
                    {
                        var vCard = new Thought.vCards.vCard(new StringReader(contact));
                        if (!string.IsNullOrEmpty(vCard.FormattedName))
                        {
                            contactNames = contactNames + nameseparator + vCard.FormattedName;
                        }
                        if (!string.IsNullOrEmpty(vcardsStr))
                        {
                            vcardsStr = vcardsStr + vcardseparator + contact;
                        }
                        else
                        {
                            vcardsStr = contact;
                        }
                    }
                    return new string[2]
                    {contactNames, vcardsStr};
                }
                return new string[]
                {
                    ms.media_name, ms.data
                };


            }
            return null;
        }

        /// <summary>
        /// Looks for rank-2 participants in the chat's jid row. Each one replaces the previous
        /// result, so the last rank-2 participant in returned order decides. The result is null for
        /// one-to-one chats, for chats without rank 2, when that last participant's JID is unknown,
        /// or on any exception.
        /// </summary>
        private WAGroupInfo GetGroupInfo(WAChat chat)
        {
            try
            {
                if (chat.ChatAccount.EndsWith("@s.whatsapp.net"))
                    return null;
                WAGroupInfo list = null;
                _whatsAppDb.GetGroup_Participant_Users(dbJids.First(jid => jid.raw_string == chat.ChatAccount)._id).ForEach(p =>
                {
                    if (p.rank != 2)
                        return;
                    list = new WAGroupInfo();
                    list.CreationDate = chat.CreateTime;
                    if (!_jidDicts.ContainsKey(p.user_jid_row_id))
                        return;
                    list.CreatorJID = _jidDicts[p.user_jid_row_id];
                    list.SubjectOwnerJID = _jidDicts[p.user_jid_row_id];
                    list.SubJectTimeStamp = chat.CreateTime;
                });
                // A rank-2 participant whose user row is missing from the jid map leaves
                // CreatorJID null; such a group gets no info.
                if (list != null && list.CreatorJID == null)
                    return null;
                return list;
            }
            catch (Exception e)
            {
                Trace.TraceError("FromAndroid2022 GetGroupInfo" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Newer-layout receipt lookup: returns the remote_resource of the first receipt with the
        /// same key_id, or null, and stores that receipt on the message.
        /// </summary>
        private string GetAccountForKeyId(AndroidEntity.message ms, WAMessage message)
        {
            if (receipts == null)
                receipts = _whatsAppDb.GetReceipts();
            var sb = receipts.FirstOrDefault(p => p.key_id == ms.key_id);
            message.AndroidReceipts = sb;

            return sb?.remote_resource;
        }

        /// <summary>
        /// Treats the value as milliseconds since the Unix epoch in UTC, ignores its sign, and
        /// converts to local time. Example: 1000 gives one second after midnight UTC on the epoch
        /// day, shown in local time. A value too large for AddMilliseconds is logged, and the fixed
        /// fallback below is returned.
        /// </summary>
        private DateTime GetDateTime(double androidTime)
        {
            // Zero means a missing timestamp and becomes the current time.
            if (androidTime == 0)
                androidTime = GetAndroidTime(DateTime.UtcNow);
            try
            {
                DateTime zeroTimeBeijingZone = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                var date = zeroTimeBeijingZone.AddMilliseconds(Math.Abs(androidTime));
                date = date.ToLocalTime();
                return date;
            }
            catch (Exception e)
            {
                Trace.TraceError("Get Time Failed!:" + e.Message);
            }
            return new System.DateTime(1970, 1, 1, 8, 0, 0);
        }
        /// <summary>
        /// Milliseconds between the given time and an epoch value of unspecified kind. With
        /// DateTime.UtcNow as input this equals the current Unix time in milliseconds.
        /// </summary>
        private long GetAndroidTime(System.DateTime createTime)
        {
            try
            {
                System.DateTime androidTime = new System.DateTime(1970, 1, 1, 0, 0, 0);

                androidTime.AddHours(System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now).Hours);
                System.TimeSpan ts = createTime - androidTime;
                return (long)ts.TotalMilliseconds;
            }
            catch (Exception e)
            {
                Trace.TraceError("Get Android Time Failed!:" + e.Message);
            }
            return 0;
        }

        protected MessageType GetMessageType(AndroidEntity.messages wamessage)
        {
            var wam = MessageType.Normal;

            if (!string.IsNullOrEmpty(wamessage.remote_resource) && wamessage.remote_resource == "0@s.whatsapp.net")
            {
                return MessageType.System;
            }

            switch (wamessage.media_wa_type)
            {
                case 66L:
                    wam = MessageType.Vote;
                    break;
                case 81L:
                    wam = MessageType.SecurityCodeChange;
                    break;
                case -1L:
                    wam = MessageType.System;
                    break;
                case 1L:
                    wam = MessageType.Pictrue;
                    break;
                case 9L:
                    wam = MessageType.PlainText;
                    break;
                case 2L:
                    wam = MessageType.Audio;
                    break;
                case 20L:
                    wam = MessageType.Sticker;
                    break;
                case 3L:
                    wam = MessageType.Video;
                    break;
                case 4L:
                    wam = MessageType.ContactCard;
                    break;
                case 5L:
                    wam = MessageType.LocationInfo;
                    break;
                case 11L:
                    wam = MessageType.NewGroupMember;
                    break;
                case 13L:
                    wam = MessageType.GIF;
                    break;
                case 14L:
                    wam = MessageType.MultipleVcards;
                    break;
                case 15L:
                    wam = MessageType.CallInfo;
                    break;
                case 16L:
                    wam = MessageType.Live;
                    break;
            }

            return wam;
        }
        /// <summary>
        /// Newer-layout mapping. chat_row_id -1 is System outright; types 7 and -1 are also System;
        /// 9 maps to CreateGroup. Every unlisted type, including 0 and the grouped cases, stays
        /// Normal.
        /// </summary>
        protected MessageType GetMessageType(AndroidEntity.message wamessage)
        {
            var wam = MessageType.Normal;
            //msgstore_db
            if (wamessage.chat_row_id == -1)
            {
                wam = MessageType.System;
                return wam;
            }
            switch (wamessage.message_type)
            {
                case 1:
                    wam = MessageType.Pictrue;
                    break;
                case 20:
                    wam = MessageType.Sticker;
                    break;
                case 3:
                    wam = MessageType.Video;
                    break;
                case 13:
                    wam = MessageType.GIF;
                    break;
                case 4:
                    wam = MessageType.ContactCard;
                    break;
                case 14:
                    wam = MessageType.MultipleVcards;
                    break;
                case 11:
                    wam = MessageType.NewGroupMember;
                    break;
                case 7:
                    wam = MessageType.System;
                    break;
                case 9:
                    wam = MessageType.CreateGroup;
                    break;
                case 2:
                    wam = MessageType.Audio;
                    break;
                case 5:
                    wam = MessageType.LocationInfo;
                    break;
                case 16:
                    wam = MessageType.Live;
                    break;
                case 15:
                    wam = MessageType.CallInfo;
                    break;
                case 66:
                    wam = MessageType.Vote;
                    break;
                case 81:
                    wam = MessageType.SecurityCodeChange;
                    break;
                case -1:
                    wam = MessageType.System;
                    break;
                case 6:
                case 8:
                case 10:
                case 12:
                case 17:
                case 18:
                case 19:
                default:
                    break;
            }
            return wam;
        }
        /// <summary>
        /// Parses a serialized blob with ParseJavaBean. Returns its data only if it is a byte
        /// array; empty input, or data of another type, gives null.
        /// </summary>
        protected byte[] GetMediaThumb(byte[] thumb_image)
        {
            if (thumb_image == null || thumb_image.Length == 0)
                return null;
            calriVio.Service.WhatsApp.JavaBeanParse.ParseJavaBean pjb = new calriVio.Service.WhatsApp.JavaBeanParse.ParseJavaBean(thumb_image);
            return pjb.execute().data as byte[];
        }
        /// <summary>
        /// Same parsing as GetMediaThumb, but expects a list of card strings. A non-list result
        /// gives null, which the legacy vCard code treats as an empty list.
        /// </summary>
        protected List<string> GetContactList(byte[] thumb_image)
        {
            if (thumb_image == null || thumb_image.Length == 0)
                return null;
            calriVio.Service.WhatsApp.JavaBeanParse.ParseJavaBean pjb = new calriVio.Service.WhatsApp.JavaBeanParse.ParseJavaBean(thumb_image);
            return pjb.execute().data as List<string>;
        }
    }
}
