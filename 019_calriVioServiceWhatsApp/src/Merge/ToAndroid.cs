/*
 * Writes WhatsApp chats, or call log rows, into an Android-format msgstore.db inside a target
 * folder, and copies chat attachments under that folder's Media tree. The constructor used decides
 * which source list is set. InsertDb and CopyAttachments read the chat list, InsertCallDb reads
 * the call list, and the other list stays null. Both insert methods clear triggers inside one
 * transaction, insert rows, then recreate triggers, commit and checkpoint. Android data already
 * carried by a source object is reused; otherwise rows are built from its portable fields, and
 * some blobs are fetched from the HTTP helper at the stored address. CopyAttachments strips a
 * storage prefix from AndroidToAndroidPath in place, and InsertDb writes that field into
 * file_path, so the stored path depends on which runs first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Core.AndroidSupport.Communicate.WhatsApp;
using Project.DB.WhatsApp;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Project.DB.WhatsApp.Model;
using AndroidEntity = Project.DB.WhatsApp.AndroidEntity;
using AndroidWhatsApp = Project.DB.WhatsApp.AndroidWhatsAppDb;
using Project.DB.WhatsApp.AndroidEntity;
using Utilities;
using Core.AndroidSupport.Communicate.WhatsApp.entity;

namespace calriVio.Service.WhatsApp.Merge
{
    public class ToAndroid{
        /// <summary>
        /// Raised during InsertDb with a progress value and a label, which is the media name, the
        /// message text or the chat account. Values are scaled so the last chat reaches 40.
        /// </summary>
        public event Action<double, string> TransferProgress;
        private List<WAChat> _sourceData;
        private List<call_log> _sourceCallData;
        /// <summary>
        /// Opened on msgstore.db in the target folder when the object is built, and shared by every
        /// insert method.
        /// </summary>
        private AndroidWhatsApp _whatsAppDb;
        private string _targetPath;
        /// <summary>
        /// Passed to each new HttpWhatsApp, which turns media and contact data into the byte arrays
        /// stored in message rows.
        /// </summary>
        private string _ipAndPort;
        /// <summary>
        /// Chat-mode constructor: only _sourceData is set, so InsertCallDb would hit a null
        /// _sourceCallData.
        /// </summary>
        public ToAndroid(List<WAChat> sourceData, string ipAndPort, string targetPath)
        {
            _sourceData = sourceData;
            _ipAndPort = ipAndPort;
            _targetPath = targetPath;
            // A path ending in "\\" gets "msgstore.db" appended. Any other path gets "\\msgstore.db"
            // appended.
            var savePath = Path.Combine(_targetPath.EndsWith("\\") ? _targetPath + "msgstore.db" : _targetPath + "\\msgstore.db");
            _whatsAppDb = new AndroidWhatsApp(savePath);
        }
        /// <summary>
        /// Call-mode constructor: _sourceData stays null, so InsertDb and CopyAttachments cannot be
        /// used with this instance.
        /// </summary>
        public ToAndroid(List<call_log> sourceData, string ipAndPort, string targetPath)
        {
            _sourceCallData = sourceData;
            _ipAndPort = ipAndPort;
            _targetPath = targetPath;
            var savePath = Path.Combine(_targetPath.EndsWith("\\") ? _targetPath + "msgstore.db" : _targetPath + "\\msgstore.db");
            _whatsAppDb = new AndroidWhatsApp(savePath);
        }

        /// <summary>
        /// Insert
        /// </summary>
        /// <returns></returns>
        public bool InsertDb()
        {
            // ClearTrigger and CreateTrigger bracket every insert inside the transaction. If any
            // insert throws, the method exits before CreateTrigger and CommitTran run.
            _whatsAppDb.BeginTran();
            _whatsAppDb.ClearTrigger();
            // Counts chats processed so far. For the chat at index k (1-based) of n, totalprogress
            // is k/n*40. For example, the 2nd of 4 chats gives 20.
            var currentprogress = 0.0;
            _sourceData.ForEach(p =>
            {
                currentprogress++;
                var totalprogress = currentprogress / _sourceData.Count * 40;
                //1 jid
                jid ijid = null;
                // A jid taken from Android source data is inserted unchanged. Otherwise it is
                // rebuilt from ChatAccount.
                if (p.AndroidJid != null)
                {
                    ijid = p.AndroidJid;
                }
                else
                {
                    ijid = new jid();
                    ijid.user = p.ChatAccount.Split('@')[0];
                    ijid.server = p.ChatAccount.Split('@')[1];
                    ijid.agent = 0;
                    ijid.device = 0;
                    ijid.type = p.GroupInfo == null ? 0 : 1;
                    ijid.raw_string = p.ChatAccount;
                }
                // The returned row id belongs to this database and is what the chat row must
                // reference.
                var jid_row_id = _whatsAppDb.InsertJid(ijid);

                //2 chat
                AndroidEntity.chat chat = null;
                if (p.AndroidChat != null)
                {
                    // A reused chat row still gets its jid_row_id overwritten, so it points at the
                    // jid row just inserted rather than one from its source database.
                    chat = p.AndroidChat;
                    chat.jid_row_id = jid_row_id;
                }
                else
                {
                    chat = new AndroidEntity.chat();
                    chat.jid_row_id = jid_row_id;
                    chat.hidden = 0;
                    chat.subject = p.ChatName;
                    // Both the created and sort timestamps come from the chat's CreateTime,
                    // converted by GetAndroidTime.
                    chat.created_timestamp = GetAndroidTime(p.CreateTime);
                    chat.last_read_message_row_id = 0;
                    chat.last_read_receipt_sent_message_row_id = 0;
                    chat.last_important_message_row_id = 0;
                    chat.archived = p.Archived ? 1 : 0;
                    chat.sort_timestamp = GetAndroidTime(p.CreateTime);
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
                }
                // chat_id links each message_media row to this chat and is passed to
                // UpdateChatList after the messages.
                var chat_id = _whatsAppDb.InsertChat(chat);

                // Ends up holding the row id of the last inserted message. It stays -1 when the
                // chat has no messages or every message was skipped, and that value still goes to
                // UpdateChatList.
                var messageid = -1;
                var currentmessageprogress = 0.0;
                //Add Messages
                p.Messages.ForEach(ms =>
                {
                    currentmessageprogress++;
                    // Fraction of this chat's messages handled. It scales the chat's progress: at
                    // the 3rd of 6 messages of the chat with totalprogress 20, the event reports
                    // 10.
                    var currentp = currentmessageprogress / p.Messages.Count;
                    //3 message
                    AndroidEntity.messages message = null;
                    if (ms.AndroidData != null)
                    {
                        message = ms.AndroidData;
                    }
                    else
                    {
                        // An Unknown message with no text and no media is dropped. The return
                        // leaves only this lambda call, so no row, receipt or progress event is
                        // produced for it.
                        if (ms.MessageType == MessageType.Unknown && string.IsNullOrEmpty(ms.Text) && ms.Media == null)
                        {
                            return;
                        }
                        message = new AndroidEntity.messages();
                        message.key_remote_jid = p.ChatAccount;
                        message.key_from_me = ms.FromMe;
                        message.key_id = ms.StanzaID;
                        // Audio gets status 8 and everything else 13. The VCard and Contact
                        // branches below overwrite this with 8.
                        message.status = ms.MessageType == MessageType.Audio ? 8 : 13;
                        message.needs_push = 0;
                        message.data = ms.Text;
                        message.timestamp = GetAndroidTime(ms.MessageDate);
                        message.media_url = ms.Media?.MediaUrl;
                        message.media_mime_type = ms.Media?.MimeType;
                        message.media_wa_type = GetMessageType(ms.MessageType);
                        message.media_size = ms.Media?.FileSize;
                        // media_name comes from VCardName for VCard, from MediaHash for
                        // BizMessage, and from MediaName otherwise. For BizMessage, media_hash is
                        // left null on the next line.
                        message.media_name = ms.MessageType == MessageType.VCard ? ms.Media?.VCardName : ms.MessageType == MessageType.BizMessage ? ms.Media?.MediaHash : ms.Media?.MediaName;
                        message.media_caption = ms.Media?.MediaCaption;
                        message.media_hash = ms.MessageType == MessageType.BizMessage ? null : ms.Media?.MediaHash;
                        // Calls the HTTP helper for every message with media. As a side effect it
                        // sets Media.iOSToAndroidPath, which the message_media branch computes
                        // again the same way.
                        message.thumb_image = this.GetAndroidClass(ms);
                        if (ms.MessageType == MessageType.VCard)
                        {
                            // A VCard's body is its VCardString, and the media hash, mime type and
                            // thumbnail are cleared.
                            message.data = ms.Media?.VCardString;
                            message.media_hash = null;
                            message.media_mime_type = null;
                            message.thumb_image = null;
                            message.status = 8;
                        }
                        else if (ms.MessageType == MessageType.Contact)
                        {
                            // Contact messages dereference Media without a null check, so Media
                            // must be set. The name is cut at the separator:
                            // "Ann_$!<Name-Separator>!$_Bob" gives "Ann".
                            if (ms.Media.VCardName.Contains("_$!<Name-Separator>!$_"))
                            {
                                message.media_name = ms.Media.VCardName.Substring(0, ms.Media.VCardName.IndexOf("_$!<Name-Separator>!$_"));
                            }
                            else
                            {
                                message.media_name = ms.Media.VCardName;
                            }
                            // The contact blob is produced by GetAndroidContacts through the HTTP
                            // helper.
                            message.raw_data = this.GetAndroidContacts(ms);
                            message.media_hash = null;
                            message.media_mime_type = null;
                            message.thumb_image = null;
                            message.status = 8;
                        }
                        message.media_duration = ms.Media?.MediaDuration;
                        if (ms.Media != null)
                        {
                            message.origin = ms.Media.MediaOrigin;
                        }
                        message.latitude = ms.Media?.Latitude;
                        message.longitude = ms.Media?.Longitude;
                        message.remote_resource = ms.FromMe ? ms.FromAccount : ms.ToAccount;
                        if (string.IsNullOrEmpty(message.remote_resource) && !string.IsNullOrEmpty(ms.FromAccount) && ms.FromAccount.EndsWith("g.us"))
                        {
                            message.remote_resource = ms.FromAccount.Split('-')[0];
                            message.remote_resource = $"{message.remote_resource}@s.whatsapp.net";
                        }
                        message.received_timestamp = GetAndroidTime(ms.ReceivedTime);
                        // The send and device receipt timestamps are fixed at -1. Only the server
                        // receipt time comes from SendTime.
                        message.send_timestamp = -1;
                        message.receipt_server_timestamp = GetAndroidTime(ms.SendTime);
                        message.receipt_device_timestamp = -1;
                        message.recipient_count = ms.RecipientCount;
                        message.quoted_row_id = 0;
                        message.edit_version = 0;
                        message.forwarded = 0;
                        message.preview_type = 0;
                    }
                    // Overwritten for each message, so after the loop it holds the last message's
                    // row id.
                    messageid = _whatsAppDb.InsertMessage(message);

                    //4 receipts
                    AndroidEntity.receipts receipt = null;
                    // Every message that was not dropped gets exactly one receipt row.
                    if (ms.AndroidReceipts != null)
                    {
                        receipt = ms.AndroidReceipts;
                    }
                    else
                    {
                        receipt = new AndroidEntity.receipts();
                        receipt.key_remote_jid = p.ChatAccount;
                        receipt.key_id = ms.StanzaID;
                        receipt.remote_resource = ms.FromAccount;
                        // Unlike the message branch, this rewrite runs whenever FromAccount ends
                        // in "g.us", even if it was not empty.
                        if (!string.IsNullOrEmpty(receipt.remote_resource) && receipt.remote_resource.EndsWith("g.us"))
                        {
                            receipt.remote_resource = ms.FromAccount.Split('-')[0];
                            receipt.remote_resource = $"{receipt.remote_resource}@s.whatsapp.net";
                        }
                        receipt.read_device_timestamp = GetAndroidTime(ms.ReceivedTime);
                    }
                    _whatsAppDb.InsertReceipt(receipt);

                    //5 message_media
                    if (ms.MessageType != MessageType.BroadcastMessage && ms.MessageType != MessageType.Unknown && ms.MessageType != MessageType.BizMessage
                    && ms.MessageType != MessageType.DocumentOther && ms.MessageType != MessageType.VCard && ms.MessageType != MessageType.Contact
                    && (ms.AndroidMessageMedia != null || ms.Media != null))
                    {
                        AndroidEntity.message_media mediadata = null;
                        if (ms.AndroidMessageMedia != null)
                        {
                            mediadata = ms.AndroidMessageMedia;
                            // Reused media rows are re-pointed at the message and chat row ids of
                            // this database.
                            mediadata.message_row_id = messageid;
                            mediadata.chat_row_id = chat_id;
                        }
                        else
                        {
                            mediadata = new AndroidEntity.message_media();
                            mediadata.message_row_id = messageid;
                            mediadata.chat_row_id = chat_id;
                            mediadata.autotransfer_retry_enabled = 0;
                            // The media job uuid is the local file name without its extension:
                            // ".../ABC.jpg" gives "ABC".
                            if (!string.IsNullOrEmpty(ms.Media.MediaLocalPath))
                            {
                                mediadata.media_job_uuid = Path.GetFileNameWithoutExtension(ms.Media.MediaLocalPath);
                            }
                            mediadata.transferred = 1;
                            mediadata.transcoded = 0;
                            // file_path comes first from MediaLocalPath, mapped through
                            // GetAndroidPath; else from AndroidToAndroidPath as is; otherwise it
                            // is left unset.
                            if (!string.IsNullOrEmpty(ms.Media.MediaLocalPath))
                            {
                                ms.Media.iOSToAndroidPath = Path.GetFileName(ms.Media.MediaLocalPath);
                                ms.Media.iOSToAndroidPath = GetAndroidPath(ms.FromMe, ms.Media.MimeType, ms.MessageType, ms.Media.iOSToAndroidPath);
                                mediadata.file_path = ms.Media.iOSToAndroidPath;
                            }
                            else if (!string.IsNullOrEmpty(ms.Media.AndroidToAndroidPath))
                            {
                                mediadata.file_path = ms.Media.AndroidToAndroidPath;
                            }
                            mediadata.file_size = ms.Media.FileSize;
                            mediadata.suspicious_content = 0;
                            mediadata.trim_from = 0;
                            mediadata.trim_to = 0;
                            mediadata.face_x = 0;
                            mediadata.face_y = 0;
                            mediadata.media_key = ms.Media.MediaKey;
                            mediadata.media_key_timestamp = GetAndroidTime(ms.Media.MediaUrlDate);
                            // The casts truncate the values. The ratio below uses double division,
                            // so a Latitude of 0 gives Infinity or NaN rather than an exception.
                            mediadata.width = (int)ms.Media.Latitude;
                            mediadata.height = (int)ms.Media.Longitude;
                            mediadata.has_streaming_sidecar = 1;
                            mediadata.gif_attribution = ms.MessageType == MessageType.Gif ? 1 : 0;
                            mediadata.thumbnail_height_width_ratio = (float)(ms.Media.Longitude / ms.Media.Latitude);
                            mediadata.direct_path = ms.Media.DirectPath;
                            mediadata.first_scan_length = 0;
                            mediadata.message_url = ms.Media.MediaUrl;
                            mediadata.mime_type = ms.Media.MimeType;
                            mediadata.file_length = ms.Media.FileSize;
                            mediadata.media_name = ms.MessageType == MessageType.VCard ? ms.Media?.VCardName : ms.MessageType == MessageType.BizMessage ? ms.Media?.MediaHash : ms.Media?.MediaName;
                            mediadata.file_hash = ms.Media.MediaHash;
                            mediadata.media_duration = ms.Media.MediaDuration;
                            // Only an exact "application/pdf" mime type gets a page count of 1.
                            mediadata.page_count = ms.Media.MimeType == "application/pdf" ? 1 : 0;
                            mediadata.is_animated_sticker = ms.MessageType == MessageType.Sticker ? 1 : 0;
                        }
                        _whatsAppDb.InsertMessageMedia(mediadata);
                    }

                    // Raised after each message that was not dropped, before the chat-level event
                    // below.
                    TransferProgress?.Invoke(totalprogress * currentp, ms.Media != null ? ms.Media.MediaName : ms.Text);
                });

                // Reports the chat's full share, such as 20 for the 2nd of 4 chats, labelled with
                // its account.
                TransferProgress?.Invoke(totalprogress, p.ChatAccount);

                //6 ChatList
                _whatsAppDb.UpdateChatList(chat_id, messageid);

                Trace.TraceInformation("Insert WhatsApp To Android Chat List Success,chat_id=" + chat_id);
            });

            // Triggers are recreated before the commit, so they are part of the same transaction.
            // The checkpoint runs after the commit.
            _whatsAppDb.CreateTrigger();
            _whatsAppDb.CommitTran();
            _whatsAppDb.CheckPoint();
            // Returns true whenever no exception escaped. Failures surface only as exceptions.
            return true;
        }
        /// <summary>
        /// InsertCall
        /// </summary>
        /// <returns></returns>
        public bool InsertCallDb()
        {
            // Call rows are inserted exactly as supplied, inside the same trigger and transaction
            // bracket as InsertDb. No progress event is raised.
            _whatsAppDb.BeginTran();
            _whatsAppDb.ClearTrigger();
            var currentprogress = 0.0;
            _sourceCallData.ForEach(i =>
            {
                currentprogress++;
                var currentp = currentprogress / _sourceCallData.Count;
                _whatsAppDb.InsertCall(i);
            });
            _whatsAppDb.CreateTrigger();
            _whatsAppDb.CommitTran();
            _whatsAppDb.CheckPoint();
            return true;
        }

        /// <summary>
        /// Copies each message's media file from sourcePath into _targetPath. It returns the media
        /// of every message whose source file exists, whether it was copied now or already present
        /// at the target.
        /// </summary>
        public List<WAMedia> CopyAttachments(string sourcePath)
        {
            var mediaFile = new List<WAMedia>();
            _sourceData.ForEach(chat =>
            {
                chat.Messages.ForEach(message =>
                {
                    if (message.Media != null)
                    {
                        // The source location is taken, in order, from iOSManifestPath, then
                        // MediaLocalPath, then AndroidToAndroidPath.
                        var iosManifestPath = string.IsNullOrEmpty(message.Media.iOSManifestPath) ? message.Media.MediaLocalPath : message.Media.iOSManifestPath;
                        if (string.IsNullOrEmpty(iosManifestPath))//android-android
                        {
                            iosManifestPath = message.Media.AndroidToAndroidPath;
                        }
                        if (!string.IsNullOrEmpty(iosManifestPath))
                        {
                            // A leading slash is removed because Path.Combine discards sourcePath
                            // when the second part is rooted.
                            if (iosManifestPath.StartsWith("\\") || iosManifestPath.StartsWith("/"))
                            {
                                iosManifestPath = iosManifestPath.Substring(1);
                            }
                            var sourceTmp = Path.Combine(sourcePath, iosManifestPath);

                            if (!string.IsNullOrEmpty(message.Media.AndroidToAndroidPath) && message.Media.AndroidToAndroidPath.StartsWith("/storage/emulated/0/WhatsApp/"))
                            {
                                // Rewrites the message's stored path in place, so later readers,
                                // InsertDb included, see the shortened form.
                                message.Media.AndroidToAndroidPath = message.Media.AndroidToAndroidPath.Replace("/storage/emulated/0/WhatsApp/", "");
                            }
                            // One of AndroidToAndroidPath or MediaLocalPath must be non-empty
                            // here, or the StartsWith call below has no string to work on.
                            var androidPath = string.IsNullOrEmpty(message.Media.AndroidToAndroidPath) ? message.Media.MediaLocalPath : message.Media.AndroidToAndroidPath;
                            if (androidPath.StartsWith("\\") || androidPath.StartsWith("/"))
                            {
                                androidPath = androidPath.Substring(1);
                            }

                            // The target keeps only the part from the first "Media":
                            // "x/Media/WhatsApp Video/v.mp4" gives "Media/WhatsApp Video/v.mp4"
                            // under _targetPath. A path without "Media" makes Substring throw.
                            var targetTmp = Path.Combine(_targetPath, androidPath.Substring(androidPath.IndexOf("Media")));
                            // Paths that resolve outside their root, for example through "..", are
                            // skipped without copying or reporting.
                            if (!IsInsideFolder(sourcePath, sourceTmp) || !IsInsideFolder(_targetPath, targetTmp))
                            {
                                return;
                            }
                            if (!Directory.Exists(Path.GetDirectoryName(targetTmp)))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(targetTmp));
                            }
                            if (File.Exists(sourceTmp))
                            {
                                // An existing target file is kept as is. A missing source file
                                // skips the entry entirely.
                                if (!File.Exists(targetTmp))
                                {
                                    File.Copy(sourceTmp, targetTmp, true);
                                }
                                mediaFile.Add(message.Media);
                            }
                        }
                    }
                });
            });
            return mediaFile;
        }

        /// <summary>
        /// Both paths are expanded with GetFullPath. The root gets a trailing separator so that
        /// "C:\data" does not match "C:\database\x". The prefix test ignores case, and an empty
        /// base means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string basePath, string candidate)
        {
            var root = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            var full = Path.GetFullPath(candidate);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Splits VCardString on the VCard separator, dropping empty pieces, and has the HTTP
        /// helper turn the list into the bytes stored as raw_data. Media must be non-null.
        /// </summary>
        private byte[] GetAndroidContacts(WAMessage ms)
        {
            var model = new HttpWhatsApp(_ipAndPort).GetJavaArrayListContacts(ms.Media.VCardString.Split(new[] { "_$!<VCard-Separator>!$_" }, StringSplitOptions.RemoveEmptyEntries));
            return model;
        }

        /// <summary>
        /// Builds a MediaData from the message's media and has the HTTP helper serialize it into
        /// the bytes stored as thumb_image. It returns null when there is no media. MediaKey fills
        /// the media, hmac and cipher key fields alike.
        /// </summary>
        private byte[] GetAndroidClass(WAMessage ms)
        {
            if (ms.Media == null)
            {
                return null;
            }
            MediaData data = new MediaData();
            data.autodownloadRetryEnabled = false;
            data.directPath = ms.Media.DirectPath;
            data.mediaKeyBase64 = ms.Media.MediaKey;
            if (!string.IsNullOrEmpty(ms.Media.MediaLocalPath))
            {
                // Sets iOSToAndroidPath on the shared media object as a side effect, using the
                // same mapping as InsertDb.
                ms.Media.iOSToAndroidPath = Path.GetFileName(ms.Media.MediaLocalPath);
                ms.Media.iOSToAndroidPath = GetAndroidPath(ms.FromMe, ms.Media.MimeType, ms.MessageType, ms.Media.iOSToAndroidPath);
                data.filePath = ms.Media.iOSToAndroidPath;
            }
            data.fileSize = ms.Media.FileSize;
            data.gifAttribution = ms.MessageType == MessageType.Gif ? 1 : 0;
            data.hasStreamingSidecar = false;
            data.height = (int)ms.Media.Latitude;
            data.width = (int)ms.Media.Longitude;
            data.hmacKeyBase64 = ms.Media.MediaKey;
            data.cipherKeyBase64 = ms.Media.MediaKey;
            if (!string.IsNullOrEmpty(ms.Media.MediaLocalPath))
            {
                data.mediaJobUuid = Path.GetFileNameWithoutExtension(ms.Media.MediaLocalPath);
            }
            data.mediaKeyTimestampMs = GetAndroidTime(ms.Media.MediaUrlDate);
            data.showDownloadedBytes = false;
            data.thumbnailHeightWidthRatio = (float)(ms.Media.Longitude / ms.Media.Latitude);
            data.transcoded = true;
            data.transferred = true;
            var model = new HttpWhatsApp(_ipAndPort).GetJavaMediaDataBean(data);
            return model;
        }

        /// <summary>
        /// Places a file under the Android Media folder for its type, adding "Sent/" for outgoing
        /// files. A sent Picture "a.jpg" gives "Media/WhatsApp Images/Sent/a.jpg". Types without
        /// their own case go to Documents.
        /// </summary>
        private string GetAndroidPath(bool fromMe, string mimeType, MessageType messageType, string iOSToAndroidPath)
        {
            switch (messageType)
            {
                case MessageType.Picture:
                    return "Media/WhatsApp Images/" + (fromMe ? "Sent/" : "") + iOSToAndroidPath;
                case MessageType.Gif:
                    return "Media/WhatsApp Animated Gifs/" + (fromMe ? "Sent/" : "") + iOSToAndroidPath;
                case MessageType.Audio:
                    // Only the exact "audio/ogg; codecs=opus" mime type counts as a voice note.
                    // Other audio goes to WhatsApp Audio.
                    if (mimeType == "audio/ogg; codecs=opus")
                        return "Media/WhatsApp Voice Notes/" + (fromMe ? "Sent/" : "") + iOSToAndroidPath;
                    return "Media/WhatsApp Audio/" + (fromMe ? "Sent/" : "") + iOSToAndroidPath;
                case MessageType.DocumentOffice:
                    // DocumentOffice needs a non-null mime type. Audio mime types go to WhatsApp
                    // Audio.
                    if (mimeType.StartsWith("audio"))
                        return "Media/WhatsApp Audio/" + (fromMe ? "Sent/" : "") + iOSToAndroidPath;
                    else
                        return "Media/WhatsApp Documents/" + (fromMe ? "Sent/" : "") + iOSToAndroidPath;
                case MessageType.Sticker:
                    return "Media/WhatsApp Stickers/" + (fromMe ? "Sent/" : "") + iOSToAndroidPath;
                case MessageType.Video:
                    return "Media/WhatsApp Video/" + (fromMe ? "Sent/" : "") + iOSToAndroidPath;
                default:
                    return "Media/WhatsApp Documents/" + (fromMe ? "Sent/" : "") + iOSToAndroidPath;
            }
        }

        /// <summary>
        /// Maps a MessageType to the numeric code written to media_wa_type. Any value without a
        /// case, such as BroadcastMessage, stays 0.
        /// </summary>
        private long GetMessageType(MessageType messageType)
        {
            long type = 0;
            switch (messageType)
            {
                case MessageType.DocumentOffice:
                    type = 9;
                    break;
                case MessageType.Picture:
                    type = 1;
                    break;
                case MessageType.Sticker:
                    type = 20;
                    break;
                case MessageType.Video:
                    type = 3;
                    break;
                case MessageType.Gif:
                    type = 13;
                    break;
                case MessageType.VCard:
                    type = 4;
                    break;
                case MessageType.Contact:
                    type = 14;
                    break;
                case MessageType.Audio:
                    type = 2;
                    break;
                case MessageType.BizMessage:
                    type = 5;
                    break;
                case MessageType.DocumentOther:
                    type = 16;
                    break;
                case MessageType.LinkPreview:
                    type = 15;
                    break;
                case MessageType.Unknown:
                    type = -1;
                    break;
            }
            return type;
        }
        /// <summary>
        /// Returns milliseconds since 1970, measured from an epoch shifted by the local UTC offset.
        /// The full offset in effect at createTime is used, including half hours. For example, at
        /// UTC+8, 1970-01-01 08:00 gives 0.
        /// </summary>
        private long GetAndroidTime(DateTime createTime)
        {
            var stime = new DateTime(1970, 1, 1, 0, 0, 0);
            // The offset comes from TimeZone.CurrentTimeZone at createTime, so results depend on
            // the machine's zone and its daylight-saving rules.
            stime = stime.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(createTime).TotalHours);
            var ns = createTime - stime;
            // The cast drops fractional milliseconds. A default DateTime gives a large negative
            // value.
            return (long)ns.TotalMilliseconds;
        }
    }
}
