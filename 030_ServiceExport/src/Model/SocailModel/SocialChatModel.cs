/*
 * Builds one chat entry for an export view from any of four sources: a LINE chat, a WhatsApp
 * session, a Google WhatsApp chat or an already converted Android chat. Each constructor copies
 * the title, last time, group flag and snippet. For the first three sources, CreateMsgList then
 * turns the raw messages into SocialMsgModel items, choosing a MsgTypeEnum and attachment paths
 * for each message and dropping some kinds entirely. The chat and its messages share selection
 * state: checking the chat pushes the state down to every message, and each message change
 * recounts the checks and sets the chat to checked, unchecked or indeterminate, with IsStop
 * keeping the two directions from feeding each other. Display helpers derive the date text, the
 * capped message count and the icon, and MissedCalls rewrites matching messages as call entries.
 */
using Project.DB.WhatsApp.Model;
using Project.Enums.SocialApp;
using Resource.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows.Media;
using calriVio.DB.Line.Model;
using Utilities;
using Utilities.CorrectString;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Utilities.TimeStamp;
using Utilities.WPF.Photo;
using Project.Enums;

namespace Service.Export.Model.SocailModel
{
    /// <summary>
    /// Each instance keeps at most one of the source chats below, and the constructor that sets it
    /// decides which CreateMsgList branch runs, since each branch reads only its own source.
    /// </summary>
    public class SocialChatModel : SelectableBase
    {
        /// <summary>
        /// Line
        /// </summary>
        private calriVio.DB.Line.Model.LineChatModel _lineModel = null;

        /// <summary>
        ///  Whatsapp
        /// </summary>
        private ChatSessionModel _whatsAppChat = null;

        /// <summary>
        /// Google WhatsApp source read by CreateMsgList(3); its constructor also stores it as
        /// OriginalData.
        /// </summary>
        private WAChat _googleWhatsAppChat = null;

        /// <summary>
        /// 界面显示标题
        /// </summary>
        private string chatTitle;
        /// <summary>
        /// 最近一次消息时间
        /// </summary>
        private DateTime lastDateTime;
        /// <summary>
        /// 日期字符串显示，如果是今天，则为时间，如果不是当天，则为日期
        /// </summary>
        private string dateTimeStr;
        /// <summary>
        /// 消息数
        /// </summary>
        private string msgCount;
        /// <summary>
        /// 是否为群聊
        /// </summary>
        private bool isGroup;
        /// <summary>
        /// 联系人头像
        /// </summary>
        private byte[] iconBytes;


        /// <summary>
        /// Cache for IconImage; once filled, the getter returns it without rebuilding from
        /// IconBytes.
        /// </summary>
        private ImageSource _iconImage;

        /// <summary>
        /// 最近一次聊天记录的摘要
        /// </summary>
        private string snippet;
        /// <summary>
        /// 消息列表
        /// </summary>
        private List<SocialMsgModel> msgList;
        /// <summary>
        /// 附件文件列表
        /// </summary>
        private List<SocialAttachModel> attachList;

        /// <summary>
        /// 应用类型
        /// </summary>
        private SocialAppEnum appType;

        /// <summary>
        /// Maximum message count shown
        /// </summary>
        private readonly int MAXCOUNT = 999;
        /// <summary>
        /// instantiation
        /// </summary>
        public SocialChatModel()
        {
            // Even the parameterless form starts with an empty list, so MsgCount reads 0 instead
            // of failing on a null list.
            MsgList = new List<SocialMsgModel>();
        }

        /// <summary>
        /// Line
        /// </summary>
        /// <param name="lineChat"></param>
        public SocialChatModel(calriVio.DB.Line.Model.LineChatModel lineChat)
        {
            MsgList = new List<SocialMsgModel>();
            _lineModel = lineChat;
            ChatTitle = _lineModel.ZNAME;
            // The chat's last update is read as a 2001-based timestamp, while CreateMsgList(2)
            // reads LINE message times as 1970-based.
            LastDateTime = TimeStampConverter.GetDateTimeFromTimeStamp2001(_lineModel.ZLastUpdated);
            isGroup = _lineModel.IsGroupMember;
            snippet = _lineModel.ZLastMessage;
            // _lineModel must be assigned before this call, because the LINE branch iterates
            // _lineModel.MsgModelList.
            CreateMsgList(2);
        }

