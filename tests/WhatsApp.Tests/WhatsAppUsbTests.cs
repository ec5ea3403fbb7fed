using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidPhone;
using calriVio.Service.WhatsApp;
using calriVio.Service.WhatsApp.Backup;
using calriVio.Service.WhatsApp.Restore;
using Core.AndroidSupport.AdbTool;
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

        public WhatsAppUsbTests()
        {
            WpfTypesForMono.Install();
            Directory.CreateDirectory(_folder);
            // The Java runtime the program downloads into its application data (JavaRuntimeDownload).
            DirectoryTool.CopyFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "java"), Path.Combine(ApplicationTool.GetAPPDATAPath(), "java"), false);
        }

        public void Dispose()
        {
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
            string source = FromAndroidTests.WriteAndroidBackup(dbs);
            string data = Path.Combine(_folder, "data", "data", "com.whatsapp");
            Directory.CreateDirectory(Path.Combine(data, "databases"));
            Directory.CreateDirectory(Path.Combine(data, "shared_prefs"));
            File.Copy(ChatDatabases.WindowsPath(WhatsAppBackupNameConfig.GetDataBaseFullPath(source, WhatsAppDataBaseType.Message)), Path.Combine(data, "databases", "msgstore.db"));
            File.Copy(ChatDatabases.WindowsPath(WhatsAppBackupNameConfig.GetDataBaseFullPath(source, WhatsAppDataBaseType.Contact)), Path.Combine(data, "databases", "wa.db"));
            File.Copy(ChatDatabases.WindowsPath(WhatsAppBackupNameConfig.GetDataBaseFullPath(source, WhatsAppDataBaseType.Account)), Path.Combine(data, "shared_prefs", "com.whatsapp_preferences_light.xml"));
            DirectoryTool.CopyFolder(Path.Combine(source, "WhatsApp", "Media"), Path.Combine(_folder, "sdcard", "Android", "media", "com.whatsapp", "WhatsApp", "Media"), false);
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
