using System;
using System.IO;
using System.Text;
using Service.Export.ExportService.Android.DataAnalysis;
using Xunit;

namespace Export.Tests
{
    /// <summary>
    /// AnalysisVCF, as ConvertContact calls it, on files written here.
    /// </summary>
    public class VcfParseTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "vcf-tests-" + Guid.NewGuid().ToString("N"));

        public VcfParseTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void TwoCardsGiveTwoContactsWithTheirPhonesAndMails()
        {
            var path = Path.Combine(_folder, "two.vcf");
            File.WriteAllText(path,
                "BEGIN:VCARD\r\nVERSION:3.0\r\nN:Lee\r\nTEL;TYPE=CELL:555 0100\r\nEMAIL;TYPE=WORK:ann@example.org\r\nNOTE:first\r\nEND:VCARD\r\n" +
                "BEGIN:VCARD\r\nVERSION:3.0\r\nN:Bo\r\nTEL;TYPE=HOME:555 0200\r\nTEL;TYPE=WORK:555 0300\r\nEND:VCARD\r\n",
                new UTF8Encoding(false));

            var contacts = new AnalysisVCF().AnalysisFile(path);

            Assert.Equal(2, contacts.Count);
            Assert.Equal("Lee", contacts[0].LastName);
            Assert.Equal("first", contacts[0].Note);
            Assert.Equal("555 0100", Assert.Single(contacts[0].PhoneNumber).Value);
            Assert.Equal("ann@example.org", Assert.Single(contacts[0].Email).Value);
            Assert.Equal(new[] { "555 0200", "555 0300" }, contacts[1].PhoneNumber.ConvertAll(p => p.Value));
            Assert.Empty(contacts[1].Email);
        }

        [Fact]
        public void LegacyCharsetFileIsDetectedAndDecoded()
        {
            var note = "Пожалуйста, позвоните мне завтра утром после девяти часов, спасибо большое";
            var path = Path.Combine(_folder, "cp1251.vcf");
            File.WriteAllBytes(path, Encoding.GetEncoding(1251).GetBytes(
                "BEGIN:VCARD\r\nVERSION:2.1\r\nN:Иванов\r\nNOTE:" + note + "\r\nEND:VCARD\r\n"));

            var contact = Assert.Single(new AnalysisVCF().AnalysisFile(path));

            Assert.Equal("Иванов", contact.LastName);
            Assert.Equal(note, contact.Note);
        }
    }
}