        /// <summary>
        /// WhatsApp
        /// </summary>
        /// <param name="whatsAppChat"></param>
        public SocialChatModel(ChatSessionModel whatsAppChat)
        {
            MsgList = new List<SocialMsgModel>();
            _whatsAppChat = whatsAppChat;
            ChatTitle = _whatsAppChat.ChatName;
            LastDateTime = TimeStampConverter.GetDateTimeFromTimeStamp2001(_whatsAppChat.LastMessageDate);
            // A SessionType of 1 marks a group, and any other value counts as a one-to-one chat;
            // this changes how CreateMsgList(1) picks avatars.
            isGroup = (_whatsAppChat.SessionType == 1);
            snippet = _whatsAppChat.LastMsgText;
            // The chat image path is turned into bytes for the chat icon here; the same path is
            // reused as the partner avatar for incoming messages in one-to-one chats.
            iconBytes = ImageHelper.GetBitmapSourceBytes(_whatsAppChat.ChatImage);
            // _whatsAppChat and isGroup must already be set, since the WhatsApp branch reads
            // IsGroup and the session's images for every message.
            CreateMsgList(1);
        }
        /// <summary>Google WhatsApp</summary>
        /// <param name="whatsAppChat"></param>
        public SocialChatModel(WAChat whatsAppChat)
        {
            MsgList = new List<SocialMsgModel>();
            _googleWhatsAppChat = whatsAppChat;
            ChatTitle = _googleWhatsAppChat.ChatName;
            LastDateTime = _googleWhatsAppChat.LastMsgDate;
            // Presetting dateTimeStr with the creation date in yyyy-MM-dd form makes the
            // DateTimeStr getter find it non-empty, so its today/other-day formatting is never
            // used for this source.
            dateTimeStr = _googleWhatsAppChat.CreateTime.ToString("yyyy-MM-dd");
            // Set before CreateMsgList(3) so that branch fills FromAccountName only for group
            // chats.
            IsGroup = _googleWhatsAppChat.IsGroup;
            snippet = _googleWhatsAppChat.LastMsgText;
            CreateMsgList(3);
            Account = _googleWhatsAppChat.ChatAccount;
            IconBytes = whatsAppChat.ChatIconBytes;
            OriginalData = whatsAppChat;
        }
        /// <summary>Android Social App Convert</summary>
        /// <param name="androidChatModel"></param>
        public SocialChatModel(AndroidChatModel androidChatModel)
        {
            MsgList = new List<SocialMsgModel>();
            ChatTitle = androidChatModel.Recipient;
            snippet = androidChatModel.LastMessage;
            LastDateTime = androidChatModel.LastDateTime;
            IsGroup = androidChatModel.IsGroup;
            // These messages arrive already converted and replace the fresh list through the
            // field. No source field is kept, and this constructor attaches no MsgSelectChanged
            // handler to them, unlike the other constructors.
            msgList = androidChatModel.MsgModels;
        }

