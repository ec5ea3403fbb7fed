using System.Collections.Generic;
using System.IO;
using Utilities.Plist;
using ToolsHelper.Tool;
using Xunit;

namespace IPhone.Tests
{
    public class PlistTests
    {
        [Fact]
        public void SettingsPlistIsReadAsWrittenInXmlAndBinary()
        {
            using (TempFolder folder = new TempFolder())
            {
                string xml = folder.File("settings.plist",
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<!DOCTYPE plist PUBLIC \"-//Apple//DTD PLIST 1.0//EN\" \"http://www.apple.com/DTDs/PropertyList-1.0.dtd\">\n" +
                    "<plist version=\"1.0\"><dict><key>ExportPath</key><string>C:\\Export</string><key>Count</key><integer>3</integer>" +
                    "<key>Formats</key><array><string>html</string><string>csv</string></array><key>Open</key><true/></dict></plist>");

                Dictionary<string, object> read = CommonTools.ReadExportSettingConfig(xml);
                Assert.Equal("C:\\Export", read["ExportPath"]);
                Assert.Equal(3L, read["Count"]);
                Assert.Equal(new List<object> { "html", "csv" }, read["Formats"]);
                Assert.Equal(true, read["Open"]);

                string binary = Path.Combine(folder.Path, "settings.bin.plist");
                PListReadWrite.writeBinary(read, binary);
                Assert.Equal(read, CommonTools.ReadExportSettingConfig(binary));
                Assert.Equal(read, PListReadWrite.readPlist(System.Text.Encoding.UTF8.GetBytes(PListReadWrite.writeXml(read))));
            }
        }

        [Fact]
        public void DamagedOrMissingSettingsGiveNull()
        {
            using (TempFolder folder = new TempFolder())
            {
                string damaged = folder.File("damaged.plist", "bplist00\u0001garbage");
                Assert.Null(CommonTools.ReadExportSettingConfig(damaged));
                Assert.Null(CommonTools.ReadExportSettingConfig(Path.Combine(folder.Path, "none.plist")));
            }
        }
    }
}
