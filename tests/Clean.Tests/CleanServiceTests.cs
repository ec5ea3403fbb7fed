using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AndroidPhone;
using CommonServiceLocator;
using Core.AndroidConnect.New;
using Core.AndroidConnect.New.Info;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.ViewModel.Module;
using Module.Clean.Model;
using Module.Clean.ViewModel;
using Prism.Events;
using Project.Enums.Data;
using Project.AndroidData.Connect;
using Project.AndroidData.Connect.Enums;
using Service.Android.Clean;
using Service.Android.Connection;
using Service.Android.Model.Clean;
using Utilities.AppTool;
using Tests.Shared;
using Xunit;

namespace Clean.Tests
{
    /// <summary>
    /// The clean service against the emulated phone, connected the way the program connects it:
    /// what each scan finds and what each clean removes.
    /// </summary>
    public class CleanServiceTests : IDisposable
    {
        private sealed class Locator : ServiceLocatorImplBase
        {
            private readonly IEventAggregator _events = new EventAggregator();

            protected override object DoGetInstance(Type serviceType, string key)
            {
                return serviceType == typeof(IEventAggregator) ? _events : null;
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return new object[0];
            }
        }

        static CleanServiceTests()
        {
            WpfTypesForMono.Install();
            var locator = new Locator();
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "clean-" + Guid.NewGuid().ToString("N"));
        private readonly string _apk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceConfig.appPath);