        /// <summary>
        /// Type of social app 1.WhatsApp 2.Line 3.Google WhatsApp
        /// </summary>
        /// <param name="type"></param>
        private void CreateMsgList(int type)
        {
            // Starting from DateTime.MinValue makes the first message always show its date,
            // because its gap is far above 60 seconds.
            DateTime lastTime = DateTime.MinValue;
            // Each call starts a new list, so calling it again discards earlier messages rather
            // than appending to them.
            msgList = new List<SocialMsgModel>();
            if (type == 1)
            {
                // Inside these ForEach lambdas, return skips only the current message, so every
                // return below leaves that message out of msgList.
                _whatsAppChat.MsgModelList.ForEach(p =>
                {
                    SocialMsgModel model = new SocialMsgModel
                    {
                        IsSend = Convert.ToBoolean(p.IsFromMe),
                        MsgSendDate = p.MsgDate,
                        MsgDatetime = TimeStampConverter.GetDateTimeFromTimeStamp2001(p.MsgDate),
                        MsgDateStr = TimeStampConverter.GetDateTimeFromTimeStamp2001(p.MsgDate).ToString(),
                        MsgText = p.MsgText
                    };
                    // Example: messages at 10:00:00, 10:00:45 and 10:01:50 give gaps of 45 s and
                    // 65 s, so the second message hides its date and the third shows it.
                    model.IsShowDate = (model.MsgDatetime - lastTime).TotalSeconds > 60;
                    // lastTime moves before the type switch, so a message later dropped by a
                    // return still counts as the previous time in the next message's 60-second
                    // check.
                    lastTime = model.MsgDatetime;
                    // AttachmentItem 0 marks text; otherwise attachment fields are copied only
                    // when MsgAttachMedia exists. Either way, the switch below may overwrite
                    // MsgType.
                    if (p.AttachmentItem == 0)
                    {
                        model.MsgType = MsgTypeEnum.Text;
                    }
                    else if (p.MsgAttachMedia != null)
                    {
                        if (!String.IsNullOrEmpty(p.MsgAttachMedia.AttachRemark))
                        {
                            // A non-empty attachment remark replaces the message text, and that
                            // text then decides between the plain and Remark variants in the
                            // switch.
                            model.MsgText = p.MsgAttachMedia.AttachRemark;
                        }
                        model.Duration = p.MsgAttachMedia.Duration;
                        model.AttachUri = p.MsgAttachMedia.AttachLocalPath;
                        model.AttachFileName = p.MsgAttachMedia.AttachDevicePath.TryGetFileName();
                        model.AttachThumbUri = p.MsgAttachMedia.AttachLocalThumbPath;
                    }
                    // The raw MsgType code decides the final display type. Codes without a case
                    // keep whatever MsgType was set above, or the enum's default if none was set.
                    switch (p.MsgType)
                    {
                        case 0:
                            model.MsgType = MsgTypeEnum.Text;
                            break;
                        case 10:
                            model.MsgType = MsgTypeEnum.System;
                            // System events whose GroupEventType is 2 are dropped; other system
                            // events are kept.
                            if (p.GroupEventType == 2)
                            {
                                return;//减少聊天记录的条数
                            }
                            break;
                        case 11:
                            // Image, video and GIF cases choose the Remark variant when text is
                            // present; for example, a photo with a caption becomes ImageRemark.
                            if (string.IsNullOrEmpty(model.MsgText))
                            {
                                model.MsgType = MsgTypeEnum.Gif;
                            }
                            else
                            {
                                model.MsgType = MsgTypeEnum.GifRemark;
                            }
                            break;
                        case 1:
                            if (string.IsNullOrEmpty(model.MsgText))
                            {
                                model.MsgType = MsgTypeEnum.Image;
                            }
                            else
                            {
                                model.MsgType = MsgTypeEnum.ImageRemark;

                            }
                            // Clearing the thumbnail path makes SocialMsgModel.MsgImage skip its
                            // thumbnail step and build the picture from AttachUri.
                            model.AttachThumbUri = "";
                            break;
                        case 2:
                            if (string.IsNullOrEmpty(model.MsgText))
                            {
                                model.MsgType = MsgTypeEnum.Video;
                            }
                            else
                            {
                                model.MsgType = MsgTypeEnum.VideoRemark;
                            }
                            break;
                        case 3:
                            model.MsgType = MsgTypeEnum.Audio;
                            // Example: a Duration of 75 seconds becomes the text 01:15.
                            model.MsgText = TimeSpan.FromSeconds(model.Duration).ToString("mm\\:ss");
                            break;
                        case 4:
                            // CreateWhatsAppVcard fills MsgText from the vCard name, turning a
                            // separator-joined list of contacts into a short list with a count.
                            model.CreateWhatsAppVcard(p.MsgAttachMedia.AttachVcardName);
                            model.MsgType = MsgTypeEnum.Contact;
                            break;
                        case 5:
                            model.MsgType = MsgTypeEnum.Location;
                            break;
                        case 6:
                            return;//实时位置信息，不返回
                        case 7:
                        case 8:
                        case 9:
                            // Codes 7, 8 and 9 all become File. The attachment's extension, as
                            // returned by CorrectStringTool.TryGetExtension, is appended to the
                            // text, and CreatAttachDefaultImg picks a generic icon from that
                            // extension.
                            model.MsgType = MsgTypeEnum.File;
                            model.MsgText = p.MsgText + CorrectStringTool.TryGetExtension(model.AttachUri);
                            model.MsgImage = CreatAttachDefaultImg(model.AttachUri);
                            break;
                        case 15:
                            model.MsgType = MsgTypeEnum.Image;
                            break;
                        default:
                            Console.WriteLine($"!!!Not Includ Type:{model.MsgType}");
                            break;
                    }
                    // In groups, outgoing messages use the owner's image and incoming ones the
                    // matching member's head image. When no member's ZPK matches GroupMemberID,
                    // IconPath stays null and the message shows the default head.
                    if (IsGroup)
                    {
                        if (p.IsFromMe > 0)
                        {
                            model.IconPath = _whatsAppChat.MyImage;
                        }
                        else
                        {
                            GroupMemberModel memberModel = _whatsAppChat.GroupmemberlList.Find(q => q.ZPK.Equals(p.GroupMemberID));
                            if (memberModel != null)
                            {
                                model.IconPath = memberModel.HeadImage;
                            }
                        }
                    }
                    else
                    {
                        // For the avatar in one-to-one chats, only IsFromMe equal to 1 counts as
                        // outgoing, while IsSend above treats any non-zero value as sent.
                        model.IconPath = p.IsFromMe == 1 ? _whatsAppChat.MyImage : _whatsAppChat.ChatImage;
                    }

                    // Subscribing here lets each message's selection change recompute the chat's
                    // checked state through MsgSelectChanged.
                    model.SelectedEvent += MsgSelectChanged;
                    msgList.Add(model);
                });
            }//LINE
            else if (type == 2)
            {
                _lineModel.MsgModelList.ForEach(p =>
                {
                    // Any positive ZSender marks a received message; zero or below marks it as
                    // sent from the device.
                    SocialMsgModel model = new SocialMsgModel
                    {
                        IsSend = p.ZSender > 0 ? false : true,
                        MsgSendDate = p.ZTimeStamp,
                        MsgDatetime = TimeStampConverter.GetDateTimeFromTimeStamp1970(p.ZTimeStamp),
                        MsgText = p.MsgText
                    };
                    //是否换行显示时间
                    model.IsShowDate = (model.MsgDatetime - lastTime).TotalSeconds > 60;
                    lastTime = model.MsgDatetime;
                    // Without an attachment the message is text. With one, only the file name and
                    // local path are copied, and ZContentType below sets the type.
                    if (p.MsgAttachment == null)
                    {
                        model.MsgType = MsgTypeEnum.Text;
                    }
                    else
                    {
                        model.AttachFileName = p.MsgAttachment.AttachPath.TryGetFileName();
                        model.AttachUri = p.MsgAttachment.AttachLocalPath;
                    }

                    // Content types 4, 6, 7, 12 and 17 return early, so those messages are never
                    // added; unlisted types keep the type set above.
                    switch (p.ZContentType)
                    {
                        case 1:
                            model.MsgType = MsgTypeEnum.Image;
                            break;
                        case 2:
                            model.MsgType = MsgTypeEnum.Video;
                            break;
                        case 3:
                            model.MsgType = MsgTypeEnum.Audio;
                            // The audio length is ZLatitude divided by 1000; for example, 75000
                            // gives 75 seconds, which is shown as 01:15.
                            model.Duration = Convert.ToInt32(p.ZLatitude / 1000);
                            model.MsgText = TimeSpan.FromSeconds(model.Duration).ToString("mm\\:ss");
                            break;
                        case 100:
                            model.MsgType = MsgTypeEnum.Location;
                            break;
                        case 4:
                        case 6:
                        case 7:

                        case 12:
                        case 17:
                            return;
                        case 13:
                            model.MsgType = MsgTypeEnum.Contact;
                            break;
                        case 14:
                            model.MsgType = MsgTypeEnum.File;
                            break;
                        default:
                            break;
                    }
                    model.SelectedEvent += MsgSelectChanged;
                    msgList.Add(model);
                });
            }//Google WhatsApp
            else if (type == 3)
            {
                // Unlike the other branches, each message here also keeps its source object in
                // OriginalData and gets a delivery status.
                _googleWhatsAppChat.Messages.ForEach(p =>
                {
                    SocialMsgModel model = new SocialMsgModel
                    {
                        IsSend = p.FromMe,
                        MsgSendDate = p.MessageTimeStamp,
                        MsgDatetime = p.MessageDate,
                        MsgText = p.Text,
                        OriginalData = p
                    };
                    if (IsGroup)
                    {
                        model.FromAccountName = p.FromAccountName;
                    }
                    model.MsgThumbnailBytes = p.ThumbnailAndroidData?.thumbnail;
                    // Only status codes 0, 2, 5, 6 and 13 map to a specific state; any other code,
                    // including an unknown one, becomes None.
                    switch (p.Status)
                    {
                        case 0:
                            model.MsgStatus = MsgStatus.UnSend;
                            break;
                        case 2:
                            model.MsgStatus = MsgStatus.IsSend;
                            break;
                        case 5:
                            model.MsgStatus = MsgStatus.IsDelivered;
                            break;
                        case 6:
                        case 13:
                            model.MsgStatus = MsgStatus.IsRead;
                            break;
                        default:
                            model.MsgStatus = MsgStatus.None;
                            break;
                    }
                    //是否换行显示时间
                    model.IsShowDate = (model.MsgDatetime - lastTime).TotalSeconds > 60;
                    lastTime = model.MsgDatetime;
                    if (p.Media == null)
                    {
                        model.MsgType = MsgTypeEnum.Text;
                    }
                    else
                    {
                        // Media fields are copied for every message that has media, before the
                        // type switch decides how the message is shown.
                        model.Duration = (int)p.Media.MediaDuration;
                        model.AttachUri = p.Media.MediaLocalPath;
                        model.AttachFileName = p.Media.MediaLocalPath.TryGetFileName();
                    }

                    switch (p.MessageType)
                    {
                        case MessageType.Image:
                            // For image, video and GIF messages the text comes from
                            // Android2022Data rather than p.Text. When that data is missing,
                            // MsgText becomes null and the plain variant is chosen.
                            model.MsgText = p.Android2022Data?.text_data;
                            if (string.IsNullOrEmpty(model.MsgText))
                            {
                                model.MsgType = MsgTypeEnum.Image;
                            }
                            else
                            {
                                model.MsgType = MsgTypeEnum.ImageRemark;
                            }
                            break;
                        case MessageType.Mms:
                            model.MsgType = MsgTypeEnum.Image;
                            // Setting MsgImage here gives the message a default icon by extension,
                            // and the MsgImage getter returns a non-null value before it looks for
                            // any file.
                            model.MsgImage = CreatAttachDefaultImg(model.AttachUri);
                            break;
                        case MessageType.Video:
                            model.MsgText = p.Android2022Data?.text_data;
                            if (string.IsNullOrEmpty(model.MsgText))
                            {
                                model.MsgType = MsgTypeEnum.Video;
                            }
                            else
                            {
                                model.MsgType = MsgTypeEnum.VideoRemark;
                            }
                            model.MsgImage = CreatAttachDefaultImg(model.AttachUri);
                            break;
                        case MessageType.MediaMessages:
                            model.MsgType = MsgTypeEnum.Video;
                            break;
                        case MessageType.VideoMessageT:
                            model.MsgType = MsgTypeEnum.CircleVideo;
                            break;
                        case MessageType.Contact:
                            model.MsgType = MsgTypeEnum.Contact;
                            // A contact message with no media record gets no contact name.
                            model.MsgText = p.Media?.VCardName;
                            break;
                        case MessageType.MultipleContact:
                            model.MsgType = MsgTypeEnum.Contacts;
                            if (p.Media?.VCardName != null)
                            { model.MsgText = p.Media.VCardName.Replace("_$!<Name-Separator>!$_", " "); }

                            break;
                        case MessageType.AnimatedGif:
                            model.MsgText = p.Android2022Data?.text_data;
                            if (string.IsNullOrEmpty(model.MsgText))
                            {
                                model.MsgType = MsgTypeEnum.Gif;
                            }
                            else
                            {
                                model.MsgType = MsgTypeEnum.GifRemark;
                            }
                            break;
                        case MessageType.VoiceMessage:
                            // Only that exact Opus-in-Ogg MIME string yields Voice; a different
                            // MIME type or missing media gives Audio.
                            if (p.Media != null && p.Media.MimeType == "audio/ogg; codecs=opus")
                            {
                                model.MsgType = MsgTypeEnum.Voice;
                            }
                            else
                            {
                                model.MsgType = MsgTypeEnum.Audio;
                            }
                            // Duration was set from the media earlier, or stays 0 without media,
                            // which shows as 00:00.
                            model.MsgText = TimeSpan.FromSeconds(model.Duration).ToString("mm\\:ss");
                            model.Media = p.Media;
                            model.IconBytes = p.ContactIconBytes;
                            break;
                        case MessageType.GroupCallAudio:
                        case MessageType.GroupCallVideo:
                            // Audio group calls become Call and video group calls become
                            // VideoCall; both keep their media and text.
                            model.MsgType = p.MessageType == MessageType.GroupCallAudio ? MsgTypeEnum.Call : MsgTypeEnum.VideoCall;
                            model.Media = p.Media;
                            model.MsgText = p.Text;
                            break;
                        case MessageType.SystemMessage:
                            model.MsgType = MsgTypeEnum.Text;
                            break;
                        case MessageType.CallLog:
                            model.MsgType = MsgTypeEnum.System;
                            // Call-log entries are typed System and then dropped by the early
                            // return.
                            return;
                        case MessageType.Undefined:
                            // Undefined message types are shown as Document, unlike the default
                            // case, which keeps the type set above.
                            model.MsgType = MsgTypeEnum.Document;
                            break;
                        case MessageType.Document:
                            model.MsgType = MsgTypeEnum.File;

                            // a file sent without its own text shows no duplicated file name
                            if (p.Media != null && p.Text == p.Media.MediaName)
                            {
                                model.MsgText = null;
                            }

                            // Documents get an icon from CreatFileIMG, chosen by document kind,
                            // rather than one of the generic icons from CreatAttachDefaultImg.
                            model.MsgImage = CreatFileIMG(model.AttachUri);
                            model.Media = p.Media;
                            break;
                        case MessageType.LocationMessage:

                            model.MsgType = MsgTypeEnum.Link;
                            model.Link = p.Link;
                            break;
                        case MessageType.Polling:
                            model.MsgType = MsgTypeEnum.Vote;
                            model.VoteAndroidDatas = new ObservableCollection<VoteData>();
                            // Each poll option becomes one VoteData, with its vote total converted
                            // to text.
                            foreach (var item in p.VoteAndroidData)
                            {
                                VoteData voteData = new VoteData()
                                {
                                    OptionName = item.option_name,

                                    VoteCount = item.vote_total.ToString(),
                                };
                                model.VoteAndroidDatas.Add(voteData);
                            }
                            break;
                        default:
                            break;
                    }

                    model.SelectedEvent += MsgSelectChanged;
                    msgList.Add(model);
                });
            }
        }

