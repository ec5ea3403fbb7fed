/*
 * Converts Android chat data for two targets. For the device, SMS chats from either source model
 * become IMBSMSChat protobuf objects, ready-made ones pass through unchanged, and LINE and
 * WhatsApp chats are left out. For the PC, IMBSMSChat, WhatsApp, LINE and SMS DAL chats each
 * become a SocialChatModel, all gathered inside one SocialDetailModel, with message dates and
 * types normalized. When an IMBSMSChat is converted for the PC, a DownloadModel is also queued on
 * the Attachments list for each of its attachments, and the caller reads that list after
 * conversion.
 */
using DB.AndroidDataBase.Model.InfomationModel;
using Project.DB.WhatsApp.Model;
using Project.Enums.Data;
using Service.Export.Enums;
using Service.Export.Model;
using Service.Export.Model.SocailModel;
using SqliteDAO.Model;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utilities.Converts;
using Utilities.Extensions;
using Utilities.FileOperation;
using Utilities.TimeStamp;

namespace Service.Export.ExportService.Android.DataConvert
{
    internal class ConvertChat : ConvertBase
    {
        public ConvertChat()
        {
            Attachments = new List<DownloadModel>();
        }
        /// <summary>
        /// Download jobs are added here by CreateChat for IMBSMSChat. The list is created once per
        /// instance and nothing here clears it, so jobs build up across every
        /// ConvertToExportToPCModel call on the same converter.
        /// </summary>
        internal List<DownloadModel> Attachments;
        /// <summary>
        /// 转换ExportToDeviceModel类型
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        internal override List<object> ConvertToExportToDeviceModel(List<object> list)
        {
            var getResult = new List<object>();
            foreach (var catContact in list)
            {
                // LINE and WhatsApp chats have no device form in this path and are skipped.
                // Anything that is not one of the three SMS shapes is dropped as well.
                if (!(catContact is LineChatDALModel) && !(catContact is WAChatDALModel))
                {
                    if (catContact is SMSChatDALModel dalModel)
                    {
                        getResult.Add(CreateMessageModel(dalModel));
                    }
                    else if (catContact is SMSChatModel messageModel)
                    {
                        getResult.Add(CreateMessageModel(messageModel));
                    }
                    else if (catContact is IMBSMSChat chatContact)
                    {
                        getResult.Add(chatContact);
                    }
                }
            }
            return getResult.OfType<object>().ToList();
        }

        /// <summary>
        /// Builds a WhatsApp database chat from a DAL chat. Each message date goes through
        /// ConvertDateTimeAuto and each type goes through MatchWAType. A null message list gives a
        /// chat with no messages.
        /// </summary>
        private Project.DB.WhatsApp.Model.WAChat CreateWhatsAppModel(WAChatDALModel model)
        {
            var chat = new Project.DB.WhatsApp.Model.WAChat { ChatName = model.ContactNames };
            model.MsgModelList?.ForEach(p =>
            {
                var msg = new WAMessage
                {
                    FromMe = p.IsFromMe == 0,
                    Text = p.MsgText,
                    MessageDate = p.MsgDate.ConvertDateTimeAuto(),
                    MessageType = MatchWAType(p.MessageType.GetHashCode())
                };
                chat.Messages.Add(msg);
            });
            return chat;
        }

