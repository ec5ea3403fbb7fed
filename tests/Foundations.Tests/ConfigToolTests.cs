using System;
using System.IO;
using Utilities.Config;
using Xunit;

namespace Foundations.Tests
{
    public class ConfigToolTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ConfigToolTests_" + Guid.NewGuid().ToString("N"));
        private string ConfigPath => Path.Combine(_folder, "Config.xml");

        [Fact]
        public void ValuesWrittenAreReadBackFromTheFileByANewReader()
        {
            var config = new ConfigTool(ConfigPath);
            var time = new DateTime(2024, 5, 1, 14, 37, 0, DateTimeKind.Local);
            config.SetValueOfSecondNode(CRootKey.Safety, CSecondNodeKey.List10, "counter");
            config.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.isFakeUsername, true, true);
            config.SetValueOfRoot(CRootKey.FristOpen, false);
            config.SetValueOfRoot(CRootKey.FirstShowMainWindowBlackFriday, time);

            var reader = new ConfigTool(ConfigPath);
            Assert.Equal("counter", reader.GetValueOfSecondNode<string>(CRootKey.Safety, CSecondNodeKey.List10));
            Assert.True(reader.GetValueOfSecondNode<bool>(CRootKey.Setting, CSecondNodeKey.isFakeUsername));
            Assert.False(reader.GetValveOfRoot<bool>(CRootKey.FristOpen));
            Assert.Equal(time, reader.GetValveOfRoot<DateTime>(CRootKey.FirstShowMainWindowBlackFriday));
        }

        [Fact]
        public void UnsavedValuesReachTheFileWithTheNextSave()
        {
            var config = new ConfigTool(ConfigPath);
            config.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.MsgFileFormat, ".PDF", false);
            Assert.False(File.Exists(ConfigPath));
            config.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath, _folder, true);

            Assert.Equal(".PDF", new ConfigTool(ConfigPath).GetValueOfSecondNode<string>(CRootKey.Setting, CSecondNodeKey.MsgFileFormat));
        }

        [Fact]
        public void MissingOrBrokenSettingsGiveTheDefaults()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(ConfigPath, "<Config><Setting><isFakeUsername>maybe</isFakeUsername></Setting>");
            var config = new ConfigTool(ConfigPath);

            Assert.True(config.GetValveOfRoot<bool>(CRootKey.FristOpen));
            Assert.False(config.GetValueOfSecondNode<bool>(CRootKey.Setting, CSecondNodeKey.isFakeUsername));
            Assert.Null(config.GetValueOfSecondNode<string>(CRootKey.Safety, CSecondNodeKey.List11));
            Assert.False(string.IsNullOrEmpty(config.GetValueOfSecondNode<string>(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath)));
        }

        [Fact]
        public void ExportFormatFollowsTheChoiceElseTheKeyName()
        {
            var config = new ConfigTool(ConfigPath);
            // The export format window stores the choice as ".NAME".
            config.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.WAppMsg, ".HTML", true);

            Assert.Equal(ExportFormatType.HTML, config.GetExportFormat(CSecondNodeKey.WAppMsg));
            Assert.Equal(ExportFormatType.VCF, config.GetExportFormat(CSecondNodeKey.VCF));
            Assert.Equal(ExportFormatType.HTML, config.GetExportFormat(CSecondNodeKey.SOCIAL_HTML_PC));
            Assert.Equal(ExportFormatType.CSV, config.GetExportFormat(CSecondNodeKey.WiFi));
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }
    }
}