        /// <summary>
        /// Maps the lower-cased extension to an image resource key and loads that resource. For
        /// example, .DOCX is lowered to .docx and gets the DOC icon, while any unlisted extension
        /// keeps the Unknown key.
        /// </summary>
        private ImageSource CreatFileIMG(string attachUri)
        {
            var extend = CorrectStringTool.TryGetExtension(attachUri).ToLower();
            string docPath = "SVG_WhatsAppMessage_File_Unknown";

            switch (extend)
            {
                case ".doc":
                case ".docx":
                    docPath = "SVG_WhatsAppMessage_File_DOC";
                    break;
                case ".ppt":
                case ".pptx":
                    docPath = "SVG_WhatsAppMessage_File_PPT";
                    break;
                case ".xls":
                case ".xlsx":
                    docPath = "SVG_WhatsAppMessage_File_Excel";
                    break;
                case ".pdf":
                    docPath = "SVG_WhatsAppMessage_File_PDF";
                    break;
                case ".zip":
                    docPath = "SVG_WhatsAppMessage_File_ZIP";
                    break;
                case ".txt":
                    docPath = "SVG_WhatsAppMessage_File_TXT";
                    break;
                default:
                    break;

            }

            return ResourceManager.GetImageSourceValue(docPath);
        }

        /// <summary>
        /// Picks a shared default icon by extension group (audio, image, video or archive). A null
        /// extension passes through ?. and, like any unlisted extension, ends in DefultFile.
        /// </summary>
        ImageSource CreatAttachDefaultImg(string attachUri)
        {
            var extend = CorrectStringTool.TryGetExtension(attachUri)?.ToLower();
            switch (extend)
            {
                case ".mp3":
                case ".m4a":
                case ".ogg":
                case ".aac":
                    return DefultMusic;
                case ".jpg":
                case ".jpeg":
                case ".jiff":
                case ".png":
                case ".webp":
                case ".gif":
                case ".bmp":
                    return DefultImage;
                case ".mp4":
                case ".mov":
                case ".mpeg":
                case ".avi":
                case ".m4v":
                    return DefultVideo;
                case ".zip":
                case ".7z":
                case ".rar":
                    return DefultPackage;
                default: return DefultFile;
            }
        }

