using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Core.Google.AndroidBackup.Models;
using Project.DB.WhatsApp.Model;
using Project.Enums.Data;
using Service.Export.ExportService;
using Service.Export.ExportService.Android;
using Service.Export.Model.SocailModel;
using Service.Google;
using Service.Google.Model;
using Tests.Shared;
using Utilities.AppTool;
using Utilities.Config;
using Xunit;

namespace Export.Tests
{
    /// <summary>
    /// Export to the computer as the pages start it, after the format dialog saved its choice and
    /// folder: the device manager's and recover's transfer page (ExportToPCService), the device
    /// manager's WhatsApp page and the Google backup's pages (GoolgeRestoreServer.TransferFileToPC).
    /// </summary>
    [Collection("ResultDataManager")]
    public class ExportToPCTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "to-pc-" + Guid.NewGuid().ToString("N"));
        private readonly string _savedFolder = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath);

        static ExportToPCTests()
        {
            WpfTypesForMono.Install();
        }

        public ExportToPCTests()
        {
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath, _folder, true);
            ResultDataManager.ClearRecord();
        }

        public void Dispose()
        {
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath, _savedFolder, true);
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        private static WAChat WhatsAppChat()
        {
            var chat = new WAChat { ChatAccount = "15550100@s.whatsapp.net", ChatName = "Ann Lee", LastMsgDate = new DateTime(2024, 5, 1, 9, 31, 0) };
            chat.Messages.Add(new WAMessage { Text = "Hi Bo", MessageType = MessageType.Text, MessageDate = new DateTime(2024, 5, 1, 9, 30, 0) });
            chat.Messages.Add(new WAMessage { Text = "Hello Ann", FromMe = true, MessageType = MessageType.Text, MessageDate = new DateTime(2024, 5, 1, 9, 31, 0) });
            return chat;
        }

        /// <summary>The phone's data of one kind, as the data page hands it on.</summary>
        private static Dictionary<DataCategory, List<object>> PhoneData(string kind)
        {
            switch (kind)
            {
                case "Message":
                    var sms = new IMBSMSChat { CName = "Ann" };
                    sms.SmsMessage.Add(new IMBSMSChat.Types.Message { MName = "Hi Ann", MDate = 1714555800000, MKindType = 2 });
                    sms.SmsMessage.Add(new IMBSMSChat.Types.Message { MName = "Hello", MDate = 1714555900000, MKindType = 1 });
                    return new Dictionary<DataCategory, List<object>> { [DataCategory.SMS] = new List<object> { sms } };
                case "Contact":
                    var contact = new SELLEVEXContact { CFullName = new SELLEVEXLabelValue { Value = "Ann Lee" } };
                    contact.CPhoneNumber.Add(new SELLEVEXLabelValue { Label = "mobile", Value = "+15550001" });
                    return new Dictionary<DataCategory, List<object>> { [DataCategory.Contacts] = new List<object> { contact } };
                case "Calendar":
                    var account = new IMBCalendarAccount();
                    account.Event.Add(new IMBCalendarAccount.Types.Event { EName = "Dentist", ELocation = "Main St", EStartTime = 1714555800000 });
                    return new Dictionary<DataCategory, List<object>> { [DataCategory.Calendar] = new List<object> { account } };
                default:
                    var calls = new IMBCallContact { CcName = "Ann", CcPhoneNumber = "+15550001" };
                    calls.History.Add(new IMBCallContact.Types.History { HPhoneNumber = "+15550001", HType = "1", HDate = 1714555800000 });
                    calls.History.Add(new IMBCallContact.Types.History { HPhoneNumber = "+15550001", HType = "3", HDate = 1714559400000 });
                    return new Dictionary<DataCategory, List<object>> { [DataCategory.Call] = new List<object> { calls } };
            }
        }

        private static bool Wait(Action<GoolgeRestoreServer> start, GoolgeRestoreServer server = null)
        {
            server = server ?? new GoolgeRestoreServer();
            var done = new TaskCompletionSource<bool>();
            server.CompleteEvent += result => done.TrySetResult(result);
            start(server);
            Assert.True(done.Task.Wait(60000));
            return done.Task.Result;
        }

        [Theory]
        [InlineData("Message", CSecondNodeKey.MsgFileFormat, ".HTML", "Ann.html", "Hi Ann", 2)]
        [InlineData("Message", CSecondNodeKey.MsgFileFormat, ".DOCX", "Ann.html", "Hi Ann", 2)]
        [InlineData("Message", CSecondNodeKey.MsgFileFormat, ".XLSX", "Ann.html", "Hi Ann", 2)]
        [InlineData("Contact", CSecondNodeKey.ContactForamt, ".VCF", "Contact.vcf", "FN:Ann Lee", 1)]
        [InlineData("Contact", CSecondNodeKey.ContactForamt, ".CSV", "Contact.csv", "\"Ann Lee\",", 1)]
        [InlineData("Calendar", CSecondNodeKey.CalFileFormat, ".CSV", "*.csv", "\"Dentist\",", 1)]
        [InlineData("Calendar", CSecondNodeKey.CalFileFormat, ".XLSX", "*.csv", "\"Dentist\",", 1)]
        [InlineData("CallLog", CSecondNodeKey.CallLogForamt, ".HTML", "Ann.html", "'callname':'Ann'", 2)]
        [InlineData("CallLog", CSecondNodeKey.CallLogForamt, ".XLSX", "Ann.html", "\"type\":\"Amissed\"", 2)]
        [InlineData("GoogleCallLog", CSecondNodeKey.CallLogForamt, ".HTML", "+15550001.html", "\"type\":\"Amissed\"", 3)]
        [InlineData("WhatsApp", CSecondNodeKey.whatsappFileFormat, ".HTML", "Ann Lee.html", "Hello Ann", 2)]
        [InlineData("WhatsApp", CSecondNodeKey.whatsappFileFormat, ".DOCX", "Ann Lee.html", "Hello Ann", 2)]
        [InlineData("WhatsApp", CSecondNodeKey.whatsappFileFormat, ".XLSX", "Ann Lee.html", "Hello Ann", 2)]
        [InlineData("Wifi", CSecondNodeKey.WifiFormart, ".CSV", "WiFi.csv", "\"home\",\"pa,ss\"", 1)]
        [InlineData("Wifi", CSecondNodeKey.WifiFormart, ".XLSX", "WiFi.csv", "\"home\",\"pa,ss\"", 1)]
        public void EachFormatTheDialogOffersIsWrittenToItsFolder(string kind, CSecondNodeKey key, string choice, string file, string written, int items)
        {
            string saved = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Setting, key);
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, key, choice, true);
            try
            {
                if (kind == "WhatsApp")
                {
                    // The device manager's WhatsApp page hands the checked chats under its category.
                    var chats = new Dictionary<DataCategory, List<object>> { [DataCategory.WhatsApp_Export_Message] = new List<object> { WhatsAppChat() } };
                    // The program keeps one service: an export as PDF before (its converter is not
                    // here, so that one fails) leaves the next export counted.
                    var google = new GoolgeRestoreServer();
                    ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, key, ".PDF", true);
                    Wait(server => server.TransferFileToPC(chats, new SocialDetailModel()), google);
                    Directory.Delete(_folder, true);
                    ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, key, choice, true);
                    Assert.True(Wait(server => server.TransferFileToPC(chats, new SocialDetailModel()), google));
                }
                else if (kind == "GoogleCallLog")
                {
                    // A Google backup's phone calls: incoming, missed and rejected (Android's types 1, 3 and 5).
                    var calls = new Dictionary<DataCategory, List<object>> { [DataCategory.CallLog] = new[] { 1, 3, 5 }.Select(t => (object)new Call { number = "+15550001", type = t, date = 1714555800000 }).ToList() };
                    Assert.True(Wait(server => server.TransferFileToPC(ExtractDataType.GoogleBackup, calls, null)));
                }
                else if (kind == "Wifi")
                {
                    var wifi = new Dictionary<DataCategory, List<object>> { [DataCategory.Wifi] = new List<object> { new WifiConfig { SSID = "home", PreSharedKey = "pa,ss" } } };
                    Assert.True(Wait(server => server.TransferFileToPC(ExtractDataType.GoogleBackup, wifi, null)));
                }
                else
                {
                    bool? finished = null;
                    var export = new ExportToPCService("EMUPC1", PhoneData(kind));
                    export.ExportFinishedEvent += ok => finished = ok;
                    export.StartExport();
                    Assert.True(finished);
                }
            }
            finally
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, key, saved, true);
            }

            string path = Directory.GetFiles(_folder, file, SearchOption.AllDirectories).Single();
            Assert.StartsWith(ExportBase.ExportPath, path);
            Assert.Contains(written, File.ReadAllText(path));
            Assert.Equal(items, ResultDataManager.Instance.SuccessCount);
            if (kind == "Message")
            {
                Assert.Contains("\"chat_name\":\"Ann\"", File.ReadAllText(path));
            }
            if (kind == "GoogleCallLog")
            {
                Assert.Equal(new[] { "Aincoming", "Amissed", "Aincoming" }, Regex.Matches(File.ReadAllText(path), "\"type\":\"(\\w+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
            }
        }

        [Fact]
        public void ChatsChosenOnTheGoogleBackupsWhatsAppPageAreWrittenUnderTheirAccount()
        {
            var chat = WhatsAppChat();
            var detail = new SocialDetailModel { ChatCollection = new List<SocialChatModel> { new SocialChatModel(chat) } };
            var data = new Dictionary<DataCategory, List<object>> { [DataCategory.RestoreWhatsApp] = new List<object> { chat } };

            Assert.True(Wait(server => server.TransferFileToPC(ExtractDataType.WhatsApp, data, detail)));

            string page = File.ReadAllText(Directory.GetFiles(_folder, "Ann Lee.html", SearchOption.AllDirectories).Single());
            Assert.Contains("\"chat_name\":\"15550100@s.whatsapp.net\"", page);
            Assert.Contains("Hi Bo", page);
        }

        [Fact]
        public void PhotosOfTheGoogleAccountAreDownloadedUnderNamesOfTheirOwn()
        {
            using (var files = new LocalFileServer(new Dictionary<string, string> { { "/a", "first" }, { "/b", "second" }, { "/c", "third" } }))
            {
                var photos = new List<object> { new MediaModel { FileName = "IMG_1.jpg", DownloadUrl = files.Url("/a") }, new MediaModel { FileName = "IMG_1.jpg", DownloadUrl = files.Url("/b") }, new MediaModel { FileName = "Trip: day 1.jpg", DownloadUrl = files.Url("/c") } };
                Assert.True(Wait(server => server.TransferFileToPC(ExtractDataType.GoogleBackup, new Dictionary<DataCategory, List<object>> { [DataCategory.RestorePhoto] = photos }, null)));
            }

            Assert.Equal(new[] { "IMG_1(1).jpg second", "IMG_1.jpg first", "Trip_ day 1.jpg third" },
                Directory.GetFiles(_folder, "*.jpg", SearchOption.AllDirectories).Select(f => Path.GetFileName(f) + " " + File.ReadAllText(f)).OrderBy(f => f, StringComparer.Ordinal));
        }

        [Fact]
        public void ImportsFileDialogFiltersByThePagesCategory()
        {
            Assert.Equal("(*.zip)|*.zip", ExportToDeviceService.GetSelectFileFilter(DataCategory.Zip));
            Assert.Equal("(*.png;*.jpg;*.jpeg;*.gif;*.bmp)|*.png;*.jpg;*.jpeg;*.gif;*.bmp", ExportToDeviceService.GetSelectFileFilter(DataCategory.LocalPhoto));
        }
    }
}
