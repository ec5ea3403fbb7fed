using System;
using System.IO;
using System.Text;
using Service.Export.ExportService.Android.DataAnalysis;
using Xunit;

namespace Export.Tests
{
    /// <summary>
    /// AnalysisVCF, as ConvertContact calls it, on a card file in a legacy charset (the two-card
    /// round trip is in FormatExportTests).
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