        public CleanServiceTests()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllLines(_apk, new[] { DeviceConfig.packageName, "1.0.0" });
            PhoneOnUsb.StartMonitor();
        }

        public void Dispose()
        {
            File.Delete(_apk);
            Directory.Delete(_folder, true);
        }

        private void Write(string path, string text)
        {
            path = Path.Combine(_folder, path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Runs a scan and gathers what its progress event hands out until its complete event.
        /// </summary>
        private static List<T> Gather<T>(IClean clean, Action<IClean, Action<T>> subscribe, Action<IClean, Action> onComplete, Action<IClean> scan)
        {
            var items = new List<T>();
            var done = new ManualResetEventSlim();
            subscribe(clean, t => { lock (items) items.Add(t); });
            onComplete(clean, () => done.Set());
            scan(clean);
            Assert.True(done.Wait(60000));
            return items;
        }

        [Fact]
        public async Task ScansAndCleansJunkAppsAndPackages()
        {
            Write("deviceinfo.json", "{\"deviceName\":\"Clean Pixel\"}");
            Write("apps.json", "[{\"packageName\":\"com.example.game\",\"name\":\"Game\",\"version\":\"2.0\"},{\"packageName\":\"" + DeviceConfig.packageName + "\",\"name\":\"Helper\",\"version\":\"1.0.0\"}]");
            Write("sdcard/logs/a.log", new string('l', 100));
            Write("sdcard/Android/data/com.example.game/cache/img.bin", new string('c', 50));
            Write("sdcard/Movies/big.mp4", new string('m', 5000));
            Write("sdcard/Download/game.apk", "com.example.game\n2.0\n");

            using (var phone = new EmulatedPhone(_folder, "EMUCLEAN1"))
            {
                phone.Start();
                phone.Processes["com.example.game"] = 2048;
                phone.Processes["com.example.game:push"] = 1024;
                phone.Processes["com.example.notes"] = 512;
                phone.Processes[DeviceConfig.packageName] = 4096;
                phone.Processes["system_server"] = 9000;
                phone.Processes["/system/bin/surfaceflinger"] = 7000;
                var device = await PhoneOnUsb.Connect("EMUCLEAN1");

                IClean clean = new CleanService();
                clean.InitCleanService(device);

                // Junk: files with a listed extension or under a listed folder.
                var junk = Gather<CacheModel>(clean, (c, h) => c.CleanCacheFilesEvent += h, (c, h) => c.CleanCacheFilesCompleteEvent += h, c => c.ScanCacheFiles(new[] { "log", "cache" }));
                Assert.Equal(new[] { "/sdcard/Android/data/com.example.game/cache/img.bin", "/sdcard/logs/a.log" }, junk.Select(j => j.Path).OrderBy(p => p, StringComparer.Ordinal));
                Assert.Equal(new long[] { 50, 100 }, junk.OrderBy(j => j.Size).Select(j => j.Size));
                Assert.All(junk, j => Assert.Equal("2", j.FileType));

                var large = Gather<CacheModel>(clean, (c, h) => c.CleanLargeFilesEvent += h, (c, h) => c.CleanLargeFilesCompleteEvent += h, c => c.ScanLargeFiles(1000));
                Assert.Equal("/sdcard/Movies/big.mp4", large.Single().Path);

                // Running apps: one entry a package, its service processes added, memory in bytes;
                // only the apps the helper app knows are kept.
                var running = Gather<RuningAppModel>(clean, (c, h) => c.CleanRuningAppEvent += h, (c, h) => c.CleanRuningAppCompleteEvent += h, c => c.ScanProcess());
                Assert.Equal((2048 + 1024) * 1024L, running.Single(r => r.PackageName == "com.example.game").MemorySize);
                var apps = clean.GetRuningApp(running);
                Assert.Equal(new[] { DeviceConfig.packageName, "com.example.game" }, apps.Select(a => a.PackageName).OrderBy(p => p));
                Assert.Equal("Game", apps.Single(a => a.PackageName == "com.example.game").AppName);

                // The helper app itself is never stopped; another app is, with its services.
                Assert.False(clean.CleanRuningApp(DeviceConfig.packageName));
                Assert.True(clean.CleanRuningApp("com.example.game"));
                Assert.DoesNotContain(phone.Processes.Keys, k => k.StartsWith("com.example.game"));
                Assert.True(phone.Processes.ContainsKey("com.example.notes"));

                var apk = clean.ScanApkFiles().Single();
                Assert.Equal("/sdcard/Download/game.apk", apk.Path);
                Assert.Equal("com.example.game", apk.PackageName);
                Assert.Equal("2.0", apk.Version);

                Assert.True(clean.CleanCacheFile("/sdcard/logs/a.log"));
                Assert.False(File.Exists(Path.Combine(_folder, "sdcard", "logs", "a.log")));
                Assert.False(clean.CleanCacheFile("/sdcard/logs/a.log"));
            }
        }

        /// <summary>
        /// The list page's categories with the given items, each item's data its scan result.
        /// </summary>
        private static DataCategoryBase Category(DataCategory type, params DataFileBase[] items)
        {
            var category = new DataCategoryBase(type);
            foreach (var item in items)
            {
                item.Parent = category;
                category.Child.Add(item);
            }
            category.RegistCheckChangedEvent();
            return category;
        }

        [Fact]
        public async Task CleaningPageRemovesTheCheckedItemsAndCountsWhatWasFreed()
        {
            Write("deviceinfo.json", "{\"deviceName\":\"Clean Pixel\"}");
            Write("sdcard/logs/a.log", new string('l', 100));
            Write("sdcard/tmp/b.tmp", new string('t', 30));
            Write("sdcard/Download/game.apk", "com.example.game\n2.0\n");

            using (var phone = new EmulatedPhone(_folder, "EMUCLEAN2"))
            {
                phone.Start();
                phone.Processes["com.example.game"] = 2048;
                phone.Processes["com.example.notes"] = 512;
                var device = await PhoneOnUsb.Connect("EMUCLEAN2");
                var clean = new CleanService();
                clean.InitCleanService(device);

                var junk = Category(DataCategory.IOS_CacheFile,
                    new DataCacheFile { OriginalData = new CacheModel { Path = "/sdcard/logs/a.log", Size = 100 } },
                    new DataCacheFile { OriginalData = new CacheModel { Path = "/sdcard/tmp/b.tmp", Size = 30 } },
                    // Already gone from the phone: it fails and frees nothing.
                    new DataCacheFile { OriginalData = new CacheModel { Path = "/sdcard/tmp/gone.tmp", Size = 500 } });
                var apps = Category(DataCategory.IOS_RuningApp,
                    new DataRuningApp { OriginalData = new RuningAppModel { PackageName = "com.example.game", MemorySize = 2048 * 1024 } },
                    new DataRuningApp { OriginalData = new RuningAppModel { PackageName = "com.example.notes", MemorySize = 512 * 1024 } });
                var apks = Category(DataCategory.APK,
                    new DataApk { OriginalData = new ApkModel { Path = "/sdcard/Download/game.apk", FileSize = 20 } });
                junk.IsChecked = true;
                apps.Child[0].IsChecked = true;

                var parameter = new CleanModuleParameter { SerialNumber = "EMUCLEAN2", SelectCleanData = new List<DataCategoryBase> { junk, apps, apks } };
                var page = new CleaningViewModel(clean);
                typeof(ModuleBase).GetProperty("ModuleParameter", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, parameter);
                page.StartTransfer();

                Assert.False(File.Exists(Path.Combine(_folder, "sdcard", "logs", "a.log")));
                Assert.False(File.Exists(Path.Combine(_folder, "sdcard", "tmp", "b.tmp")));
                Assert.True(File.Exists(Path.Combine(_folder, "sdcard", "Download", "game.apk")));
                Assert.False(phone.Processes.ContainsKey("com.example.game"));
                Assert.True(phone.Processes.ContainsKey("com.example.notes"));
                Assert.Equal(4, parameter.TotalCount);
                Assert.Equal(3, ResultDataManager.Instance.SuccessCount);
                Assert.Equal(100 + 30 + 2048 * 1024L, parameter.SuccessSize);
                Assert.True(parameter.IsTransferSuccess);
                Assert.Equal(100, page.TransmissionProgress);

                // The files are gone now: cleaning them again removes nothing and is reported failed.
                apps.Child[0].IsChecked = false;
                page.StartTransfer();
                Assert.Equal(0, ResultDataManager.Instance.SuccessCount);
                Assert.False(parameter.IsTransferSuccess);
            }
        }
    }
}
