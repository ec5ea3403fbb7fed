using System;
using System.IO;
using System.Linq;
using System.Configuration;
using Core.Tracing.GA4;
using Project.Shell.Utilities.UpdateConfig;
using Utilities.AppTool;
using Resource.Utilities;
using Xunit;

namespace Shell.Tests
{
    [Collection(nameof(ProgramStart))]
    public class ShellTests
    {
        static ShellTests()
        {
            ProgramStart.Install();
        }

        private const string UpdatePlist = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<!DOCTYPE plist PUBLIC ""-//Apple//DTD PLIST 1.0//EN"" ""http://www.apple.com/DTDs/PropertyList-1.0.dtd"">
<plist version=""1.0""><dict>
  <key>win</key><dict>
    <key>showlivechat</key><true/>
    <key>update</key><dict>
      <key>product</key><dict>
        <key>version</key><string>9.1.0</string>
        <key>build</key><string>20260301</string>
        <key>min</key><string>20250101</string>
      </dict>
      <key>text</key><array>
        <dict>
          <key>language</key><string>en</string>
          <key>url</key><string>http://127.0.0.1/notes</string>
          <key>text</key><array><string>Faster scans</string><string>Fixes</string></array>
        </dict>
      </array>
    </dict>
  </dict>
</dict></plist>";

        /// <summary>
        /// The update check downloads the update server's config from the address its setting
        /// points at, reads the new version, its dates and its notes from it, and offers the
        /// server's build since it is newer than the release date of the program's language pack.
        /// </summary>
        [Fact]
        public void UpdateCheck_OffersTheNewerBuildOfTheServerItIsPointedAt()
        {
            LanguageSwitchTool.Instance.SetLanguage();
            using (var tracking = new LocalFileServer(null, 204))
            using (var server = new LocalFileServer(UpdatePlist, 200, UpdateServer))
            {
                GA4Service.CollectUrl = tracking.BaseUrl;

                var info = AutoUpdate.Instance.QuerySoftwareUpate();

                Assert.Equal(UpdatePath, server.LastPath);
                Assert.Equal(new Version(9, 1, 0), info.AppVersion);
                Assert.Equal("20260301", info.ReleaseTime);
                Assert.Equal("20250101", info.MinTime);
                var notes = Assert.Single(info.ReleaseLogList);
                Assert.Equal("en", notes.Language);
                Assert.Equal(new[] { "Faster scans", "Fixes" }, notes.Details);
                Assert.True(ApplicationTool.showLiveChat);
                Assert.True(info.IsHasUpdate);
                Assert.False(info.MustUpdate);
            }
        }

        /// <summary>
        /// A server that has no config for the program offers no update, and the last answer
        /// read is not used again.
        /// </summary>
        [Fact]
        public void UpdateCheck_WithoutAConfigFromTheServer_OffersNoUpdate()
        {
            using (var tracking = new LocalFileServer(null, 204))
            using (var server = new LocalFileServer(null, 404, UpdateServer))
            {
                GA4Service.CollectUrl = tracking.BaseUrl;

                var info = AutoUpdate.Instance.QuerySoftwareUpate();

                Assert.Equal(UpdatePath, server.LastPath);
                Assert.False(info.IsHasUpdate);
                Assert.Null(info.AppVersion);
            }
        }

        /// <summary>
        /// The update server this test's config (App.config) points the update check at.
        /// </summary>
        private static readonly Uri UpdateUrl = new Uri(ConfigurationManager.AppSettings["UpdateConfigUrl"]);

        private static readonly string UpdateServer = UpdateUrl.GetLeftPart(UriPartial.Authority) + "/";

        private static readonly string UpdatePath = UpdateUrl.AbsolutePath;

        /// <summary>
        /// The build puts every module in the folder the program loads its modules from
        /// (App.CreateModuleCatalog: Modules beside the program), and the cleaner the main window
        /// starts on closing at resource\processor.exe, and beside it the tools the jobs run (7z.exe,
        /// Samdownloader.exe). Finding each module's container in the
        /// folder (DirectoryModuleCatalog) needs WPF, which Mono lacks.
        /// </summary>
        [Fact]
        public void Build_LaysOutTheModulesAndTheCleanerWhereTheProgramLooksForThem()
        {
            string programPath = ProgramStart.ProgramFolder;
            string modulePath = Path.Combine(programPath, "Modules");
            Assert.True(File.Exists(Path.Combine(programPath, "resource", "processor.exe")));
            Assert.True(File.Exists(Path.Combine(programPath, "7z.exe")) && File.Exists(Path.Combine(programPath, "Samdownloader.exe")));

            var modules = Directory.GetFiles(modulePath, "*.dll").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n);

            Assert.Equal(new[] { "Module.Clean", "Module.DeviceManager", "Module.Extract", "Module.FeedBack", "Module.Recover", "Module.Reinstall", "Module.Repair" }, modules);
        }
    }
}