        /// <summary>
        /// Maps a WhatsApp message type code onto the database MessageType. Codes without a case,
        /// Image1 among them, fall back to TextMessage, which is also the starting value.
        /// </summary>
        private Project.DB.WhatsApp.Model.MessageType MatchWAType(int code)
        {
            var getResult = Project.DB.WhatsApp.Model.MessageType.TextMessage;
            switch (code)
            {
                case (int)WhatsAppMsgType.Text:
                    {
                        getResult = Project.DB.WhatsApp.Model.MessageType.TextMessage;
                        break;
                    }
                case (int)WhatsAppMsgType.Image:
                    {
                        getResult = Project.DB.WhatsApp.Model.MessageType.ImageMessage;
                        break;
                    }
                case (int)WhatsAppMsgType.Audio:
                    {
                        getResult = Project.DB.WhatsApp.Model.MessageType.AudioMessage;
                        break;
                    }
                case (int)WhatsAppMsgType.Video:
                    {
                        getResult = Project.DB.WhatsApp.Model.MessageType.VideoMessage;
                        break;
                    }

                case (int)WhatsAppMsgType.Contact:
                    {
                        getResult = Project.DB.WhatsApp.Model.MessageType.ContactMessage;
                        break;
                    }

                case (int)WhatsAppMsgType.Location:
                    {
                        getResult = Project.DB.WhatsApp.Model.MessageType.LocationMessage;
                        break;
                    }
                case (int)WhatsAppMsgType.System:
                    {
                        getResult = Project.DB.WhatsApp.Model.MessageType.SystemMessage;
                        break;
                    }
                case (int)WhatsAppMsgType.Voip:
                    {
                        getResult = Project.DB.WhatsApp.Model.MessageType.CallMessage;
                        break;
                    }
            }
            return getResult;
        }
        private IMBSMSChat CreateMessageModel(SMSChatDALModel model)
        {
            // CName holds the address and CLastName holds the chat's own SmsText snippet. Each
            // message copies its text, date and SmsType unchanged, so SmsType must already use the
            // kind codes that CreateChat reads, where 2 means sent.
            var msg = new IMBSMSChat { CName = model.Address, CLastName = model.SmsText };
            model?.MessageList.ForEach(p =>
            {
                var ms = new IMBSMSChat.Types.Message
                {
                    MName = p.SmsText,
                    MDate = p.Date,
                    MKindType = p.SmsType
                };
                msg.SmsMessage.Add(ms);
            });
            return msg;
        }

        private IMBSMSChat CreateMessageModel(SMSChatModel model)
        {
            // The message count and the snippet are taken from MsgModelList; the snippet is the
            // text of its last message.
            var msg = new IMBSMSChat
            {
                CDate = model.LastMsgDate,
                CMessageCount = model.MsgModelList.Count,
                CLastName = model.MsgModelList.LastOrDefault()?.MsgText,
                CType = model.ChatStyle,
                CName = model.ContactName,
            };
            // One ChatPhone entry is added, and it carries only the contact name.
            msg.ChatPhone.Add(new IMBSMSChat.Types.ChatPhone { PhoneName = model.ContactName });
            model.MsgModelList.ForEach(ct =>
            {
                var iMBSMS = new IMBSMSChat.Types.Message
                {
                    MId = ct.RowId,
                    MChatId = ct.TargetChatId,
                    MDate = (long)TimeStampConverter.ConvertHightToLowTime(ct.MsgDate),
                    MName = ct.MsgText == null ? "" : ct.MsgText,
                    MType = ct.IsAttachments ? 1 : 0,
                    MSubName = ct.Subject ?? "",
                };
                // Kind codes are 1 for received, 2 for sent, and 3 for from me but not sent.
                // CreateChat treats only 2 as sent, so code 3 appears there as not sent.
                if (ct.IsFromMe == 1)
                {
                    if (ct.IsSent == 1)
                    {
                        iMBSMS.MKindType = 2;
                    }
                    else
                    {
                        iMBSMS.MKindType = 3;
                    }
                }
                else
                {
                    iMBSMS.MKindType = 1;
                }
                if (ct.IsAttachments)
                {
                    ct.AttachmentList.ForEach(att =>
                    {
                        // ACid wraps the file name without its extension in angle brackets, while
                        // ACl keeps it bare. For example, "photo.jpg" gives "<photo>" and "photo".
                        // A null or empty MimeType becomes "".
                        var attachment = new IMBSMSChat.Types.Message.Types.Attachment
                        {
                            ACt = string.IsNullOrEmpty(att.MimeType) ? "" : att.MimeType,
                            ACid = "<" + Path.GetFileNameWithoutExtension(att.FileName) + ">",
                            ACl = Path.GetFileNameWithoutExtension(att.FileName),
                            APartName = att.FileName,
                            ADate = (long)TimeStampConverter.ConvertHightToLowTime(att.CreateDate),
                            AName = att.FileName,
                            APartId = att.MsgID
                        };
                        // Only the first detail entry supplies APath; without any entry the path
                        // is empty.
                        var attModel = att.AttachDetailList.FirstOrDefault();
                        attachment.APath = attModel?.AttachFilePath ?? string.Empty;
                        // Only the exact lowercase "text/vcard" is rewritten. The ACid "<card>"
                        // then becomes "<card>.vcf".
                        if (attachment.ACt == "text/vcard")
                        {
                            attachment.ACt = "text/x-vcard";
                            attachment.ACid = $"{attachment.ACid}.vcf";
                        }
                        iMBSMS.Attachment.Add(attachment);
                    });
                }
                msg.SmsMessage.Add(iMBSMS);
            });
            return msg;
        }

