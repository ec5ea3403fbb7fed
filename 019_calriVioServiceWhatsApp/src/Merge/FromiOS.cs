/*
 * Reads the WhatsApp chat database from an iOS backup and turns its chat sessions into WAChat
 * objects, each with its messages, media, group info, group members and member changes. The
 * constructor only builds the database path. GetWAChats opens a transaction, loads six tables into
 * the list fields once, then walks the chat sessions. Each helper filters those shared lists by
 * the session's primary key or JID, so the helpers depend on lists that GetWAChats fills first.
 * Progress is reported per chat and per message through ConvertUniversalProgress, and Skip stops
 * the loop before the next chat starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Project.DB.WhatsApp;
using Project.DB.WhatsApp.Entity;
using Project.DB.WhatsApp.Model;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace calriVio.Service.WhatsApp.Merge
{
    /// <summary>
    /// One instance serves one backup path, and its list fields are reloaded on every GetWAChats
    /// call.
    /// </summary>
    public class FromiOS
    {
        string _backupPath;
        iOSWhatsAppDb _whatsAppDb;
        string _targetPath;

        /// <summary>
        /// Whole-table snapshots filled by GetWAChats; the helper methods search them in memory
        /// instead of querying per chat.
        /// </summary>
        List<ZWACHATSESSION> zWACHATSESSIONs;
        List<ZWAMESSAGE> zWAMESSAGEs;
        List<ZWAMEDIAITEM> zWAMEDIAITEMs;
        List<ZWAGROUPINFO> zWAGROUPINFOs;
        List<ZWAGROUPMEMBER> zWAGROUPMEMBERs;
        List<ZWAGROUPMEMBERSCHANGE> zWAGROUPMEMBERSCHANGEs;

        /// <summary>
        /// Receives a percentage from 0 to 100 and a label, which is the chat JID or a media name
        /// or message text.
        /// </summary>
        public event Action<double, string> ConvertUniversalProgress;
        int progress = 0;
        /// <summary>
        /// Reset to false at the start of GetWAChats and set by Skip; it is only checked at the top
        /// of each chat iteration, so the current chat still finishes.
        /// </summary>
        private bool _isSkip;

        public FromiOS(string backupPath)
        {
            _backupPath = backupPath;
            // The path is treated as a backup root, with or without a trailing backslash, and gets
            // the fixed file key appended.
            string WAPath = (backupPath.EndsWith("\\") ? backupPath : backupPath + "\\") + "7c\\7c7fba66680ef796b916b067077cc246adacf01d";
            // Path.Combine with a single argument returns it unchanged, so the database path is
            // exactly WAPath.
            this._whatsAppDb = new iOSWhatsAppDb(Path.Combine(WAPath));

        }
        public List<WAChat> GetWAChats()
        {
            _isSkip = false;
            _whatsAppDb.BeginTran();
            // Triggers are cleared inside the transaction before any reads, and they are recreated
            // before the commit.
            this._whatsAppDb.ClearTrigger();
            FileInfo file = new FileInfo(_whatsAppDb.DbPath);
            // If the database file is missing, an empty list is returned before any table is read.
            if (!file.Exists)
            {
                return new List<WAChat>();
            }
            List<WAChat> chats = new List<WAChat>();
            zWACHATSESSIONs = _whatsAppDb.GetZWACHATSESSIONs();
            zWAMESSAGEs = _whatsAppDb.GetZWAMESSAGEs();
            zWAMEDIAITEMs = _whatsAppDb.GetZWAMEDIAITEMs();
            zWAGROUPMEMBERs = _whatsAppDb.GetZWAGROUPMEMBERs();
            zWAGROUPINFOs = _whatsAppDb.GetZWAGROUPINFOs();
            zWAGROUPMEMBERSCHANGEs = _whatsAppDb.GetZWAGROUPMEMBERSCHANGEs();


            double currentProgress = 0;
            foreach (var ZWACHATSESSION in zWACHATSESSIONs)
            {
                if (_isSkip) break;
                currentProgress += 1;
                // This is the share of chats done so far, counting the current one. With 4
                // sessions, the second gives 2 / 4 * 100 = 50.
                var totalProgress = currentProgress / (zWACHATSESSIONs.Count) * 100;
                WAChat chat = new WAChat();
                chat.ChatAccount = ZWACHATSESSION.ZCONTACTJID;
                chat.ChatName = ZWACHATSESSION.ZPARTNERNAME == null ? chat.ChatAccount.Split('@')[0] : ZWACHATSESSION.ZPARTNERNAME;
                chat.Archived = Convert.ToBoolean(ZWACHATSESSION.ZARCHIVED);

                // A missing last-message date falls back to the current local time.
                chat.CreateTime = ZWACHATSESSION.ZLASTMESSAGEDATE == null ? DateTime.Now : GetDateTime((double)ZWACHATSESSION.ZLASTMESSAGEDATE);


                // The raw session row is kept on the chat because the helpers below match rows by
                // its Z_PK and ZCONTACTJID.
                chat.iOSData = ZWACHATSESSION;
                chat.Messages = GetWAMessage(chat, totalProgress);

                chat.GroupInfo = GetGroupInfo(chat);//群信息完善
                chat.GroupMembers = GetGroupMembers(chat);//群成员完善
                chat.GroupMembersChange = GetGroupMembersChange(chat);
                chats.Add(chat);
                ConvertUniversalProgress?.Invoke((double)totalProgress, chat.ChatAccount);
            }
            // The order is: restore the triggers, commit, then run a checkpoint on the database.
            this._whatsAppDb.CreateTrigger();
            _whatsAppDb.CommitTran();
            _whatsAppDb.CheckPoint();

            return chats;
        }

        WAGroupMembersChange GetGroupMembersChange(WAChat chat)
        {
            WAGroupMembersChange gmc = null;

            // Each matching change overwrites gmc, so only the last matching row is returned, or
            // null when the group has no changes.
            List<ZWAGROUPMEMBERSCHANGE> changes = zWAGROUPMEMBERSCHANGEs.FindAll(change => change.ZGROUPJID == chat.iOSData.ZCONTACTJID);

            if (changes == null) return null;
            changes.ForEach(p =>
            {
                gmc = new WAGroupMembersChange();
                gmc.ChangeType = (int)p.ZCHANGETYPE;
                gmc.ChangeDate = GetDateTime((double)p.ZCHANGEDATE);
                gmc.GroupJID = p.ZGROUPJID;
                // A list with no comma becomes a one-element array, and "a,b" becomes two JIDs.
                gmc.MemberJIDs = p.ZMEMBERJIDS.Contains(",") ? p.ZMEMBERJIDS.Split(',') : new string[] { p.ZMEMBERJIDS };
                gmc.HashBeforeChange = p.ZPHASHBEFORECHANGE;

                gmc.iOSData = p;
            });

            return gmc;
        }
        List<WAGroupMember> GetGroupMembers(WAChat chat)
        {
            List<WAGroupMember> groupMembers = new List<WAGroupMember>();

            // Members are matched to the chat by the session's primary key. A chat with no member
            // rows gets an empty list.
            List<ZWAGROUPMEMBER> members = zWAGROUPMEMBERs.FindAll(group => group.ZCHATSESSION == chat.iOSData.Z_PK);
            if (members == null) return null;

            members.ForEach(p =>
            {
                WAGroupMember groupMember = new WAGroupMember();

                groupMember.ContactIdentifier = p.ZCONTACTIDENTIFIER;
                groupMember.IsActive = Convert.ToBoolean(p.ZISACTIVE);
                groupMember.IsAdmin = Convert.ToBoolean(p.ZISADMIN);
                groupMember.MemberJID = p.ZMEMBERJID;

                groupMember.iOSData = p;

                groupMembers.Add(groupMember);
            });

            return groupMembers;
        }

        WAGroupInfo GetGroupInfo(WAChat chat)
        {
            WAGroupInfo groupInfo = null;

            // As with member changes, the last matching info row wins, and null means the session
            // has no group info.
            List<ZWAGROUPINFO> infos = zWAGROUPINFOs.FindAll(group => group.ZCHATSESSION == chat.iOSData.Z_PK);
            if (infos == null) return null;

            infos.ForEach(p =>
            {
                groupInfo = new WAGroupInfo();
                // A null timestamp becomes 0, which GetDateTime turns into the current time.
                groupInfo.CreationDate = GetDateTime(p.ZCREATIONDATE ?? 0);
                groupInfo.CreatorJID = p.ZCREATORJID;
                groupInfo.PictureID = p.ZPICTUREID;
                groupInfo.SubjectOwnerJID = p.ZSUBJECTOWNERJID;
                groupInfo.SubJectTimeStamp = GetDateTime(p.ZSUBJECTTIMESTAMP ?? 0);

                groupInfo.iOSData = p;
            });

            return groupInfo;
        }

        List<WAMessage> GetWAMessage(WAChat chat, double totalprogress)
        {
            List<WAMessage> messages = new List<WAMessage>();

            List<ZWAMESSAGE> zwaMessages = zWAMESSAGEs.FindAll(message => message.ZCHATSESSION == chat.iOSData.Z_PK);

            if (zwaMessages == null) return messages;
            //排序消息
            zwaMessages = zwaMessages.OrderBy(j => j.ZMESSAGEDATE).ToList();
            double currentprogress = 0;
            zwaMessages.ForEach(ms =>
            {
                currentprogress += 1;
                // This is the fraction of this chat's messages done. Multiplied by the chat's
                // percentage, message 1 of 2 in a chat at 50 reports 25.
                var ps = currentprogress / (zwaMessages.Count) ;
                WAMessage message = new WAMessage();
                message.Status = (long)ms.ZMESSAGESTATUS;
                message.FromMe = Convert.ToBoolean(ms.ZISFROMME);
                message.StanzaID = ms.ZSTANZAID;
                //微妙解决排序问题
                message.Sort = ms.ZSORT.Value;
                message.MessageDate = GetDateTime((double)ms.ZMESSAGEDATE);
                message.ReceivedTime = message.MessageDate;
                // The sent date falls back to the message date when it is missing.
                message.SendTime = GetDateTime((double)(ms.ZSENTDATE == null ? ms.ZMESSAGEDATE : ms.ZSENTDATE));
                // A group's messages hold the group in ZFROMJID; the sender is their group member.
                message.FromAccount = zWAGROUPMEMBERs.FirstOrDefault(member => member.Z_PK == ms.ZGROUPMEMBER)?.ZMEMBERJID ?? ms.ZFROMJID;
                message.ToAccount = ms.ZTOJID;
                message.MediaSectionID = ms.ZMEDIASECTIONID;
                message.Text = ms.ZTEXT;
                message.RecipientCount = ms.ZFILTEREDRECIPIENTCOUNT == null ? 0 : (int)ms.ZFILTEREDRECIPIENTCOUNT;
                message.iOSData = ms;
                // Media is resolved before the message type because GetMessageType reads the
                // media's vCard string. GetWAMedia may also fill FromAccount from the media
                // metadata when it is still null.
                message.Media = GetWAMedia(message, ms.ZMEDIAITEM);
                // Both flags are the default. Date messages clear them, card groups keep only A01,
                // and videos keep only A02.
                message.Flags = Flags.A01 | Flags.A02;
                message.MessageType = GetMessageType(ms, message.Media);
                if (message.MessageType == MessageType.Date) message.Flags = Flags.None;
                if (message.MessageType == MessageType.CardGroup) { message.Flags = Flags.A01; }
                else if (message.MessageType == MessageType.Video) { message.Flags = Flags.A02; }

                messages.Add(message);

                ConvertUniversalProgress?.Invoke(totalprogress*ps, message.Media != null ? message.Media.MediaName : message.Text);
            });

            return messages;
        }

        /// <summary>
        /// Maps the numeric ZMESSAGETYPE to MessageType. Codes not listed here stay
        /// MessageType.None.
        /// </summary>
        MessageType GetMessageType(ZWAMESSAGE wamessage, WAMedia wamedia)
        {
            MessageType messageType = MessageType.None;

            switch (wamessage.ZMESSAGETYPE.Value)
            {
                case 8:
                    {
                        messageType = MessageType.Text;
                        break;
                    }
                case 1:
                    {
                        messageType = MessageType.Image;
                        break;
                    }
                case 15:
                    {
                        messageType = MessageType.Date;
                        break;
                    }
                case 2:
                    {
                        messageType = MessageType.Video;
                        break;
                    }
                case 11:
                    {
                        messageType = MessageType.Gif;
                        break;
                    }
                case 54:
                    {
                        messageType = MessageType.System;
                        break;
                    }
                case 4:
                    {
                        Regex regex = new Regex("(BEGIN:VCARD)");
                        // Exactly one "BEGIN:VCARD" in the vCard string means a single contact
                        // card. Zero matches or two or more give CardGroup.
                        messageType = regex.Matches(wamedia.iOSData.ZVCARDSTRING).Count == 1 ? MessageType.PersonCard : MessageType.CardGroup;
                        break;
                    }
                case 3:
                    {
                        messageType = MessageType.Audio;
                        break;
                    }
                case 5:
                    {
                        // Without a media row this is a plain location. With one, a null vCard
                        // string selects LocationCustom and any other value selects
                        // LocationCustomLocation.
                        if (wamedia == null) messageType = MessageType.Location;
                        else messageType = wamedia.iOSData.ZVCARDSTRING == null ? MessageType.LocationCustom : MessageType.LocationCustomLocation;
                        break;
                    }
                case 10:
                    {
                        messageType = MessageType.Location;
                        break;
                    }
            }
            return messageType;
        }

        WAMedia GetWAMedia(WAMessage wAMessage, long? zMEDIAITEM)
        {
            WAMedia media = new WAMedia();
            // The null test inside the predicate makes a message without a media key match
            // nothing, so the method returns null for it.
            List<ZWAMEDIAITEM> mediaItems = zWAMEDIAITEMs.FindAll(mediaItem => zMEDIAITEM != null && mediaItem.Z_PK == zMEDIAITEM);
            if (mediaItems == null || mediaItems.Count == 0) return null;
            mediaItems.ForEach(md =>
            {
                media.AuthorName = md.ZAUTHORNAME;
                media.FileSize = (long)md.ZFILESIZE;
                media.Latitude = (double)md.ZLATITUDE;
                media.Longitude = (double)md.ZLONGITUDE;
                media.MediaCaption = md.ZTITLE;
                media.MediaDuration = (long)md.ZMOVIEDURATION;
                media.MediaHash = md.ZVCARDNAME;

                // The name is chosen in order: the message text if there is any, then the author
                // name, then the file name of the local path.
                media.MediaName = string.IsNullOrEmpty(wAMessage.Text) ? (string.IsNullOrEmpty(md.ZAUTHORNAME) ? Path.GetFileName(md.ZMEDIALOCALPATH) : md.ZAUTHORNAME) : wAMessage.Text;
                media.VCardName = md.ZVCARDNAME;
                media.VCardString = md.ZVCARDSTRING;

                //媒体文件相对路径
                media.MediaLocalPath = md.ZMEDIALOCALPATH;
                if (!string.IsNullOrEmpty(media.MediaLocalPath))
                {
                    string mediapath = string.Format("AppDomainGroup-group.net.whatsapp.WhatsApp.shared-Message/{0}", media.MediaLocalPath);
                    // The manifest key is the uppercase hex SHA-1 of the prefixed path, lowered
                    // here. Its first two characters become the subdirectory, so a key starting
                    // "ab" maps to "ab\ab…".
                    string filename = CreateManifestFileKey(mediapath).ToLower();
                    media.iOSManifestPath = Path.Combine(filename.Substring(0, 2), filename);
                }

                media.MediaOrigin = Convert.ToInt32(md.ZMEDIAORIGIN);
                media.MediaUrl = md.ZMEDIAURL;
                media.MediaUrlDate = md.ZMEDIAURLDATE == null ? wAMessage.MessageDate : GetDateTime((double)md.ZMEDIAURLDATE);
                media.MimeType = md.ZVCARDSTRING;
                media.ThumbnailPath = md.ZTHUMBNAILLOCALPATH;

                if (md.ZMETADATA != null)
                {
                    // The metadata bytes are decoded with the platform default encoding and kept
                    // as text.
                    media.DirectPath = Encoding.Default.GetString(md.ZMETADATA);
                    try
                    {
                        //只有文字消息不是群消息的,特殊处理消息接受人账号
                        if (media.DirectPath.EndsWith("@s.whatsapp.net"))
                        {
                            // The account is taken from after the last '\x1c' character. If that
                            // character is absent, LastIndexOf gives -1 and the whole string is
                            // used.
                            if(wAMessage.FromAccount == null)
                                wAMessage.FromAccount = media.DirectPath.Substring(media.DirectPath.LastIndexOf('\x1c') + 1);
                        }
                        //去掉无用字段
                        int v_start = media.DirectPath.IndexOf("/v/");
                        int v_end = media.DirectPath.LastIndexOf("&oe=");
                        // For example, with "/v/" at 5 and "&oe=" at 40, the result is
                        // Substring(5, 45), covering indices 5 to 49. That keeps "&oe=" and the 6
                        // characters after it.
                        if (v_start >= 0 && v_end > 0)
                        {
                            // The second Substring argument is a length, not an end index. It runs
                            // from "/v/" to 10 characters past the offset of "&oe=".
                            media.DirectPath = media.DirectPath.Substring(v_start, v_end + 10 - v_start);
                        }
                    }
                    catch
                    {
                        // If too few characters follow "&oe=", Substring throws. DirectPath then
                        // keeps the full decoded text, and any FromAccount already set stays set.
                        System.Diagnostics.Trace.TraceError("Cut iOS WhatsApp DirectPath Failed:" + media.DirectPath);
                    }
                }
                media.MediaKey = md.ZMEDIAKEY;

                media.iOSData = md;
            });

            return media;
        }

        /// <summary>
        /// Converts seconds since 2001-01-01 to local time. A value of 0 is replaced by the current
        /// time, and negative values are taken as positive by Math.Abs.
        /// </summary>
        DateTime GetDateTime(double iosTime)
        {
            if (iosTime == 0)
            {
                iosTime = GetiOSTime(DateTime.UtcNow);
            }
            DateTime dt1970 = new DateTime(2001, 1, 1, 0, 0, 0);
            // The base DateTime has Unspecified kind, which ToLocalTime treats as UTC. So 86400
            // gives 2001-01-02 00:00 UTC shown in local time.
            dt1970 = dt1970.AddSeconds(Math.Abs(iosTime)).ToLocalTime();
            return dt1970;
        }
        double GetiOSTime(DateTime createTime)
        {
            //苹果为2001年
            DateTime dt2001 = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            TimeSpan ts = createTime - dt2001;
            // The int cast drops fractional seconds, so 12.9 seconds after the epoch returns 12.
            int mytime = (int)ts.TotalSeconds;
            return mytime;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with SHA-1 and builds the 40-character hex string, two characters
        /// per byte, which is returned in uppercase.
        /// </summary>
        public string CreateManifestFileKey(string fileNameKeyStr)
        {
            string strReturn = "";
            try
            {
                SHA1CryptoServiceProvider SHA1CSP = new SHA1CryptoServiceProvider();
                //返回一个字节数组用UTF8编码将指定的字符串中的所有字符编码为一个字节序列。
                byte[] suiji = Encoding.UTF8.GetBytes(fileNameKeyStr);
                string strResult = "";
                byte[] Result = SHA1CSP.ComputeHash(suiji);
                for (int i = 0; i < Result.Length; i++)
                {
                    strResult += Result[i].ToString("x2");//参数 x2代表这个数值显示为16进制小写格式并且只显示2位数值
                }
                strReturn = strResult.ToUpper();//ToUpper将小写转为大写
            }
            catch (Exception ex)
            {
                // On any exception, the error is traced and an empty string is returned.
                System.Diagnostics.Trace.TraceError("Create manifest filename key exception:" + ex.Message);
            }
            return strReturn;
        }

        /// <summary>
        /// This can be called while GetWAChats is running; it stops the run before the next chat,
        /// and the triggers are still recreated and the transaction committed.
        /// </summary>
        public void Skip()
        {
            _isSkip = true;
        }
    }
}
