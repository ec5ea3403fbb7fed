/*
 * Exports every chat in the inherited socialDetailModel to a standalone HTML file by filling an
 * embedded template with JSON message data. HistoryToExport walks the chats, using inherited skip,
 * stop and progress state, and passes each chat to AddSignleWhatsAppChat. That method copies
 * attachments, the avatar, video thumbnails and vCards into folders, maps every checked message to
 * a WhatsAppMessageModel, serializes the chat and puts the JSON in place of the template's
 * REPLACE_DATA marker. AddSignleChat and CreatePrintModel build a ChatModel list for a second
 * embedded template, which also receives a style block. ChatModel is the data contract that second
 * path serializes.
 */
using Project.DB.WhatsApp.Model;
using Project.Enums.Data;
using Project.Enums.SocialApp;
using Resource.Utilities;
using Service.Export.ExportService;
using Service.Export.Model.SocailModel;
using Service.Export.Style;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows.Media.Animation;
using Utilities;
using Utilities.AppTool;
using Utilities.Extensions;
using Utilities.UnitConversion;

namespace Service.Export.Tool
{
    /// <summary>
    /// 导出聊天记录为html
    /// </summary>
    public class ChatHistoryToHtml : HistoryExport
    {
        /// <summary>
        /// Read only when _savePath is still null at export time, to pick the default export
        /// folder; the parameterless constructor leaves it at the enum's default value.
        /// </summary>
        private DataCategory _dataCategory;

        public ChatHistoryToHtml()
        {

        }
        public ChatHistoryToHtml(DataCategory dataCategory)
        {
            _dataCategory = dataCategory;
        }

        /// <summary>
        /// The base export step runs first; after it, _savePath falls back to the category's export
        /// path if nothing has set it yet.
        /// </summary>
        public override void HistoryToExport()
        {
            base.HistoryToExport();
            if (_savePath == null)
            {
                _savePath = ExportBase.GetExportPath(_dataCategory);
            }
            // _count holds the number of chats for progress reporting, but _index only advances
            // for chats that are actually written. Chats that are skipped or have a null MsgList
            // do not move it.
            _count = socialDetailModel.ChatCollection.Count();
            foreach (var chat in socialDetailModel.ChatCollection)
            {
                // CheckThread runs once per chat, before the skip and stop tests, so those flags
                // are checked between chats and never while a chat is being written.
                CheckThread();
                if (IsSkip)
                {
                    // A skipped chat is still reported to ResultDataManager as NotExport, so the
                    // results list shows it.
                    ResultDataManager.Instance.Record(TransmissionType.Request, EnumTransferResult.NotExport, chat);
                    continue;
                }
                if (chat.MsgList == null)
                {
                    continue;
                }
                // On stop, every file under _savePath, including those in subfolders, is deleted
                // before the loop ends, so chats already written do not survive. CleanExportPath
                // then runs after the loop.
                if (stopFlag)
                {
                    var files = Directory.GetFiles(_savePath, "*.*", SearchOption.AllDirectories);
                    foreach (var file in files)
                    {
                        File.Delete(file);
                    }
                    break;
                }
                AddSignleWhatsAppChat(chat);
                _index++;
                ProgressValueEvent();
            }
            if (stopFlag)
            {
                CleanExportPath();
            }
        }

        /// <summary>
        /// Picks a document type from a file name by substring, testing the keys in a fixed order:
        /// pdf, xls, doc, txt, ppt. For example, "report.docx" contains ".doc" and gives doc, and
        /// "sheet.xlsx" gives xls. A name with no match, or a null or empty name, gives generic.
        /// </summary>
        private string GetWhatsAppMediaType(string docName)
        {
            if (string.IsNullOrEmpty(docName))
            {
                return WhatsAppDocType.generic;
            }
            if (docName.Contains(".pdf"))
            {
                return WhatsAppDocType.pdf;
            }
            else if (docName.Contains(".xls"))
            {
                return WhatsAppDocType.xls;
            }
            else if (docName.Contains(".doc"))
            {
                return WhatsAppDocType.doc;
            }
            else if (docName.Contains(".txt"))
            {
                return WhatsAppDocType.txt;
            }
            else if (docName.Contains(".ppt"))
            {
                return WhatsAppDocType.ppt;
            }
            return WhatsAppDocType.generic;
        }