        /// <summary>
        /// 转换ExportToPCModel类型
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        internal override List<object> ConvertToExportToPCModel(List<object> list)
        {
            var getResult = new List<EMessageModel>();
            // Exactly one EMessageModel wrapping one SocialDetailModel is returned, even when the
            // list is empty or holds nothing convertible. Every chat found is appended to that
            // single detail in input order.
            var item = new SocialDetailModel();
            getResult.Add(new EMessageModel
            {
                SocialData = item
            });
            // savePath is fixed by the first item that is a chat: its category picks the folder
            // (Contact for both SMS forms, otherwise WhatsApp or Line), and later items reuse it
            // whatever their type. For example, a WAChatDALModel followed by an IMBSMSChat puts
            // the SMS attachments under the WhatsApp folder. The directory is created only at that
            // point, so an input without chats creates no folder.
            string savePath = null;
            foreach (var ctobj in list)
            {
                if (ctobj is IMBSMSChat)
                {
                    var model = (IMBSMSChat)ctobj;
                    if (string.IsNullOrEmpty(savePath))
                    {
                        savePath = Path.Combine(ExportBase.GetExportPath(DataCategory.Contact), "Attachment");
                        Directory.CreateDirectory(savePath);
                    }
                    var channel = CreateChat(model, savePath);
                    item.ChatCollection.Add(channel);
                }
                else if (ctobj is WAChatDALModel)
                {
                    var model = (WAChatDALModel)ctobj;
                    if (string.IsNullOrEmpty(savePath))
                    {
                        savePath = Path.Combine(ExportBase.GetExportPath(DataCategory.WhatsApp), "Attachment");
                        Directory.CreateDirectory(savePath);
                    }
                    var channel = CreateChat(model, savePath);
                    item.ChatCollection.Add(channel);
                }
                else if (ctobj is LineChatDALModel)
                {
                    var model = (LineChatDALModel)ctobj;
                    if (string.IsNullOrEmpty(savePath))
                    {
                        savePath = Path.Combine(ExportBase.GetExportPath(DataCategory.Line), "Attachment");
                        Directory.CreateDirectory(savePath);
                    }
                    var channel = CreateChat(model, savePath);
                    item.ChatCollection.Add(channel);
                }
                else if (ctobj is SMSChatDALModel)
                {
                    var model = (SMSChatDALModel)ctobj;
                    if (string.IsNullOrEmpty(savePath))
                    {
                        savePath = Path.Combine(ExportBase.GetExportPath(DataCategory.Contact), "Attachment");
                        Directory.CreateDirectory(savePath);
                    }

                    var channel = CreateChat(model, savePath);
                    item.ChatCollection.Add(channel);
                }
            }
            return getResult.OfType<object>().ToList();
        }

