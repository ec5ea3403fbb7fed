using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DB.AndroidDataBase.Model.InfomationModel;
using Service.Export.Enums;
using Service.Export.ExportFormat;
using Service.Export.Model;
using Utilities.Config;
using Xunit;

namespace Export.Tests
{
    /// <summary>
    /// The sheet writers that EFormatService hands out, written to a folder and read back.
    /// </summary>
    public class FormatExportTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "export-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void ContactsAreWrittenAsCsvRows()
        {
            var contacts = new List<EContactModel>
            {
                new EContactModel { FullName = "Ann Lee", Note = "says \"hi\", often" },
                new EContactModel { FullName = "Bo" },
            };
            contacts[0].PhoneNumber.Add(new KeyValue { Key = "Mobile", Value = "555 0100" });
            contacts[0].PhoneNumber.Add(new KeyValue { Key = "Work", Value = "555 0199" });

            var export = EFormatService.CreateExportService(ExportCategoryType.Contact, ExportFormatType.CSV);
            var progress = new List<double>();
            export.ExportProgressEvent += progress.Add;
            export.StartExport(contacts, _folder);

            var text = File.ReadAllText(Path.Combine(_folder, "Contact.csv"), Encoding.UTF8);
            Assert.Contains("\"Ann Lee\",", text);
            Assert.Contains("\"says \"\"hi\"\", often\"", text);
            Assert.Contains("Mobile      555 0100 \r\nWork      555 0199 \r\n", text);
            Assert.Contains("\"Bo\",", text);
            Assert.Equal(2, export.SuccessCount);
            Assert.Equal(new double[] { 50, 100 }, progress);
        }

        [Fact]
        public void ContactsAreWrittenAsVcardsThatParseBack()
        {
            var contacts = new List<EContactModel>
            {
                new EContactModel { FullName = "Ann Lee", LastName = "Lee", Note = "line one\nline two" },
                new EContactModel { FullName = "Bo", LastName = "Bo" },
            };
            contacts[0].PhoneNumber.Add(new KeyValue { Key = "Mobile", Value = "555 0100" });
            contacts[0].Email.Add(new KeyValue { Key = "Work", Value = "ann@example.org" });
            contacts[1].PhoneNumber.Add(new KeyValue { Key = "Home", Value = "555 0200" });

            var export = EFormatService.CreateExportService(ExportCategoryType.Contact, ExportFormatType.VCF);
            export.StartExport(contacts, _folder);

            var path = Path.Combine(_folder, "Contact.vcf");
            Assert.Contains("FN:Ann Lee\r\n", File.ReadAllText(path));
            var parsed = new Service.Export.ExportService.Android.DataAnalysis.AnalysisVCF().AnalysisFile(path);
            Assert.Equal(new[] { "Lee", "Bo" }, parsed.Select(p => p.LastName.Trim()));
            Assert.Equal("line one\nline two", parsed[0].Note);
            Assert.Equal("555 0100", Assert.Single(parsed[0].PhoneNumber).Value);
            Assert.Equal("ann@example.org", Assert.Single(parsed[0].Email).Value);
            Assert.Equal("555 0200", Assert.Single(parsed[1].PhoneNumber).Value);
            Assert.Equal(2, export.SuccessCount);
        }

        [Fact]
        public void NamesAndCompaniesOfWrittenVcardsParseBackIntoTheirParts()
        {
            var contacts = new List<EContactModel>
            {
                new EContactModel { FullName = "Ann M Lee", LastName = "Lee", FirstName = "Ann", MiddleName = "M", CompanyName = "Acme", CompanyDepartment = "Sales" },
            };

            var export = EFormatService.CreateExportService(ExportCategoryType.Contact, ExportFormatType.VCF);
            export.StartExport(contacts, _folder);

            var parsed = Assert.Single(new Service.Export.ExportService.Android.DataAnalysis.AnalysisVCF().AnalysisFile(Path.Combine(_folder, "Contact.vcf")));
            Assert.Equal(new[] { "Lee", "Ann", "M" }, new[] { parsed.LastName, parsed.FirstName, parsed.MiddleName });
            Assert.Equal(new[] { "Acme", "Sales" }, new[] { parsed.CompanyName, parsed.CompanyDepartment });
        }

        [Fact]
        public void UnwritableTargetReportsEveryItemFailed()
        {
            // A folder standing where Contact.csv would go makes the file impossible to create.
            Directory.CreateDirectory(Path.Combine(_folder, "Contact.csv"));
            var contacts = new List<EContactModel> { new EContactModel { FullName = "Ann" }, new EContactModel { FullName = "Bo" } };
            var failed = new List<object>();

            var export = EFormatService.CreateExportService(ExportCategoryType.Contact, ExportFormatType.EXCEL);
            export.ExportSignleFailedEvent += failed.Add;
            export.StartExport(contacts, _folder);

            Assert.Equal(contacts, failed);
            Assert.Equal(0, export.SuccessCount);
        }

        [Fact]
        public void CallsSentToAPhoneReadBackAsTheSameKinds()
        {
            // Incoming, outgoing and missed calls go to the phone with the codes the PC export reads back.
            var type = typeof(EFormatBase).Assembly.GetType("Service.Export.ExportService.Android.DataConvert.ConvertCallLog");
            object convert = Activator.CreateInstance(type, true);
            var calls = new[] { CallingFlags.INCOMING, CallingFlags.OUTGOING, CallingFlags.MISSED }
                .Select(f => (object)new CallHistoryDALModel { Address = "555 0100", CallingType = f }).ToList();
            var sent = (List<object>)type.GetMethod("ConvertToExportToDeviceModel", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(convert, new object[] { calls });
            ((IMBCallContact)Assert.Single(sent)).CcName = "Ann";
            var read = (List<object>)type.GetMethod("ConvertToExportToPCModel", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(convert, new object[] { sent });
            Assert.Equal(new List<ECallLogType> { ECallLogType.InComing, ECallLogType.OutGoing, ECallLogType.InComing_Missed }, ((ECallLogModel)Assert.Single(read)).Records.Select(r => r.Type).ToList());
            // The same rows exported straight to the PC keep their kinds too.
            read = (List<object>)type.GetMethod("ConvertToExportToPCModel", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(convert, new object[] { calls });
            Assert.Equal(new List<ECallLogType> { ECallLogType.InComing, ECallLogType.OutGoing, ECallLogType.InComing_Missed }, ((ECallLogModel)Assert.Single(read)).Records.Select(r => r.Type).ToList());
        }
    }
}