        /// <summary>
        /// Same mapping as GetWhatsAppMediaType, but it tests a MIME type string for the words pdf,
        /// excel, word, text and powerpoint, in that order. mimeType must not be null, because
        /// Contains is called on it directly.
        /// </summary>
        private string GetWhatsAppMimeType(string mimeType)
        {
            if (mimeType.Contains("pdf"))
            {
                return WhatsAppDocType.pdf;
            }
            else if (mimeType.Contains("excel"))
            {
                return WhatsAppDocType.xls;
            }
            else if (mimeType.Contains("word"))
            {
                return WhatsAppDocType.doc;
            }
            else if (mimeType.Contains("text"))
            {
                return WhatsAppDocType.txt;
            }
            else if (mimeType.Contains("powerpoint"))
            {
                return WhatsAppDocType.ppt;
            }
            return WhatsAppDocType.generic;
        }

        /// <summary>
        /// Builds one chat's HTML page. If the WhatsApp template cannot be loaded, nothing is
        /// written and no success count is added.
        /// </summary>
        private void AddSignleWhatsAppChat(SocialChatModel chat)
        {
            byte[] dataBytes = GetWhatsAppHtmlData();
            if (dataBytes != null)
            {
                // Attachments and vCards go into newSavePath. Links to them are later built as
                // "parent folder name/file name", a relative path that resolves only while that
                // folder sits beside the HTML file.
                string newSavePath = GetNewSavePath(_savePath, @"\Attachment");
                Directory.CreateDirectory(newSavePath);
                string iconBasePath = Path.Combine(_savePath, "Head Portrait");
                Directory.CreateDirectory(iconBasePath);
                // The avatar file is named after the hash code of a new GUID, so each export
                // writes a separate file. The file exists only when the chat has IconBytes, and
                // chat_icon is set only in that case.
                string iconPath = Path.Combine(iconBasePath, Guid.NewGuid().GetHashCode() + ".png");
                if (chat.IconBytes != null)
                {
                    File.WriteAllBytes(iconPath, chat.IconBytes);
                }
                bool isDayShow = false;
                DateTime? currentDay = null;
                var messageList = new List<WhatsAppMessageModel>();

                foreach (var msg in chat.MsgList)
                {
                    if (msg.IsChecked == true)
                    {
                        // A date separator is inserted before the first checked message and again
                        // whenever the date differs from the previous checked message.
                        if (currentDay != msg.MsgDatetime.Date)
                        {
                            currentDay = msg.MsgDatetime.Date;
                            isDayShow = true;
                        }
                        // The separator is a system entry with warning false and the date as
                        // yyyy-MM-dd. Real System messages are set to warning true, which lets the
                        // template tell the two apart.
                        if (isDayShow)
                        {
                            WhatsAppMessageModel whatsAppMessageModel = new WhatsAppMessageModel()
                            {
                                type = WhatsAppMessageType.system,
                                warning = false,
                                text = msg.MsgDatetime.ToString("yyyy-MM-dd"),
                            };
                            messageList.Add(whatsAppMessageModel);
                            isDayShow = false;
                        }

                        // Text, direction and an HH:mm time are filled in for every checked
                        // message. The switch below sets type and the fields that depend on it,
                        // and may overwrite text.
                        WhatsAppMessageModel chatModel = new WhatsAppMessageModel()
                        {
                            text = msg.MsgText,
                            fromMe = msg.IsSend,
                            time = msg.MsgDatetime.ToString("HH:mm"),
                        };
                        // A file is copied only when AttachUri names a file that exists on disk.
                        // If the file is missing, the message is still exported, but without a
                        // url.
                        if (msg.AttachUri != null && new FileInfo(msg.AttachUri).Exists)
                        {
                            string newFileName = Utilities.CorrectString.CorrectStringTool.TryGetFileName(msg.AttachFileName);
                            // When no file name can be derived, a GUID in "N" format is used
                            // instead: 32 hex digits with no dashes.
                            if (string.IsNullOrEmpty(newFileName))//文件名不存在时赋guid值
                            {
                                var guid = Guid.NewGuid();
                                newFileName = guid.ToString("N");
                            }
                            var availableFilePath = Utilities.FileOperation.FileTool.GetAvailableFilePath(newSavePath, newFileName);
                            Utilities.FileOperation.FileTool.CopyFile(msg.AttachUri, availableFilePath);
                            // url is set only if the copy left a file at the target path, so a
                            // failed copy yields a message with no link.
                            if (availableFilePath.IsExistsFile())
                            {
                                chatModel.url = Directory.GetParent(availableFilePath).Name + @"/" + Path.GetFileName(availableFilePath);
                            }
                        }
                        // A message without a WAMessage (a deep scan's recovered record) is written with its type only.
                        var waMessage = msg.OriginalData as WAMessage;
                        //判断消息类型
                        switch (msg.MsgType)
                        {
                            // Each case sets the template's message type. Cases marked by
                            // waMessage == null stop after setting the type, because the extra
                            // fields all come from the WAMessage.
                            case MsgTypeEnum.Text:
                                chatModel.type = WhatsAppMessageType.text;
                                break;
                            case MsgTypeEnum.Image:
                            case MsgTypeEnum.ImageRemark:
                                if (waMessage == null) { chatModel.type = WhatsAppMessageType.image; break; }
                                // Stickers则为贴图
                                if (waMessage.MessageType == MessageType.Image_LotteryStickers
                                    || waMessage.MessageType == MessageType.Sticker)
                                    chatModel.type = WhatsAppMessageType.face;
                                else
                                    chatModel.type = WhatsAppMessageType.image;
                                break;
                            case MsgTypeEnum.Video:
                            case MsgTypeEnum.VideoRemark:
                                chatModel.type = WhatsAppMessageType.video;
                                if (waMessage == null) break;
                                // Width and height come from the underlying message's Android
                                // media data and are read with .Value, so both must be present for
                                // a video message that carries one.
                                chatModel.videoWidth = waMessage.Media.AndroidData.width.Value;
                                chatModel.videoHeight = waMessage.Media.AndroidData.height.Value;
                                // The video thumbnail is written as thumbnail/{message_row_id}.png
                                // under _savePath, and that relative path is what the page
                                // receives. Two videos with the same row id would write to the
                                // same file.
                                var thumbnailAndroidData = waMessage.ThumbnailAndroidData;
                                if (thumbnailAndroidData != null && thumbnailAndroidData.thumbnail != null)
                                {
                                    var thumbnailPath = Path.Combine(_savePath, "thumbnail");
                                    Directory.CreateDirectory(thumbnailPath);
                                    File.WriteAllBytes(Path.Combine(thumbnailPath, $"{thumbnailAndroidData.message_row_id}.png"), thumbnailAndroidData.thumbnail);
                                    chatModel.videoThumbnailPath = $"thumbnail/{thumbnailAndroidData.message_row_id}.png";
                                }
                                break;
                            case MsgTypeEnum.Audio:
                            case MsgTypeEnum.Voice:
                                chatModel.type = WhatsAppMessageType.audio;
                                break;
                            // GIFs are exported as video entries, without the width, height and
                            // thumbnail that real videos receive.
                            case MsgTypeEnum.Gif:
                            case MsgTypeEnum.GifRemark:
                                chatModel.type = WhatsAppMessageType.video;
                                break;
                            case MsgTypeEnum.Location:
                                chatModel.type = WhatsAppMessageType.location;
                                if (waMessage == null) break;
                                // Coordinates are copied straight from the WAMessage's Media, so
                                // for a location message Media is expected to be present whenever
                                // waMessage is.
                                chatModel.latitude = waMessage.Media.Latitude;
                                chatModel.longtitude = waMessage.Media.Longitude;
                                break;
                            case MsgTypeEnum.Contact:
                            case MsgTypeEnum.Contacts:
                                chatModel.type = WhatsAppMessageType.contact;
                                // Contact details need both the WAMessage and its Media; without
                                // them the entry keeps only the contact type.
                                if (waMessage?.Media == null) break;
                                chatModel.contactName = waMessage.Media.VCardName;
                                if (waMessage.Media.VCardString != null)
                                {
                                    // The vCard is split on newlines, and the first line beginning
                                    // with "FN:" supplies contactNumber with those three
                                    // characters removed. For example, a line "FN:xyz" yields
                                    // "xyz". If no such line exists, contactNumber stays unset.
                                    var vCardsplit = waMessage.Media.VCardString.Split('\n');
                                    if (vCardsplit.FirstOrDefault(v => v.StartsWith("FN:")) != null)
                                    {
                                        chatModel.contactNumber = vCardsplit.First(v => v.StartsWith("FN:")).Substring(3);
                                    }
                                }
                                else
                                {
                                    chatModel.contactNumber = waMessage.Media.VCardString;
                                }



                                // Create vcard file
                                var contactFileName = Utilities.CorrectString.CorrectStringTool.TryGetFileNameWithoutExtension(chatModel.contactName);
                                // The vCard file name comes from contactName, or from a GUID when
                                // contactName gives no usable name. ".vcf" is appended, and the
                                // name is passed through GetAvailableFilePath under the attachment
                                // folder.
                                if (string.IsNullOrEmpty(contactFileName))//文件名不存在时赋guid值
                                {
                                    var guid = Guid.NewGuid();
                                    contactFileName = guid.ToString("N");
                                }
                                contactFileName += ".vcf";
                                var vcardFileName = Utilities.FileOperation.FileTool.GetAvailableFilePath(newSavePath, contactFileName);
                                // The raw VCardString is saved as UTF-8, or an empty file is
                                // written when it is null, and url then links to that file.
                                File.WriteAllBytes(vcardFileName, Encoding.UTF8.GetBytes(waMessage.Media.VCardString ?? string.Empty));
                                if (vcardFileName.IsExistsFile())
                                {
                                    chatModel.url = Directory.GetParent(vcardFileName).Name + @"/" + Path.GetFileName(vcardFileName);
                                }
                                break;
                            case MsgTypeEnum.File:
                            case MsgTypeEnum.Document:
                                chatModel.type = WhatsAppMessageType.doc;
                                // Document details prefer the message's own Media: its name, its
                                // size formatted by UnitTool, and a type taken from its MIME type.
                                // Without Media, the WAMessage text is used as the name, the size
                                // is fixed at "0KB" and the type is guessed from the name's
                                // extension.
                                if (waMessage == null && msg.Media == null) break;
                                if (msg.Media == null)
                                {
                                    chatModel.docName = waMessage.Text;
                                    chatModel.docSize = "0KB";
                                    chatModel.docType = GetWhatsAppMediaType(chatModel.docName);
                                }
                                else
                                {
                                    chatModel.docName = msg.Media.MediaName;
                                    chatModel.docSize = UnitTool.GetFileSizeString(msg.Media.FileSize, 1);
                                    chatModel.docType = GetWhatsAppMimeType(msg.Media.MimeType);
                                }
                                break;
                            case MsgTypeEnum.System:
                                chatModel.type = WhatsAppMessageType.system;
                                chatModel.warning = true;
                                break;
                            // msg.Link must be non-null for link messages, since its Url and Title
                            // are read without a check. The link title replaces the message text.
                            case MsgTypeEnum.Link:
                                chatModel.type = WhatsAppMessageType.link;
                                chatModel.url = msg.Link.Url;
                                chatModel.text = msg.Link.Title;
                                break;
                            case MsgTypeEnum.CircleVideo:
                                chatModel.type = WhatsAppMessageType.circle_video;
                                break;
                            // For votes, the message text becomes the title and text is cleared.
                            // Option counts and their total are parsed from the VoteData entries,
                            // and the two resource strings give the template its singular and
                            // plural count labels.
                            case MsgTypeEnum.Vote:
                                chatModel.type = WhatsAppMessageType.vote;
                                chatModel.title = msg.MsgText;
                                chatModel.text = null;
                                chatModel.totalCount = GetTotalCount(msg.VoteAndroidDatas);
                                chatModel.countText = ResourceManager.GetResourceValue("whatsApp_Option_Ticket_Count");
                                chatModel.countTexts = ResourceManager.GetResourceValue("whatsApp_Option_Ticket_Counts");
                                chatModel.subs = GetSubVote(msg.VoteAndroidDatas);
                                break;
                            // Types not listed, such as Call, are added with no type set, so the
                            // template decides how to show them.
                            default:
                                break;
                        }
                        messageList.Add(chatModel);
                    }
                }
                WhatsAppChatModel whatsAppChatModel = new WhatsAppChatModel();
                whatsAppChatModel.chat_list = messageList;
                // The page header uses the chat's Account and falls back to ChatTitle when Account
                // is null.
                whatsAppChatModel.chat_name = chat.Account ?? chat.ChatTitle;
                if (File.Exists(iconPath))
                {
                    DirectoryInfo parent = Directory.GetParent(iconPath);
                    whatsAppChatModel.chat_icon = parent.Name + @"/" + Utilities.CorrectString.CorrectStringTool.TryGetFileName(iconPath);
                }
                var jsonStr = "";
                // DataContractJsonSerializer writes the model as UTF-8 JSON into memory, and the
                // stream is rewound so that it can be read back as a string.
                using (MemoryStream stream2 = new MemoryStream())
                {
                    new DataContractJsonSerializer(typeof(WhatsAppChatModel)).WriteObject(stream2, whatsAppChatModel);
                    stream2.Position = 0L;
                    using (StreamReader sr = new StreamReader(stream2, Encoding.UTF8))
                    {
                        jsonStr = sr.ReadToEnd();
                    }
                }
                // The template is decoded as UTF-8 and every REPLACE_DATA marker is replaced with
                // the JSON text.
                var text = Encoding.UTF8.GetString(dataBytes).Replace("REPLACE_DATA", jsonStr);

                // The HTML file is named from the chat title through GetAttFileName, and
                // GetAvailableFilePath is applied before writing.
                var saveFilePath = Path.Combine(_savePath, Utilities.CorrectString.CorrectStringTool.GetAttFileName(chat.ChatTitle) + ".html");
                saveFilePath = Utilities.FileOperation.FileTool.GetAvailableFilePath(saveFilePath);
                File.WriteAllBytes(saveFilePath, Encoding.UTF8.GetBytes(text));

                // Success is reported in blocks of 100, counted over the whole MsgList, not only
                // the checked messages. For example, 250 messages give count 2: the first call
                // adds 100 and the last adds 250 − 100 = 150. With 80 messages count is 0, so a
                // single final call adds all 80. A count is added only when OnSignleFileExported
                // returns true.
                var count = (int)Math.Floor(chat.MsgList.Count / 100.0);
                if (count == 0)
                {
                    var res = OnSignleFileExported(1, true, saveFilePath);
                    if (res == true)
                    {
                        ResultDataManager.Instance.AddSuccessCount(chat.MsgList.Count);
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        var res = OnSignleFileExported(i + 1, i == count - 1, saveFilePath);
                        if (res == true)
                        {
                            if (i < count - 1)
                            {
                                ResultDataManager.Instance.AddSuccessCount(100);
                            }
                            else
                            {
                                ResultDataManager.Instance.AddSuccessCount(chat.MsgList.Count - i * 100);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Converts each VoteData into an option title with its count. VoteCount must be an integer
        /// string, because int.Parse throws on anything else, and a null collection throws as well.
        /// </summary>
        private List<WhatsAppVoteSub> GetSubVote(ObservableCollection<VoteData> voteAndroidDatas)
        {
            var res = new List<WhatsAppVoteSub>();
            foreach (var item in voteAndroidDatas)
            {
                res.Add(new WhatsAppVoteSub() { title = item.OptionName, count = int.Parse(item.VoteCount) });
            }
            return res;
        }

        /// <summary>
        /// Adds up the parsed vote counts of all options. For example, counts "3" and "5" give 8.
        /// The same parsing rules apply as in GetSubVote.
        /// </summary>
        private int GetTotalCount(ObservableCollection<VoteData> voteAndroidDatas)
        {
            int sum = 0;
            foreach (var item in voteAndroidDatas)
            {
                sum += int.Parse(item.VoteCount);
            }
            return sum;
        }

        /// <summary>
        /// Builds a page from the generic template. REPLACE_STYLE is filled with HtmlStyle's CSS,
        /// and REPLACE_DATA with the chat's messages. Any exception is caught and ignored, so a
        /// failure produces no file and no error.
        /// </summary>
        private void AddSignleChat(SocialChatModel chat)
        {
            try
            {
                var htmlData = GetHtmlData();
                if (htmlData != null)
                {
                    var text = Encoding.UTF8.GetString(htmlData);
                    var style = HtmlStyle.GetHtmlStyle();
                    text = text.Replace("REPLACE_STYLE", style);
                    var newChatList = new List<ChatModel>();
                    foreach (var msg in chat.MsgList)
                    {
                        // A message that has children is replaced by its checked children, through
                        // CreatePrintModel. It is not added itself, even if it is checked.
                        if (msg.MesChild != null && msg.MesChild.Any())
                        {
                            CreatePrintModel(newChatList, msg);
                        }
                        else if (msg.IsChecked != null)
                        {
                            // Messages whose IsChecked is null are left out, the same as unchecked
                            // ones.
                            if (msg.IsChecked == true)
                            {
                                ChatModel chatModel = new ChatModel();
                                chatModel._attachmentFileName = msg.AttachFileName;
                                chatModel._attachmentRealPath = msg.AttachUri;
                                chatModel.ThumbnailPath = msg.DownloadedAttachment?.SavePath;
                                chatModel.AttachmentPath = msg.AttachUri;
                                chatModel.ChatMessage = msg.MsgText;
                                chatModel.ChatTimeString = msg.MsgDateStr;
                                chatModel.ChatType = msg.IsSend == true ? ChatType.RIGHT : ChatType.LEFT;
                                //判断消息类型
                                switch (msg.MsgType)
                                {
                                    case MsgTypeEnum.Text:
                                        chatModel.AttachmentType = AttachmentType.Text;
                                        break;
                                    case MsgTypeEnum.Image:
                                    case MsgTypeEnum.ImageRemark:
                                        chatModel.AttachmentType = AttachmentType.Image;
                                        // For images, videos and audio, ThumbnailPath is
                                        // overwritten with the attachment path. GIFs use the
                                        // separate thumbnail URI. Files and contacts point to
                                        // icons under the img folder, which ExportResource fills
                                        // below.
                                        chatModel.ThumbnailPath = msg.AttachUri;
                                        break;
                                    case MsgTypeEnum.Video:
                                    case MsgTypeEnum.VideoRemark:
                                        chatModel.AttachmentType = AttachmentType.Video;
                                        chatModel.ThumbnailPath = msg.AttachUri;
                                        break;
                                    case MsgTypeEnum.Gif:
                                    case MsgTypeEnum.GifRemark:
                                        chatModel.ThumbnailPath = msg.AttachThumbUri;
                                        chatModel.AttachmentType = AttachmentType.Image;
                                        break;
                                    case MsgTypeEnum.Audio:
                                        chatModel.AttachmentType = AttachmentType.Audio;
                                        chatModel.ThumbnailPath = msg.AttachUri;
                                        break;
                                    case MsgTypeEnum.Location:
                                        chatModel.AttachmentType = AttachmentType.Location;
                                        break;
                                    case MsgTypeEnum.File:
                                        chatModel.AttachmentType = AttachmentType.Files;
                                        chatModel.ThumbnailPath = Path.Combine(_savePath, "img", "file.png");
                                        break;
                                    case MsgTypeEnum.Contact:
                                        chatModel.AttachmentType = AttachmentType.Card;
                                        chatModel.ThumbnailPath = Path.Combine(_savePath, "img", "contact.png");
                                        break;
                                    case MsgTypeEnum.Call:
                                        // Calls and system messages are centred. System entries
                                        // also lose their attachment name and real path.
                                        chatModel.ChatType = ChatType.CENTER;
                                        break;
                                    case MsgTypeEnum.System:
                                        chatModel.ChatType = ChatType.CENTER;
                                        chatModel._attachmentFileName = null;
                                        chatModel._attachmentRealPath = null;
                                        break;
                                    case MsgTypeEnum.Document:
                                        chatModel.AttachmentType = AttachmentType.Files;
                                        chatModel.ThumbnailPath = Path.Combine(_savePath, "img", "file.png");
                                        break;
                                    default:
                                        break;
                                }
                                newChatList.Add(chatModel);
                            }
                        }
                    }
                    // The shared icons are written to _savePath/img, which the thumbnail paths
                    // above point into.
                    ExportResource(Path.Combine(_savePath, "img"));
                    var jsonStr = "";
                    using (MemoryStream stream2 = new MemoryStream())
                    {
                        new DataContractJsonSerializer(typeof(List<ChatModel>)).WriteObject(stream2, newChatList);
                        stream2.Position = 0L;
                        using (StreamReader sr = new StreamReader(stream2, Encoding.UTF8))
                        {
                            jsonStr = sr.ReadToEnd();
                        }
                    }
                    // The data is written as a JavaScript object literal with single-quoted keys,
                    // not strict JSON. The message list and the JSON-escaped chat title go into
                    // it, and chattype is always 'Message'.
                    var data = string.Format("{0}'chatlist':{1},'chatname':{2},'chattype':'{3}'{4}", "{", jsonStr, ToJsonString(chat.ChatTitle), "Message", "}");
                    text = text.Replace("REPLACE_DATA", data);
                    // The output path comes from GetNewSavePath, using the raw chat title plus
                    // ".html". FileMode.Create overwrites any file already at that path.
                    using (var fs = new FileStream(GetNewSavePath(Path.Combine(_savePath, chat.ChatTitle), ".html"), FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                    {
                        var dataBytes = Encoding.UTF8.GetBytes(text);
                        fs.Write(dataBytes, 0, dataBytes.Length);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Serializes a string as a JSON string literal, with quotes and escapes, so that it can be
        /// placed directly into the object literal. A null value is written as "".
        /// </summary>
        private static string ToJsonString(string value)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(string)).WriteObject(stream, value ?? string.Empty);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Adds the checked children of Msg to newList. A child is added only if it has a saved
        /// downloaded attachment or non-empty text.
        /// </summary>
        private void CreatePrintModel(List<ChatModel> newList, SocialMsgModel Msg)
        {
            foreach (var msg in Msg.MesChild)
            {
                if (msg.IsChecked != null)
                {
                    if (msg.IsChecked == true)
                    {
                        if (!string.IsNullOrEmpty(msg.DownloadedAttachment?.SavePath) || !string.IsNullOrEmpty(msg.MsgText))
                        {
                            ChatModel chatModel = new ChatModel();
                            chatModel._attachmentFileName = msg.AttachFileName;
                            if (!string.IsNullOrWhiteSpace(msg.AttachFileName))
                            {
                                // The real path joins the child's thumbnail URI with its
                                // attachment file name, so AttachThumbUri must be non-null
                                // whenever AttachFileName is set.
                                chatModel._attachmentRealPath = Path.Combine(msg.AttachThumbUri, msg.AttachFileName);
                            }
                            chatModel.ThumbnailPath = msg.DownloadedAttachment?.SavePath;
                            // AttachmentPath is taken from the parent message, not from the child,
                            // so every child of one parent shares it.
                            chatModel.AttachmentPath = Msg.AttachUri;
                            chatModel.ChatMessage = msg.MsgText;
                            chatModel.ChatTimeString = msg.MsgDateStr;
                            chatModel.ChatType = msg.IsSend == true ? ChatType.RIGHT : ChatType.LEFT;
                            //判断消息类型
                            switch (msg.MsgType)
                            {
                                case MsgTypeEnum.Call:
                                    chatModel.ChatType = ChatType.CENTER;
                                    break;
                                case MsgTypeEnum.Text:
                                    chatModel.AttachmentType = AttachmentType.Text;
                                    break;
                                case MsgTypeEnum.Gif:
                                case MsgTypeEnum.GifRemark:
                                    chatModel.AttachmentType = AttachmentType.Image;
                                    break;
                                case MsgTypeEnum.Image:
                                case MsgTypeEnum.ImageRemark:
                                    chatModel.AttachmentType = AttachmentType.Image;
                                    break;
                                case MsgTypeEnum.Video:
                                case MsgTypeEnum.VideoRemark:
                                    chatModel.AttachmentType = AttachmentType.Video;
                                    // Video children always show the generic video icon from img
                                    // rather than a real thumbnail.
                                    chatModel.ThumbnailPath = Path.Combine(_savePath, "img", "file_video.png");
                                    break;
                                case MsgTypeEnum.Audio:
                                    chatModel.AttachmentType = AttachmentType.Audio;
                                    break;
                                case MsgTypeEnum.Location:
                                    chatModel.AttachmentType = AttachmentType.Location;
                                    break;
                                case MsgTypeEnum.Contact:
                                    chatModel.AttachmentType = AttachmentType.Card;
                                    chatModel.ThumbnailPath = Path.Combine(_savePath, "img", "contact.png");
                                    break;
                                case MsgTypeEnum.File:
                                    chatModel.AttachmentType = AttachmentType.Files;
                                    chatModel.ThumbnailPath = Path.Combine(_savePath, "img", "file.png");
                                    break;
                                case MsgTypeEnum.Document:
                                    chatModel.AttachmentType = AttachmentType.Files;
                                    chatModel.ThumbnailPath = Path.Combine(_savePath, "img", "file.png");
                                    break;
                                case MsgTypeEnum.System:
                                    chatModel.ChatType = ChatType.CENTER;
                                    chatModel._attachmentFileName = null;
                                    chatModel._attachmentRealPath = null;
                                    break;
                                default:
                                    break;
                            }
                            // Set explicitly after the switch, because AttachmentTypeString caches
                            // its first computed value and would otherwise keep a stale type.
                            chatModel.AttachmentTypeString = chatModel.AttachmentType.ToString();
                            newList.Add(chatModel);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Reads the embedded generic template fully into memory in chunks of 1 MiB. It returns
        /// null if the resource is missing or reading fails, and callers then skip writing.
        /// </summary>
        private byte[] GetHtmlData()
        {
            byte[] dataBytes = null;
            try
            {
                var sr = Assembly.GetExecutingAssembly().GetManifestResourceStream("Service.Export.Tool.Resource.HtmlData");
                if (sr != null)
                {
                    using (MemoryStream msRead = new MemoryStream())
                    {
                        byte[] bytes = new byte[1024 * 1024];
                        int length;
                        while ((length = sr.Read(bytes, 0, bytes.Length)) > 0)
                        {
                            msRead.Write(bytes, 0, length);
                        }
                        dataBytes = msRead.ToArray();
                    }
                    sr.Dispose();
                    sr.Close();
                }
            }
            catch (Exception)
            {
            }
            return dataBytes;
        }

        /// <summary>
        /// Same loading as GetHtmlData, but for the WhatsApp template. A failure is logged as a
        /// trace warning, and null is returned.
        /// </summary>
        private byte[] GetWhatsAppHtmlData()
        {
            byte[] dataBytes = null;
            try
            {
                var sr = Assembly.GetExecutingAssembly().GetManifestResourceStream("Service.Export.Tool.Resource.WhatsAppHtmlData");
                if (sr != null)
                {
                    using (MemoryStream msRead = new MemoryStream())
                    {
                        byte[] bytes = new byte[1024 * 1024];
                        int length;
                        while ((length = sr.Read(bytes, 0, bytes.Length)) > 0)
                        {
                            msRead.Write(bytes, 0, length);
                        }
                        dataBytes = msRead.ToArray();
                    }
                    sr.Dispose();
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning("get whatsapp template ex: " + ex.Message);
            }
            return dataBytes;
        }
    }

    /// <summary>
    /// Only members marked DataMember reach the JSON, under the names type, time, thumbnail,
    /// mimetype, path and text. The other fields stay in memory.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class ChatModel
    {
        /// <summary>
        /// The setter discards its value, so the serialized type always reflects the current
        /// ChatType.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "type")]
        public string ChatTypeString { get { return ChatType.ToString(); } set { } }

        [NonSerialized]
        public ChatType ChatType;

        [System.Runtime.Serialization.DataMemberAttribute(Name = "time")]
        public string ChatTimeString
        {
            // When no string has been set, the getter formats ChatTime as "HH:mm:ss yyyy/MM/dd"
            // and caches the result. After that, changes to ChatTime no longer affect it. A null
            // ChatTime with no string set gives null.
            get
            {
                if (string.IsNullOrEmpty(_chatTimeString))
                {
                    _chatTimeString = ChatTime?.ToString("HH:mm:ss yyyy/MM/dd");
                }
                return _chatTimeString;
            }
            set { _chatTimeString = value; }
        }

        [NonSerialized]
        public DateTime? ChatTime;

        [System.Runtime.Serialization.DataMemberAttribute(Name = "thumbnail")]
        [System.ComponentModel.Description("缩略图路径")]//thumbnail
        public string ThumbnailPath;

        /// <summary>
        /// DataContract serializers include non-public members marked DataMember, so this internal
        /// property is still written. Its value is cached on first read.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "mimetype")]
        [System.ComponentModel.Description("附件类型")]
        internal string AttachmentTypeString
        {
            get
            {
                if (string.IsNullOrEmpty(_attachmentTypeString))
                {
                    _attachmentTypeString = AttachmentType.ToString();
                }
                return _attachmentTypeString;
            }
            set { _attachmentTypeString = value; }
        }

        [NonSerialized]
        public AttachmentType AttachmentType;

        [System.Runtime.Serialization.DataMember(Name = "path")]
        [System.ComponentModel.Description("附件在本地的路径")]
        internal string AttachmentPath;//attachment

        [NonSerialized]
        public string _attachmentRealPath;

        [NonSerialized]
        public string _attachmentFileName;

        [System.Runtime.Serialization.DataMember(Name = "text")]
        [System.ComponentModel.Description("聊天内容")]
        public string ChatMessage;//text

        /// <summary>
        /// Initialized to an empty list for each instance and left out of the JSON.
        /// </summary>
        [NonSerialized]
        [System.ComponentModel.Description("同一个聊天中的附件")]
        public List<ChatModel> SameChatList = new List<ChatModel>();

        private string _attachmentTypeString;

        private string _chatTimeString;

    }
}
