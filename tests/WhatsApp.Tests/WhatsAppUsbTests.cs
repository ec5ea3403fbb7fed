using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AndroidPhone;
using calriVio.Service.WhatsApp;
using calriVio.Service.WhatsApp.Backup;
using calriVio.Service.WhatsApp.Merge;
using calriVio.Service.WhatsApp.Restore;
using CommonServiceLocator;
using Core.AndroidConnect.New.Info;
using Core.AndroidSupport.AdbTool;
using Module.Base.Model;
using Module.Base.ViewModel.CommonControl;
using Module.DeviceManager;
using Module.DeviceManager.Model;
using Module.DeviceManager.ViewModel.WhatsAppManager;
using Module.DeviceManager.ViewModel.WhatsAppManager.Restore;
using Prism.Events;
using Prism.Regions;
using Project.DB.WhatsApp.Model;
using Project.Enums.Control;
using Project.Enums.Data;
using Service.Google;
using Tests.Shared;
using Utilities.AppTool;
using Utilities.FileOperation;
using Xunit;

namespace WhatsApp.Tests
{
    /// <summary>
    /// The WhatsApp manager's backup over USB, against the emulated phone with the stand-ins for
    /// the programs it runs (adb, the Java runtime with abp.jar, bsdtar) where the program has them.
    /// </summary>
    public class WhatsAppUsbTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "waphone-" + Guid.NewGuid().ToString("N"));

        private sealed class Frame : NavigationBarViewModel
        {
            protected override void OnCommandBack()
            {
            }
        }

        /// <summary>
        /// What the WhatsApp manager's pages stand on: the Google service, events and a region
        /// manager that keeps each navigation asked for.
        /// </summary>
        private sealed class Locator : ServiceLocatorImplBase, IRegionManager
        {
            private readonly List<KeyValuePair<string, NavigationParameters>> _requests = new List<KeyValuePair<string, NavigationParameters>>();
            private readonly IEventAggregator _events = new EventAggregator();
            private readonly IGoogle _google = new GoolgeRestoreServer();

            public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
            {
                lock (_requests)
                {
                    _requests.Add(new KeyValuePair<string, NavigationParameters>(source, navigationParameters));
                }
            }

            public KeyValuePair<string, NavigationParameters> Last()
            {
                lock (_requests)
                {
                    return _requests.LastOrDefault();
                }
            }

            protected override object DoGetInstance(Type serviceType, string key)
            {
                return serviceType == typeof(IRegionManager) ? this : serviceType == typeof(IEventAggregator) ? _events : serviceType == typeof(IGoogle) ? (object)_google : null;
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return new object[0];
            }
        }

        private sealed class NavigationService : IRegionNavigationService
        {
            public IRegion Region => null;

            public IRegionNavigationJournal Journal => null;
        }

        private static readonly Locator _locator = new Locator();
        private static readonly ModulePages _pages;
        private readonly string _apk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceConfig.appPath);

        static WhatsAppUsbTests()
        {
            WpfTypesForMono.Install();
            ServiceLocator.SetLocatorProvider(() => _locator);
            _pages = new ModulePages(new ModuleContainerDeviceManager());
        }

        public WhatsAppUsbTests()
        {
            WpfTypesForMono.Install();
            Directory.CreateDirectory(_folder);
            // The Java runtime the program downloads into its application data (JavaRuntimeDownload).
            DirectoryTool.CopyFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "java"), Path.Combine(ApplicationTool.GetAPPDATAPath(), "java"), false);
        }

        public void Dispose()
        {
            File.Delete(_apk);
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Installs the official WhatsApp of that version on the phone, as the user had it.
        /// </summary>
        private void InstallWhatsApp(string serialNumber, string version)
        {
            string apk = Path.Combine(_folder, "whatsapp-store.apk");
            File.WriteAllLines(apk, new[] { "com.whatsapp", version });
            Assert.Contains("Success", AdbHelper.ExecuteAdb(serialNumber, "install \"" + apk + "\""));
        }

        /// <summary>
        /// Lays the phone's WhatsApp (its message store, contacts, settings and a picture), installs
        /// the official app and backs it up over USB as the WhatsApp manager's page does: the
        /// user sets 1234 on the phone (BackupAndroidWhatsApp). The backup's folder.
        /// </summary>
        private string BackUp(EmulatedPhone phone, ChatDatabases dbs)
        {
            LayWhatsApp(phone, FromAndroidTests.WriteAndroidBackup(dbs));
            phone.BackupPassword = "1234";
            InstallWhatsApp(phone.SerialNumber, "2.24.5.76");
            string backupPath = Path.Combine(dbs.Root, "usb");
            var backup = new BackupWhatsAppFromUSB(phone.SerialNumber, backupPath);
            backup.GetUserInputBackupPasswordFunc += () => "1234";
            var errors = new List<int>();
            backup.ErrorEvent += errors.Add;
            Assert.True(backup.Backup(), "errors: " + string.Join(",", errors));
            Assert.Equal(new[] { "491700000000" }, backup.GetWhatsAppAccount());
            return backupPath;
        }

        /// <summary>
        /// Lays a WhatsApp backup's message store, contacts, settings and media on the phone as its
        /// WhatsApp's data. The phone's message store.
        /// </summary>
        private static string LayWhatsApp(EmulatedPhone phone, string source)
        {
            string data = Path.Combine(phone.Folder, "data", "data", "com.whatsapp");
            Directory.CreateDirectory(Path.Combine(data, "databases"));
            Directory.CreateDirectory(Path.Combine(data, "shared_prefs"));
            File.Copy(ChatDatabases.WindowsPath(WhatsAppBackupNameConfig.GetDataBaseFullPath(source, WhatsAppDataBaseType.Message)), Path.Combine(data, "databases", "msgstore.db"));
            File.Copy(ChatDatabases.WindowsPath(WhatsAppBackupNameConfig.GetDataBaseFullPath(source, WhatsAppDataBaseType.Contact)), Path.Combine(data, "databases", "wa.db"));
            File.Copy(ChatDatabases.WindowsPath(WhatsAppBackupNameConfig.GetDataBaseFullPath(source, WhatsAppDataBaseType.Account)), Path.Combine(data, "shared_prefs", "com.whatsapp_preferences_light.xml"));
            DirectoryTool.CopyFolder(Path.Combine(source, "WhatsApp", "Media"), Path.Combine(phone.Folder, "sdcard", "Android", "media", "com.whatsapp", "WhatsApp", "Media"), false);
            return Path.Combine(data, "databases", "msgstore.db");
        }

        [Fact]
        public void BacksUpThePhonesWhatsAppSoItsChatsCanBeRead()
        {
            using (var dbs = new ChatDatabases())
            using (var phone = new EmulatedPhone(_folder, "EMUWA01"))
            {
                phone.Start();
                string backupPath = BackUp(phone, dbs);

                var detail = new GoolgeRestoreServer().GetAndroidWhatsAppData(backupPath);
                Assert.Equal(2, detail.ChatCollection.Count);
                Assert.Contains(detail.ChatCollection, c => c.MsgList.Any(m => m.MsgText == "Hi Carl"));
                Assert.True(File.Exists(Path.Combine(backupPath, "WhatsApp", "Media", "WhatsApp Images", "Sent", "IMG-2.jpg")));
                // The old WhatsApp made the backup; the official one is back on the phone, its data kept.
                Assert.Contains(phone.AdbLog, l => l.EndsWith("LegacyWhatsApp.apk"));
                Assert.Contains("versionName=2.24.5.76", AdbHelper.ExecuteAdb("EMUWA01", "shell dumpsys package com.whatsapp"));
                Assert.True(File.Exists(Path.Combine(_folder, "data", "data", "com.whatsapp", "databases", "msgstore.db")));
            }
        }

        /// <summary>
        /// The restore over USB (WhatsAppToAndroidBase step 4, merging) lays a changed message
        /// store back on the phone, with the media, and leaves the official app on it.
        /// </summary>
        [Fact]
        public void RestoresAChangedMessageStoreToThePhone()
        {
            using (var dbs = new ChatDatabases())
            using (var phone = new EmulatedPhone(_folder, "EMUWA03"))
            {
                phone.Start();
                string backupPath = BackUp(phone, dbs);
                string merged = Path.Combine(backupPath, Guid.NewGuid().ToString("N"));
                File.Copy(ChatDatabases.WindowsPath(WhatsAppBackupNameConfig.GetDataBaseFullPath(backupPath, WhatsAppDataBaseType.DbAccount)), merged);
                using (var store = ChatDatabases.Open(merged))
                {
                    ChatDatabases.Execute(store, "UPDATE message SET text_data = 'Hi Carl, merged' WHERE key_id = 'C1'");
                }
                Directory.Delete(Path.Combine(_folder, "sdcard"), true);
                var restore = new RestoreToAndroidUSB("EMUWA03", Path.Combine(backupPath, WhatsAppBackupNameConfig.ABFileName), merged, backupPath);
                var errors = new List<string>();
                restore.ErrorEvent += errors.Add;
                restore.RestoreInputPasswordFunc += () => true;
                restore.UserCheckRestoreFunc += md5 => false;

                Assert.True(restore.Restore(WhatsAppBackupNameConfig.GetApkPath(backupPath)), string.Join(",", errors));

                string msgstore = Path.Combine(_folder, "data", "data", "com.whatsapp", "databases", "msgstore.db");
                Assert.Equal("Hi Carl, merged", ChatDatabases.Scalar(msgstore, "SELECT text_data FROM message WHERE key_id = 'C1'"));
                Assert.True(File.Exists(Path.Combine(_folder, "sdcard", "Android", "media", "com.whatsapp", "WhatsApp", "Media", "WhatsApp Images", "Sent", "IMG-2.jpg")));
                Assert.False(File.Exists(Path.Combine(_folder, "sdcard", "WhatsApp.tar")));
                Assert.Contains("versionName=2.24.5.76", AdbHelper.ExecuteAdb("EMUWA03", "shell dumpsys package com.whatsapp"));
            }
        }

        /// <summary>
        /// The WhatsApp manager's restore of chosen chats: on the data page of phone A's backup one
        /// chat is checked and sent to phone B, whose transfer page merges it into B's own WhatsApp.
        /// </summary>
        [Fact]
        public async Task RestoresAChosenChatOfABackupBesideTheOtherPhonesOwn()
        {
            using (var dbs = new ChatDatabases())
            using (var phoneA = new EmulatedPhone(_folder, "EMUWA04"))
            using (var phoneB = new EmulatedPhone(Path.Combine(_folder, "b"), "EMUWA05"))
            {
                phoneA.Start();
                phoneB.Start();
                string backupPath = BackUp(phoneA, dbs);
                // B's own WhatsApp holds the club alone.
                using (var store = ChatDatabases.Open(LayWhatsApp(phoneB, backupPath)))
                {
                    ChatDatabases.Execute(store, "DELETE FROM message WHERE chat_row_id = 1");
                    ChatDatabases.Execute(store, "DELETE FROM chat WHERE _id = 1");
                    ChatDatabases.Execute(store, "UPDATE message SET text_data = 'Club on B' WHERE key_id = 'G1'");
                }
                phoneB.BackupPassword = "1234";
                InstallWhatsApp("EMUWA05", "2.24.5.76");
                File.WriteAllText(Path.Combine(phoneB.Folder, "deviceinfo.json"), "{\"deviceName\":\"Phone B\"}");
                File.WriteAllLines(_apk, new[] { DeviceConfig.packageName, "1.0.0" });
                PhoneOnUsb.StartMonitor();
                await PhoneOnUsb.Connect("EMUWA05");

                var state = new WhatsAppManagerParameter { CurrentBackupPath = backupPath, NavigationBarVM = new Frame() };
                WhatsAppDataDisplayViewModel data = null;
                Module.Base.Model.DataDisplayed.DataCategoryBase messages = null;
                // Under Mono the page's main-thread work runs on its loading threads, which can race
                // and leave the list empty: the page is then opened again, as a user would.
                for (int attempt = 0; attempt < 3 && (messages == null || messages.Child.Count < 2); attempt++)
                {
                    data = (WhatsAppDataDisplayViewModel)_pages.Open(nameof(NavigationName.DataPreview), new NavigationParameters { { NavigationParameter.Param.ToString(), state } });
                    messages = data.CategoryItems.Single(c => c.CategoryType == DataCategory.WhatsApp_Export_Message);
                    for (int i = 0; i < 100 && (data.IsLoadingData || messages.Child.Count < 2); i++)
                    {
                        await Task.Delay(100);
                    }
                }
                // The chats open in the WhatsApp chat view, the calls in the call-log list, the attachments in the album view.
                Assert.Equal(new[] { NavigationName.DisplayedWhatsAppChatView, NavigationName.DisplayedCallLogView, NavigationName.DisplayedAlbumPhotoView }, data.CategoryItems.Select(c => c.NavigationName).ToArray());
                messages.IsSelected = true;
                var carl = messages.Child.Single(c => ((WAChat)c.OriginalData).ChatAccount == "491703333333@s.whatsapp.net");
                // The chat is checked with its messages (the page's check events may come after).
                carl.IsChecked = true;
                foreach (var message in carl.Child)
                {
                    message.IsChecked = true;
                }
                data.OnCommandToDevice();
                var next = _locator.Last();
                Assert.Equal(nameof(NavigationName.WhatsApp_DataManager_To_TransferData), next.Key);
                // The page that picks B checks the licence, which refuses here: B as it hands it on.
                state.TargetDevice = new DeviceModel { DeviceName = "Phone B", SerialNumber = "EMUWA05" };
                // It opens the transfer page, whose animation is a WPF control that Mono lacks: the
                // page is made up to it and starts its transfer as it would after it. The transfer
                // takes the chosen chat and goes to back B up, where the page's text for that step,
                // a resource Mono lacks too, stops it.
                var transfer = new WhatsAppTransmissionViewModel();
                Assert.Throws<TypeLoadException>(() => transfer.OnNavigatedTo(new NavigationContext(new NavigationService(), null, next.Value)));
                Assert.Throws<ArgumentNullException>(() => transfer.StartTransfer());
                object service = typeof(WhatsAppTransmissionViewModel).GetField("_whatsAppToAndroidService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(transfer);
                var chats = (List<WAChat>)service.GetType().BaseType.GetField("_chats", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
                Assert.Equal("Hi Carl", chats.Single().Messages.First().Text);

                // Its steps from there open dialogs, which Mono can't build either: B backed up as
                // it is (step 2), the chat merged into its store (3), the store restored to B (4).
                string target = Path.Combine(dbs.Root, "target");
                var backupB = new BackupWhatsAppFromUSB("EMUWA05", target);
                backupB.GetUserInputBackupPasswordFunc += () => "1234";
                Assert.True(backupB.Backup(false));
                Assert.True(new ToAndroid2023(chats, new List<WACall>(), target).InsertDb());
                string merged = Path.Combine(target, Guid.NewGuid().ToString("N"));
                File.Copy(ChatDatabases.WindowsPath(WhatsAppBackupNameConfig.GetDataBaseFullPath(target, WhatsAppDataBaseType.DbAccount)), merged);
                var restore = new RestoreToAndroidUSB("EMUWA05", Path.Combine(target, WhatsAppBackupNameConfig.ABFileName), merged, target);
                restore.RestoreInputPasswordFunc += () => true;
                Assert.True(restore.Restore(WhatsAppBackupNameConfig.GetApkPath(target)));

                string msgstore = Path.Combine(phoneB.Folder, "data", "data", "com.whatsapp", "databases", "msgstore.db");
                Assert.Equal("Club on B", ChatDatabases.Scalar(msgstore, "SELECT text_data FROM message WHERE key_id = 'G1'"));
                Assert.Equal("Hi Carl", ChatDatabases.Scalar(msgstore, "SELECT text_data FROM message WHERE key_id = 'C1'"));
                // Carl was already known to B's WhatsApp: his chat takes that account, not a second one.
                Assert.Equal(1L, ChatDatabases.Scalar(msgstore, "SELECT count(*) FROM jid WHERE raw_string = '491703333333@s.whatsapp.net'"));
            }
        }

        [Fact]
        public void APhoneWithoutWhatsAppStopsAtItsFirstStep()
        {
            using (var phone = new EmulatedPhone(_folder, "EMUWA02"))
            {
                phone.Start();
                var backup = new BackupWhatsAppFromUSB("EMUWA02", Path.Combine(_folder, "usb"));
                var errors = new List<int>();
                backup.ErrorEvent += errors.Add;

                Assert.False(backup.Backup());
                Assert.Equal(new[] { 1 }, errors);
                Assert.DoesNotContain(phone.AdbLog, l => l.Contains("backup"));
            }
        }
    }
}