        /// <summary>
        /// Builds the PC chat for a protobuf SMS chat. This is the only overload that queues
        /// download jobs, and it saves each attachment under sp. A chat counts as a group when
        /// CType is 1.
        /// </summary>
        private SocialChatModel CreateChat(IMBSMSChat m1, string sp)
        {
            var chat = new SocialChatModel
            {
                ChatTitle = m1.CName,
                IsGroup = m1.CType == 1,
                Snippet = m1.CLastName,
            };
            // lastTime starts at MinValue, so the first message always shows its date. Later
            // messages show it only when they come more than 60 seconds after the previous one.
            // For example, messages at 10:00:00, 10:00:30 and 10:02:00 give shown, hidden, shown.
            var lastTime = System.DateTime.MinValue;
            m1.SmsMessage.ToList().ForEach(p =>
            {
                var msg = new SocialMsgModel
                {
                    IsSend = p.MKindType == 2,
                    MsgSendDate = p.MDate,
                    MsgDatetime = p.MDate.ConvertDateTimeAuto(),
                    MsgDateStr = p.MDate.ConvertDateTimeAuto().ToString("MM-dd-yyyy HH:mm:ss"),
                    MsgText = p.MName
                };
                msg.IsShowDate = (msg.MsgDatetime - lastTime).TotalSeconds > 60;
                lastTime = msg.MsgDatetime;
                if (p.Attachment.Count == 0)
                {
                    msg.MsgType = MsgTypeEnum.Text;
                }
                else
                {
                    // extension is declared per message, not per attachment. An attachment that
                    // matches no branch keeps the extension of the attachment before it; for
                    // example, an extensionless text/plain part after an image gets ".png".
                    var extension = "";
                    msg.MesChild = new List<SocialMsgModel>();
                    p.Attachment.ToList().ForEach(i =>
                    {
                        if (i is IMBSMSChat.Types.Message.Types.Attachment att)
                        {
                            // There is one DownloadModel per attachment. Child messages hold a
                            // reference to this same object, so they see the url, name and path
                            // that are filled in further down.
                            var model = new DownloadModel();
                            // The content-type checks are case-sensitive substring tests, made in
                            // this order: "image/", "audio/", "video/", then anything not
                            // containing "application/". An application/ part adds no child and
                            // leaves the message type as it was, but it is still queued for
                            // download below.
                            if (att.ACt.Contains("image/"))
                            {
                                msg.MesChild.Add(new SocialMsgModel
                                {
                                    DownloadedAttachment = model,
                                    AttachThumbUri = sp,
                                    AttachFileName = att.APartName,
                                    MsgType = MsgTypeEnum.Image,
                                    MsgDateStr = msg.MsgDateStr,
                                    AttachUri = att.AUrl,
                                });
                                msg.MsgType = MsgTypeEnum.Image;
                                extension = ".png";
                            }

                            else if (att.ACt.Contains("audio/"))
                            {
                                msg.MesChild.Add(new SocialMsgModel
                                {
                                    DownloadedAttachment = model,
                                    AttachThumbUri = sp,
                                    AttachFileName = msg.AttachFileName,
                                    MsgDateStr = msg.MsgDateStr,
                                    MsgType = MsgTypeEnum.Audio,
                                    AttachUri = att.AUrl,
                                });
                                msg.MsgType = MsgTypeEnum.Audio;
                                extension = ".mp3";
                            }
                            else if (att.ACt.Contains("video/"))
                            {
                                msg.MesChild.Add(new SocialMsgModel
                                {
                                    DownloadedAttachment = model,
                                    AttachThumbUri = sp,
                                    MsgDateStr = msg.MsgDateStr,
                                    MsgType = MsgTypeEnum.Video,
                                    AttachUri = att.AUrl,
                                });
                                msg.MsgType = MsgTypeEnum.Video;
                                extension = ".mp4";
                            }
                            else if (!att.ACt.Contains("application/"))
                            {
                                msg.MesChild.Add(new SocialMsgModel
                                {
                                    DownloadedAttachment = model,
                                    AttachThumbUri = sp,
                                    MsgDateStr = msg.MsgDateStr,
                                    MsgType = MsgTypeEnum.Text,
                                    MsgText = i.AText,
                                });
                                // The parent is typed File, while its child is a Text message
                                // carrying AText.
                                msg.MsgType = MsgTypeEnum.File;
                            }

                            // The file name prefers APartName and falls back to ACl when that is
                            // empty.
                            var fileName = string.IsNullOrEmpty(att.APartName) ? att.ACl : att.APartName;
                            var tempSavePath = Path.Combine(sp, FileTool.GetAvailableFileName(fileName));
                            // GIF overrides any earlier type. The path is then taken from the
                            // content location of this attachment.
                            if (att.ACt.Contains("/gif"))
                            {
                                msg.MsgType = MsgTypeEnum.Gif;
                                extension = ".gif";
                                tempSavePath = Path.Combine(sp,
                                    FileTool.GetAvailableFileName(att.ACl));
                            }
                            // APartName is overwritten with ACl only after the child messages and
                            // fileName have been built. Those keep the original part name, while
                            // the attachment stored as Data carries ACl.
                            att.APartName = att.ACl;
                            // The extension chosen above is appended only when the saved path has
                            // none. For example, an extensionless part typed video/mp4 is saved
                            // with ".mp4".
                            if (string.IsNullOrEmpty(Path.GetExtension(tempSavePath)))
                            {
                                tempSavePath += extension;
                            }
                            model.Category = DataCategory.SmsAttachment;

                            model.DownloadUrl = att.AUrl;
                            model.FileName = fileName;
                            model.Data = att;
                            model.SavePath = tempSavePath;
                            Attachments.Add(model);
                            // The parent's AttachUri ends up as the save path of its last
                            // attachment.
                            msg.AttachUri = tempSavePath;
                        }
                    });
                }

                chat.MsgList.Add(msg);
            });
            return chat;
        }
        /// <summary>
        /// The LINE date string is used exactly as given, and MsgDatetime is read from it
        /// (LineDBDAL's "MM-dd-yyyy HH:mm:ss", local time). sp is not used.
        /// </summary>
        private SocialChatModel CreateChat(LineChatDALModel m1, string sp)
        {
            var chat = new SocialChatModel
            {
                ChatTitle = m1.ContactNames,
                Snippet = m1.LastMsgText,
            };
            m1.MsgModelList?.ForEach(p =>
            {
                // ParseExact throws FormatException for any date string not in exactly that form,
                // and this stops the whole conversion. IsSend is never set, so no LINE message is
                // marked as sent.
                var msg = new SocialMsgModel
                {
                    MsgDateStr = p.MsgDate,
                    MsgDatetime = System.DateTime.ParseExact(p.MsgDate, "MM-dd-yyyy HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture),
                    MsgText = p.MsgText
                };
                // Stickers are shown as images. Every type without a case becomes File.
                switch (p.MsgType)
                {
                    case (int)LineMsgType.Text:
                        msg.MsgType = MsgTypeEnum.Text;
                        break;

                    case (int)LineMsgType.Picture:
                    case (int)LineMsgType.Sticker:
                        msg.MsgType = MsgTypeEnum.Image;
                        break;

                    case (int)LineMsgType.Audio:
                        msg.MsgType = MsgTypeEnum.Audio;
                        break;

                    default:
                        msg.MsgType = MsgTypeEnum.File;
                        break;
                }
                chat.MsgList.Add(msg);
            });
            return chat;
        }

        /// <summary>
        /// Maps a WhatsApp DAL chat to the PC form. A message counts as sent when IsFromMe is 1,
        /// Image and Image1 both become images, and unmatched types become File. No download jobs
        /// are queued and sp is not read.
        /// </summary>
        private SocialChatModel CreateChat(WAChatDALModel m1, string sp)
        {
            var chat = new SocialChatModel
            {
                ChatTitle = m1.ContactNames,
                Snippet = m1.LastMsgText,
            };
            m1.MsgModelList.ForEach(p =>
            {
                var msg = new SocialMsgModel
                {
                    IsSend = p.IsFromMe == 1,
                    MsgSendDate = p.MsgDate,
                    MsgDatetime = p.MsgDate.ConvertDateTimeAuto(),
                    MsgDateStr = p.MsgDate.ConvertDateTimeAuto().ToString("MM-dd-yyyy HH:mm:ss"),
                    MsgText = p.MsgText
                };
                switch (p.MsgType)
                {
                    case (int)WhatsAppMsgType.Text:
                        msg.MsgType = MsgTypeEnum.Text;
                        break;

                    case (int)WhatsAppMsgType.Image:
                    case (int)WhatsAppMsgType.Image1:
                        msg.MsgType = MsgTypeEnum.Image;
                        break;

                    case (int)WhatsAppMsgType.Audio:
                        msg.MsgType = MsgTypeEnum.Audio;
                        break;

                    case (int)WhatsAppMsgType.Video:
                        msg.MsgType = MsgTypeEnum.Video;
                        break;

                    case (int)WhatsAppMsgType.Contact:
                        msg.MsgType = MsgTypeEnum.Contact;
                        break;

                    case (int)WhatsAppMsgType.Location:
                        msg.MsgType = MsgTypeEnum.Location;
                        break;

                    default:
                        msg.MsgType = MsgTypeEnum.File;
                        break;
                }
                chat.MsgList.Add(msg);
            });
            return chat;
        }
        /// <summary>
        /// Maps an SMS DAL chat. The title comes from GetAvailableName over the address and PartMId
        /// as text. Every message is plain text, and IsSend is never set, so all of them appear as
        /// not sent.
        /// </summary>
        private SocialChatModel CreateChat(SMSChatDALModel m1, string sp)
        {
            var chat = new SocialChatModel
            {
                ChatTitle = GetAvailableName(m1.Address, m1.PartMId.ToString()),
                Snippet = m1.SmsText
            };
            m1.MessageList.ForEach(p =>
            {
                var msg = new SocialMsgModel
                {
                    MsgSendDate = p.Date,
                    MsgDatetime = p.Date.ConvertDateTimeAuto(),
                    MsgDateStr = p.Date.ConvertDateTimeAuto().ToString("MM-dd-yyyy HH:mm:ss"),
                    MsgText = p.SmsText,
                    MsgType = MsgTypeEnum.Text
                };
                chat.MsgList.Add(msg);
            });
            return chat;
        }
    }
}
