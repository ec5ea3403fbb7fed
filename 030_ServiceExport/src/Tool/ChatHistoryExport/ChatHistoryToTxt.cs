/*
 * Writes each selected chat to a text file with date, direction and message columns, and copies
 * attached files into an Attachment folder beside them. HistoryToExport picks and creates the
 * output folder and uses the base class's CheckThread and IsSkip to decide whether to skip a chat.
 * It hands every message, or the children of a grouped message, to CreatePrintModel, a static
 * helper that copies the attachment if needed and writes one padded line per message. Progress is
 * reported once after the loop, and a stop triggers CleanExportPath.
 */
using System;
using System.Linq;
using Project.Enums.Data;
using Project.Enums.SocialApp;
using Service.Export.Model.SocailModel;
using System.IO;
using Service.Export.ExportService;
using Utilities.AppTool;
using Utilities.Config;

namespace Service.Export.Tool.ChatHistoryExport
{
    public class ChatHistoryToTxt : HistoryExport
    {
        private DataCategory _dataCategory;

        public ChatHistoryToTxt()
        {

        }

        /// <summary>
        /// The category chooses the default export folder; the parameterless constructor leaves it
        /// at the enum's default value.
        /// </summary>
        public ChatHistoryToTxt(DataCategory dataCategory)
        {
            _dataCategory = dataCategory;
        }


        public override void HistoryToExport()
        {
            base.HistoryToExport();
            if (_savePath == null)
            {
                _savePath = ExportBase.GetExportPath(_dataCategory);
            }
            // The folder is created up front because the files below are opened with FileStream,
            // which does not create directories.
            if (!Directory.Exists(_savePath))
            {
                Directory.CreateDirectory(_savePath);
            }
            // Only checked chats are counted toward progress, and the loop below skips unchecked
            // chats.
            _count = socialDetailModel.ChatCollection.Count(prop => prop.IsChecked == true);
            // Only the path is set here; CreatePrintModel creates the folder the first time a
            // message has an attachment.
            string HistroryAttachPath = Path.Combine(_savePath, "Attachment");
            #region Txt输出
            foreach (SocialChatModel socialChatModel in socialDetailModel.ChatCollection)
            {
                if (socialChatModel.IsChecked == false) continue;
                CheckThread();
                if (IsSkip)
                {
                    // A skipped chat is recorded as Skip and does not advance _index.
                    ResultDataManager.Instance.Record(TransmissionType.Export, EnumTransferResult.Skip, socialChatModel);
                    continue;
                }
                // Stop is checked after skip and only between chats, so a chat already being
                // written is finished.
                if (stopFlag) break;
                using (FileStream fs = new FileStream(GetNewSavePath(Path.Combine(_savePath, socialChatModel.ChatTitle), ".txt"), FileMode.OpenOrCreate))
                {
                    StreamWriter sw = new StreamWriter(fs);
                    sw.WriteLine(socialChatModel.ChatTitle);
                    sw.WriteLine("-------------------------------------------------------------------------------------------------------------------");
                    string format = "{0}{1}{2}";
                    sw.WriteLine(string.Format(format, "Date".PadRight(50), "Type".PadRight(50), "Message".PadRight(50)));
                    foreach (var item in socialChatModel.MsgList)
                    {
                        // A message with children is represented only by them; its own text and
                        // attachment are not written.
                        if (item.MesChild != null && item.MesChild.Any())
                        {
                            foreach (SocialMsgModel child in item.MesChild)
                            {
                                CreatePrintModel(HistroryAttachPath, sw, format, child);
                            }
                        }
                        else
                        {
                            CreatePrintModel(HistroryAttachPath, sw, format, item);
                        }
                    }
                    _index++;
                    sw.Close();
                }
            }
            // Progress fires once, after all chats, so callers see no intermediate values from
            // this exporter.
            ProgressValueEvent();
            if (stopFlag)
            {
                CleanExportPath();
            }
            #endregion
        }

        private static void CreatePrintModel(string HistroryAttachPath, StreamWriter sw, string format, SocialMsgModel item)
        {
            string msg = "";
            // Messages not sent by the user are labelled Read.
            string type = item.IsSend ? "Sent" : "Read";
            //处理附件
            if (!string.IsNullOrEmpty(item.AttachUri))
            {
                if (!Directory.Exists(HistroryAttachPath))
                {
                    Directory.CreateDirectory(HistroryAttachPath);
                }
                // The existence check uses the source file name, but the copy target uses
                // AttachFileName, so the two can differ; the target is checked again before copying.
                if (File.Exists(item.AttachUri) &&
                    !File.Exists(Path.Combine(HistroryAttachPath, Path.GetFileName(item.AttachUri))))
                {
                    // Only names without an extension are adjusted: audio gets .opus appended, and
                    // documents take their message text as the file name. The change is written
                    // back onto the message model.
                    if (string.IsNullOrEmpty(Path.GetExtension(item.AttachFileName)))
                    {
                        switch (item.MsgType)
                        {
                            case MsgTypeEnum.Audio:
                                item.AttachFileName += ".opus";
                                break;
                            case MsgTypeEnum.Document:
                                item.AttachFileName = item.MsgText;
                                break;
                            default:
                                break;
                        }
                    }
                    string attachTarget = Path.Combine(HistroryAttachPath, Path.GetFileName(item.AttachFileName));
                    if (!File.Exists(attachTarget))
                    {
                        File.Copy(item.AttachUri, attachTarget);
                    }
                }

            }
            //处理附件体结束

            switch (item.MsgType)
            {
                case MsgTypeEnum.Text:
                    msg = item.MsgText;
                    if (msg == null)
                    {
                        msg = "";
                    }
                    break;
                case MsgTypeEnum.Video:
                case MsgTypeEnum.VideoRemark:
                case MsgTypeEnum.File:
                    // Video and file messages show the source file name; GetFileName returns null
                    // only for a null path, and that case falls back to an empty string.
                    msg = Path.GetFileName(item.AttachUri) ?? "";
                    break;
                case MsgTypeEnum.Image:
                case MsgTypeEnum.ImageRemark:
                case MsgTypeEnum.Gif:
                case MsgTypeEnum.Audio:
                case MsgTypeEnum.Voice:
                case MsgTypeEnum.System:
                case MsgTypeEnum.Location:
                case MsgTypeEnum.RealTimeLocation:
                case MsgTypeEnum.Contact:
                case MsgTypeEnum.Contacts:
                case MsgTypeEnum.Call:
                // Every other type, listed or not, prints the word attachment.
                default:
                    msg = "attachment";
                    break;
            }
            // Columns are padded to 50 characters, so "Sent" becomes "Sent" plus 46 spaces.
            sw.WriteLine(string.Format(format, item.MsgDateStr.PadRight(50), type.PadRight(50),
                msg.PadRight(50)));
        }

    }
}
