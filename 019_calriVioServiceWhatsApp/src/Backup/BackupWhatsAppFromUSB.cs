using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Core.AndroidSupport.AdbTool;
using Utilities.AppTool;
using Utilities.FileOperation;
using Utilities.ProcessOperation;

namespace calriVio.Service.WhatsApp.Backup
{
    /// <summary>
    /// Backs up the WhatsApp of a phone on USB into backupPath, the reverse of RestoreToAndroidUSB:
    /// the official app is kept (whatsapp.apk), the old WhatsApp (2.11, which allows it) is put in
    /// its place keeping its data, "adb backup" writes whatsapp.ab with the user's password, which
    /// is unpacked (abp.jar) and extracted (bsdtar) to apps\com.whatsapp; its databases and
    /// settings are laid out as a WhatsApp backup (WhatsApp\Databases\...), and its media files
    /// are pulled to WhatsApp\Media.
    /// </summary>
    public class BackupWhatsAppFromUSB
    {
        private const string WhatsAppPackage = "com.whatsapp";
        private const string LegacyApk = "LegacyWhatsApp.apk";

        private string _serialNumber;
        private string _backupPath;
        private bool _isStop;

        /// <summary>
        /// Asked before the backup is started on the phone (with whether a password was asked
        /// before); false stops.
        /// </summary>
        public event Func<bool, bool> BackupInputPasswordFunc;

        /// <summary>
        /// The phone finished writing the backup.
        /// </summary>
        public event Action BackupSuccessFunc;

        /// <summary>
        /// Asked when the phone must restart for the old WhatsApp to take over; false stops.
        /// </summary>
        public event Func<bool> RebootSystemEvent;

        /// <summary>
        /// Progress 0-100, step done, steps in all.
        /// </summary>
        public event Action<double, int, int> ProcessCountEvent;

        /// <summary>
        /// A step failed: 1 the official app could not be kept, 2 the old WhatsApp could not be
        /// installed, 3 the phone wrote no backup, 4 the backup could not be extracted, 5 it holds no
        /// WhatsApp messages.
        /// </summary>
        public event Action<int> ErrorEvent;

        /// <summary>
        /// The address of the phone's helper app.
        /// </summary>
        public event Func<string> GetAppIPFunc;

        public event Action InstallOldVersionEvent;

        /// <summary>
        /// Asked after the old WhatsApp started, so the user grants it its permissions.
        /// </summary>
        public event Func<bool> OldWhatsAppPermissionFunc;

        /// <summary>
        /// Asked before the installed WhatsApp is replaced by the old one; false stops.
        /// </summary>
        public event Func<bool> AllowInstallOldVersionFunc;

        /// <summary>
        /// The password the user sets for the backup on the phone.
        /// </summary>
        public event Func<string> GetUserInputBackupPasswordFunc;

        public event Action PasswordErrorEvent;

        public BackupWhatsAppFromUSB(string serialNumber, string backupPath)
        {
            _serialNumber = serialNumber;
            _backupPath = backupPath;
        }

        public bool Backup(bool isReinstallOfficicalApp = true)
        {
            _isStop = false;
            Directory.CreateDirectory(_backupPath);
            string apk = WhatsAppBackupNameConfig.GetApkPath(_backupPath);
            string pulled = Adb("shell pm path " + WhatsAppPackage);
            int index = pulled.IndexOf("package:");
            if (index < 0 || !Adb("pull \"" + pulled.Substring(index + 8).Split('\r', '\n')[0].Trim() + "\" \"" + apk + "\"").Contains("pulled") || !File.Exists(apk))
            {
                return Fail(1, "keep the official WhatsApp");
            }
            Progress(1);
            if (_isStop || !InstallOldVersion())
            {
                return _isStop ? false : Fail(2, "install the old WhatsApp");
            }
            Progress(2);
            if (_isStop || !(BackupInputPasswordFunc?.Invoke(false) ?? true))
            {
                return false;
            }
            string ab = Path.Combine(_backupPath, WhatsAppBackupNameConfig.ABFileName);
            Adb("backup -f \"" + ab + "\" " + WhatsAppPackage);
            BackupSuccessFunc?.Invoke();
            if (!File.Exists(ab) || new FileInfo(ab).Length == 0)
            {
                return Fail(3, "the phone wrote no backup");
            }
            Progress(3);
            if (_isStop || !Extract(ab))
            {
                return false;
            }
            Progress(4);
            string media = Path.Combine(_backupPath, "WhatsApp");
            Adb("pull \"/sdcard/Android/media/" + WhatsAppPackage + "/WhatsApp/Media\" \"" + media + "\"");
            if (!Directory.Exists(Path.Combine(media, "Media")))
            {
                Adb("pull \"/sdcard/WhatsApp/Media\" \"" + media + "\"");
            }
            Progress(5);
            if (isReinstallOfficicalApp)
            {
                InstallOfficalWhatsApp();
            }
            Progress(6);
            return true;
        }