        /// <summary>
        /// Counts of 999 or more show as 999+: 998 gives "998", and 999 gives "999+".
        /// </summary>
        private string GetCountStr(int messageCount)
        {
            if (messageCount >= MAXCOUNT)
            {
                return "999+";
            }
            else
            {
                return messageCount.ToString();
            }
        }
        /// <summary>
        /// 界面显示标题
        /// </summary>
        public string ChatTitle { get => chatTitle; set { SetProperty(ref chatTitle, value); Title = chatTitle; } }
        /// <summary>
        /// 最近一次消息时间
        /// </summary>
        public DateTime LastDateTime { get => lastDateTime; set => SetProperty(ref lastDateTime, value); }
        /// <summary>
        /// 日期字符串显示，如果是今天，则为时间，如果不是当天，则为日期
        /// </summary>
        public string DateTimeStr
        {
            // The text is built on first read and cached in dateTimeStr. A last time on today's
            // date gives a 12-hour time with the culture's AM/PM designator, so 14:05 becomes
            // 02:05 PM; any other day gives day/month/year. Because of the cache, the text stays
            // as first computed.
            get
            {
                if (string.IsNullOrEmpty(dateTimeStr))
                {
                    DateTime curDay = LastDateTime.Date;
                    if (curDay.Equals(DateTime.Now.Date))
                    {

                        dateTimeStr = LastDateTime.ToString("hh:mm tt");
                    }
                    else
                    {
                        dateTimeStr = LastDateTime.ToString("dd/MM/yyyy");
                    }
                }
                return dateTimeStr;
            }
            set { SetProperty(ref dateTimeStr, value); }
        }
        /// <summary>
        /// 消息数
        /// </summary>
        public string MsgCount
        {
            get
            {
                // The count is derived from MsgList on every read, so it covers only the messages
                // that CreateMsgList kept.
                return GetCountStr(MsgList.Count);
            }
            set
            {
                SetProperty(ref msgCount, value);
            }
        }
        /// <summary>
        /// 是否为群聊
        /// </summary>
        public bool IsGroup { get => isGroup; set => SetProperty(ref isGroup, value); }
        /// <summary>
        /// 联系人头像
        /// </summary>
        public byte[] IconBytes { get => iconBytes; set => SetProperty(ref iconBytes, value); }

