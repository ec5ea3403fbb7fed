using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Project.DB.WhatsApp.AndroidEntity;
using Project.DB.WhatsApp.Model;
using Service.Export.Model.SocailModel;
using Service.Export.Tool;
using Service.Export.Tool.CallHistoryExport;
using Service.Export.Tool.ChatHistoryExport;
using Tests.Shared;
using Xunit;

namespace Export.Tests
{
    /// <summary>
    /// A WhatsApp chat, an SMS chat and a call history written as text and PDF through 030's history
    /// writers, as the program hands them the chats and calls the user checked, and read back (the
    /// HTML pages: ExportToPCTests).
    /// </summary>
    [Collection("ResultDataManager")]
    public class HistoryExportTests : IClassFixture<HistoryExportTests.FontBesideProgram>, IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "history-export-" + Guid.NewGuid().ToString("N"));

        static HistoryExportTests()
        {
            WpfTypesForMono.Install();
        }

        /// <summary>
        /// The PDF writers draw with a .ttf from the program's folder (then Windows' font folder):
        /// off Windows one is put beside the test host for the run and taken away after.
        /// </summary>
        public sealed class FontBesideProgram : IDisposable
        {
            private readonly string _copied;

            public FontBesideProgram()
            {
                var font = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
                var target = Path.Combine(System.Windows.Forms.Application.StartupPath, Path.GetFileName(font));
                if (File.Exists(font) && !File.Exists(target))
                {
                    File.Copy(font, target);
                    _copied = target;
                }
            }

            public void Dispose()
            {
                if (_copied != null)
                {
                    File.Delete(_copied);
                }
            }
        }

        public void Dispose()
        {
            // On Windows the HTML writer's "\Attachment" folder is a subfolder; elsewhere it is a
            // sibling whose name holds the backslash.
            foreach (var folder in new[] { _folder, _folder + "\\Attachment" })
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        private static SocialDetailModel CheckedChats()
        {
            var whatsApp = new WAChat { ChatAccount = "15550100@s.whatsapp.net", ChatName = "Ann Lee", LastMsgDate = new DateTime(2024, 5, 1, 9, 31, 0) };
            whatsApp.Messages.Add(new WAMessage { Text = "Hi Bo", MessageType = MessageType.Text, MessageDate = new DateTime(2024, 5, 1, 9, 30, 0) });
            whatsApp.Messages.Add(new WAMessage { Text = "Hello Ann", FromMe = true, MessageType = MessageType.Text, MessageDate = new DateTime(2024, 5, 1, 9, 31, 0) });
            var sms = new AndroidChatModel
            {
                Recipient = "555 0199",
                MsgModels = new List<SocialMsgModel> { new SocialMsgModel { MsgText = "Call me", MsgDatetime = new DateTime(2024, 5, 2, 8, 0, 0) } },
            };
            var chats = new List<SocialChatModel> { new SocialChatModel(whatsApp), new SocialChatModel(sms) };
            chats.ForEach(p => p.IsChecked = true);
            return new SocialDetailModel { ChatCollection = chats };
        }

        [Fact]
        public void ChatsAreWrittenAsTxtAndPdf()
        {
            Directory.CreateDirectory(_folder);
            new ChatHistoryToTxt { socialDetailModel = CheckedChats(), _savePath = _folder }.HistoryToExport();
            new ChatHistoryToPDF { socialDetailModel = CheckedChats(), _savePath = _folder }.HistoryToExport();

            var lines = File.ReadAllLines(Path.Combine(_folder, "Ann Lee.txt"));
            Assert.Equal("Ann Lee", lines[0]);
            Assert.Equal(new[] { "Read", "Sent" }, lines.Skip(3).Select(p => p.Substring(50, 50).Trim()));
            Assert.Equal(new[] { "Hi Bo", "Hello Ann" }, lines.Skip(3).Select(p => p.Substring(100).Trim()));
            Assert.EndsWith("Call me", File.ReadAllLines(Path.Combine(_folder, "555 0199.txt")).Last().TrimEnd());

            foreach (var title in new[] { "Ann Lee", "555 0199" })
            {
                var path = Path.Combine(_folder, title + ".pdf");
                Assert.StartsWith("%PDF-", File.ReadAllText(path).Substring(0, 5));
                using (var pdf = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                {
                    Assert.Equal(1, pdf.PageCount);
                    Assert.Equal(title, pdf.Info.Title);
                }
            }
        }

        [Fact]
        public void AWhatsAppChatWithACardlessContactAndSameNamedFilesIsWrittenAsTxtAndHtml()
        {
            // A contact message with no media record; two pictures and two voice notes, each pair
            // named alike in two folders of the backup.
            var media = new List<string>();
            foreach (var name in new[] { "one/IMG_1.jpg", "two/IMG_1.jpg", "one/PTT", "two/PTT" })
            {
                string path = Path.Combine(_folder, "media", name);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, name);
                media.Add(path);
            }
            var whatsApp = new WAChat { ChatAccount = "15550100@s.whatsapp.net", ChatName = "Ann Lee", LastMsgDate = new DateTime(2024, 5, 1, 9, 35, 0) };
            whatsApp.Messages.Add(new WAMessage { MessageType = MessageType.Contact, MessageDate = new DateTime(2024, 5, 1, 9, 30, 0) });
            for (int i = 0; i < media.Count; i++)
            {
                whatsApp.Messages.Add(new WAMessage { MessageType = i < 2 ? MessageType.Image : MessageType.VoiceMessage, MessageDate = new DateTime(2024, 5, 1, 9, 31 + i, 0), Media = new WAMedia { MediaLocalPath = media[i] } });
            }
            // A video that was never downloaded has no local path.
            whatsApp.Messages.Add(new WAMessage { MessageType = MessageType.Video, MessageDate = new DateTime(2024, 5, 1, 9, 35, 0), Media = new WAMedia { AndroidData = new message_media { width = 640, height = 360 } } });

            new ChatHistoryToTxt { socialDetailModel = new SocialDetailModel { ChatCollection = new List<SocialChatModel> { new SocialChatModel(whatsApp) } }, _savePath = _folder }.HistoryToExport();
            Assert.Equal(9, File.ReadAllLines(Path.Combine(_folder, "Ann Lee.txt")).Length);

            string html = Path.Combine(_folder, "html");
            Directory.CreateDirectory(html);
            new ChatHistoryToHtml { socialDetailModel = new SocialDetailModel { ChatCollection = new List<SocialChatModel> { new SocialChatModel(whatsApp) } }, _savePath = html }.HistoryToExport();
            string page = File.ReadAllText(Path.Combine(html, "Ann Lee.html"));
            Assert.Contains("\"type\":\"contact\"", page);
            // Each picture links to its own copy.
            Assert.Contains("IMG_1.jpg\"", page);
            Assert.Contains("IMG_1(1).jpg\"", page);
        }

        [Fact]
        public void CallHistoryIsWrittenAsTxt()
        {
            var calls = new List<SocialCallModel>
            {
                new SocialCallModel(new WACall { JidString = "15550100@s.whatsapp.net", PhoneNumber = "555 0100", IsIncoming = true, CallDate = 1714555800 }),
                new SocialCallModel(new WACall { JidString = "15550100@s.whatsapp.net", PhoneNumber = "555 0100", IsVideo = true, CallDate = 1714559400 }),
                new SocialCallModel(new WACall { JidString = "15550199@s.whatsapp.net", PhoneNumber = "555 0199", IsIncoming = true, IsMissed = true, CallDate = 1714563000 }),
            };
            Directory.CreateDirectory(_folder);
            var detail = new SocialDetailModel();
            detail.CreateCallGroup(calls);
            calls.ForEach(p => p.IsChecked = true);

            new CallHistoryToTxt { socialDetailModel = detail, _savePath = _folder }.HistoryToExport();

            var lines = File.ReadAllLines(Path.Combine(_folder, "555 0100.txt"));
            Assert.Equal("555 0100", lines[0]);
            Assert.Equal(new[] { "Aincoming", "VvideoOutgoing" }, lines.Skip(3).Select(p => p.Substring(0, 50).Trim()));
            Assert.Equal(new[] { calls[0].DatetimeStr, calls[1].DatetimeStr }, lines.Skip(3).Select(p => p.Substring(100).Trim()));
            Assert.StartsWith("Amissed", File.ReadAllLines(Path.Combine(_folder, "555 0199.txt")).Last());
        }
    }
}