        /// <summary>
        /// Puts the official WhatsApp kept in the backup folder back, keeping the data.
        /// </summary>
        public bool InstallOfficalWhatsApp()
        {
            string apk = WhatsAppBackupNameConfig.GetApkPath(_backupPath);
            return File.Exists(apk) && Adb("install -r -d \"" + apk + "\"").Contains("Success");
        }

        public void Stop()
        {
            _isStop = true;
        }

        /// <summary>
        /// The phone number WhatsApp is registered with (its jid), as the backup's settings hold
        /// it; null without one.
        /// </summary>
        public List<string> GetWhatsAppAccount()
        {
            string path = WhatsAppBackupNameConfig.GetDataBaseFullPath(_backupPath, WhatsAppDataBaseType.Account).Replace('\\', Path.DirectorySeparatorChar);
            var match = File.Exists(path) ? Regex.Match(File.ReadAllText(path), "<string name=\"registration_jid\">(.*?)</string>") : Match.Empty;
            return match.Success ? new List<string> { match.Groups[1].Value } : null;
        }

        /// <summary>
        /// The old WhatsApp (2.11) is the one that lets adb back its data up; a newer one is
        /// replaced by it, keeping the data, when the user allows.
        /// </summary>
        private bool InstallOldVersion()
        {
            var match = Regex.Match(Adb("shell dumpsys package " + WhatsAppPackage), @"versionName=([\d.]+)");
            if (match.Success && Version.TryParse(match.Groups[1].Value, out Version version) && !(version.Major > 2 || version.Minor > 11))
            {
                return true;
            }
            if (!(AllowInstallOldVersionFunc?.Invoke() ?? true))
            {
                return false;
            }
            InstallOldVersionEvent?.Invoke();
            string apk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LegacyApk);
            if (!Adb("install -r -d \"" + apk + "\"").Contains("Success"))
            {
                if (!(RebootSystemEvent?.Invoke() ?? false))
                {
                    return false;
                }
                Adb("reboot");
                Adb("wait-for-device");
                if (!Adb("install -r -d \"" + apk + "\"").Contains("Success"))
                {
                    return false;
                }
            }
            Adb("shell am start -n " + WhatsAppPackage + "/.Main");
            OldWhatsAppPermissionFunc?.Invoke();
            return true;
        }

        /// <summary>
        /// Unpacks the .ab with the user's password and lays its WhatsApp files out as a backup.
        /// </summary>
        private bool Extract(string ab)
        {
            string password = GetUserInputBackupPasswordFunc?.Invoke() ?? "";
            string java = Path.Combine(ApplicationTool.GetAPPDATAPath(), "java", "bin", "java.exe");
            string tar = Path.Combine(_backupPath, "WhatsAppBackup.tar");
            string unpack = ProcessTool.RunCMD("\"" + java + "\" -jar abp.jar unpack \"" + ab + "\" \"" + tar + "\" " + password, AppDomain.CurrentDomain.BaseDirectory);
            if (unpack.Contains("error") || unpack.Contains("Exception") || !File.Exists(tar))
            {
                Trace.TraceError("unpack whatsapp backup failed: " + unpack);
                PasswordErrorEvent?.Invoke();
                return false;
            }
            ProcessTool.RunCMD("\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bsdtar.exe") + "\" xf WhatsAppBackup.tar", _backupPath);
            string app = Path.Combine(_backupPath, "apps", WhatsAppPackage);
            string msgstore = Path.Combine(app, "db", "msgstore.db");
            if (!File.Exists(msgstore))
            {
                return Fail(File.Exists(Path.Combine(app, "_manifest")) ? 5 : 4, "no message database in the backup");
            }
            string databases = Path.Combine(_backupPath, "WhatsApp", "Databases");
            Directory.CreateDirectory(Path.Combine(databases, "db"));
            FileTool.CopyFile(msgstore, Path.Combine(databases, "db", "msgstore.db"));
            FileTool.CopyFile(Path.Combine(app, "db", "wa.db"), Path.Combine(databases, "db", "wa.db"));
            FileTool.CopyFile(Path.Combine(app, "sp", "com.whatsapp_preferences_light.xml"), Path.Combine(databases, "com.whatsapp_preferences_light.xml"));
            return true;
        }

        private string Adb(string arguments)
        {
            return AdbHelper.ExecuteAdb(_serialNumber, arguments);
        }

        private void Progress(int step)
        {
            ProcessCountEvent?.Invoke(Math.Round(step * 100.0 / 6, 2), step, 6);
        }

        private bool Fail(int code, string reason)
        {
            Trace.TraceError("WhatsApp USB backup failed: " + reason);
            ErrorEvent?.Invoke(code);
            return false;
        }
    }
}
