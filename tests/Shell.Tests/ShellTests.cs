using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Core.Tracing.GA4;
using Project.Shell.Utilities.UpdateConfig;
using Utilities.AppTool;
using Tests.Shared;
using Xunit;

namespace Shell.Tests
{
    public class ShellTests
    {
        static ShellTests()
        {
            WpfTypesForMono.Install();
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
        /// The update check downloads the update server's config from the address it is pointed
        /// at and reads the new version, its dates and its notes from it.
        /// </summary>
        [Fact]
        public void UpdateCheck_ReadsTheNewVersionFromTheServerItIsPointedAt()
        {
            using (var tracking = new LocalFileServer(null, 204))
            using (var server = new LocalFileServer(UpdatePlist))
            {
                GA4Service.CollectUrl = tracking.BaseUrl;
                PointUpdateCheckAt(server.BaseUrl + "config/droidkit.xml");

                var info = AutoUpdate.Instance.QuerySoftwareUpate();

                Assert.Equal("/config/droidkit.xml", server.LastPath);
                Assert.Equal(new Version(9, 1, 0), info.AppVersion);
                Assert.Equal("20260301", info.ReleaseTime);
                Assert.Equal("20250101", info.MinTime);
                var notes = Assert.Single(info.ReleaseLogList);
                Assert.Equal("en", notes.Language);
                Assert.Equal(new[] { "Faster scans", "Fixes" }, notes.Details);
                Assert.True(ApplicationTool.showLiveChat);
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
            using (var server = new LocalFileServer(null, 404))
            {
                GA4Service.CollectUrl = tracking.BaseUrl;
                PointUpdateCheckAt(server.BaseUrl + "config/droidkit.xml");

                var info = AutoUpdate.Instance.QuerySoftwareUpate();

                Assert.Equal("/config/droidkit.xml", server.LastPath);
                Assert.False(info.IsHasUpdate);
                Assert.Null(info.AppVersion);
            }
        }

        private static void PointUpdateCheckAt(string url)
        {
            typeof(AutoUpdate).GetField("_configUrl", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(AutoUpdate.Instance, url);
        }

        /// <summary>
        /// The build puts every module in the folder the program loads its modules from
        /// (App.CreateModuleCatalog: Modules beside the program), and the cleaner the main window
        /// starts on closing at resource\processor.exe. Finding each module's container in the
        /// folder (DirectoryModuleCatalog) needs WPF, which Mono lacks.
        /// </summary>
        [Fact]
        public void Build_LaysOutTheModulesAndTheCleanerWhereTheProgramLooksForThem()
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", ".."));
            string programPath = Path.Combine(root, "005_ProjectShell", "bin", "Debug", "net48");
            string modulePath = Path.Combine(programPath, "Modules");
            Assert.True(File.Exists(Path.Combine(programPath, "resource", "processor.exe")));

            var modules = Directory.GetFiles(modulePath, "*.dll").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n);

            Assert.Equal(new[] { "Module.Clean", "Module.DeviceManager", "Module.Extract", "Module.FeedBack", "Module.Recover", "Module.Reinstall", "Module.Repair" }, modules);
        }
    }
}