        public ImageSource IconImage
        {
            get
            {
                // A built image is cached. Bytes are turned into an image on the main thread,
                // while a chat without bytes gets the group or single-person default on each read,
                // without caching.
                if (_iconImage != null) return _iconImage;
                if (IconBytes != null)
                {
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        _iconImage = ImageHelper.GetBitMapSource(IconBytes);
                    });
                    return _iconImage;
                }
                else
                {
                    return IsGroup ? DefultGroupHead : DefultHead;
                }
            }
            set
            {
                SetProperty(ref _iconImage, value);
            }
        }

        /// <summary>
        /// 最近一次聊天记录的摘要
        /// </summary>
        public string Snippet { get => snippet; set => SetProperty(ref snippet, value); }
        /// <summary>
        /// Whatsapp account information
        /// </summary>
        public string Account { get; set; }
        /// <summary>
        /// 消息列表
        /// </summary>
        public List<SocialMsgModel> MsgList { get => msgList; set => SetProperty(ref msgList, value); }
        /// <summary>
        /// 附件列表
        /// </summary>
        public List<SocialAttachModel> AttachList { get => attachList; set => SetProperty(ref attachList, value); }
        /// <summary>
        /// 应用类型 Line Whatsapp
        /// </summary>
        public SocialAppEnum AppType { get => appType; set => SetProperty(ref appType, value); }


        public List<SocialCallModel> MissedCalls
        {
            set
            {
                // For each call, an empty title is filled with the call's phone number. Then the
                // first message whose raw MsgSendDate equals the call date exactly is rewritten as
                // a call entry. The messages must already be built, and a call with no matching
                // timestamp only affects the title.
                value.ForEach(p =>
                {
                    if (String.IsNullOrEmpty(ChatTitle))
                    {
                        ChatTitle = p.PhoneNumber;
                    }
                    SocialMsgModel model = msgList.Find(q => q.MsgSendDate.Equals(p.CallDate));
                    if (model != null)
                    {

                        model.MsgType = MsgTypeEnum.Call;
                        model.CallType = p.CallType;
                        // Example: a missed video call matched to a message at 14:05 reads "Missed
                        // Video call at 14:05"; HH gives a 24-hour time.
                        model.MsgText = "Missed " + (p.CallType == CallEnum.Video ? "Video" : "Voice") + " call at " + model.MsgDatetime.ToString("HH:mm");
                    }
                });
            }
        }

        /// <summary>
        /// Listeners are notified first, then the chat's state is pushed to every message. Only a
        /// true state checks the messages; a false or indeterminate state clears them all.
        /// </summary>
        protected override void SelectChanged()
        {
            SelectedEvent?.Invoke();
            // IsStop is true while MsgSelectChanged sets IsChecked from the messages, so that
            // change is not pushed back down to the messages that caused it.
            if (IsStop) { return; }//Prevent Loop

            msgList.ForEach(p =>
            {
                p.SetSelectState(IsChecked == true);
            });
        }

        //消息选中变化，用于气泡中集合的消息
        private void MsgSelectChanged()
        {
            IsStop = true;
            // System messages are left out of both counts. Example: 5 non-system messages with 2
            // checked give the indeterminate null state, 0 checked gives false, and all 5 give
            // true; a chat with only system messages ends as false.
            int all = msgList.Where(p => p.MsgType != MsgTypeEnum.System).Count();
            int selected = msgList.Where(p => p.IsChecked == true && p.MsgType != MsgTypeEnum.System).Count();

            if (selected == 0) { IsChecked = false; }
            else if (all == selected) { IsChecked = true; }
            else { IsChecked = null; }

            // Reset after the update so that later chat-level checks reach the messages again.
            IsStop = false;
        }
    }
}
