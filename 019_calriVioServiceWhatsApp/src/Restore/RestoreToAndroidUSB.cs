/*
 * Restores WhatsApp data to an Android phone over adb and reports progress, errors and
 * confirmations through events. In merge mode, Restore unpacks the Android backup (.ab) with
 * abp.jar and bsdtar, puts the chosen chat database in place of msgstore.db, and repacks it. In
 * clone mode the .ab is copied as it is. Both modes then tar the attachment folder and push it to
 * the phone, run adb restore after installing the legacy APK, extract the attachments and install
 * the regular WhatsApp APK. Commands run through cmd.exe via ExecuteCmd, or SyncCmdExcute when
 * output is parsed line by line; _Step picks which lines PraseProgress counts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Utilities.AppTool;
using Utilities.FileOperation;
using Utilities.ThreadOperation;

namespace calriVio.Service.WhatsApp.Restore
{
    /// <summary>
    /// Each instance works on one device, chosen by SerialNumber, and keeps its files under
    /// &lt;cache&gt;/RestoreWhatsApp/&lt;serial&gt;.
    /// </summary>
    public class RestoreToAndroidUSB : ThreadControl
    {
        public string SerialNumber
        {
            get;
            private set;
        }

        public string TargetABPath
        {
            get;
            private set;
        }

        public string ChatDatabasePath
        {
            get;
            set;
        }

        public string AttachmentFolderPath
        {
            get;
            set;
        }

        public string OfficalApkPath
        {
            get;
            set;
        }

        /// <summary>
        /// Current stage of Restore; PraseProgress reads it to decide how to parse output lines, so
        /// it must be set before each SyncCmdExcute.
        /// </summary>
        private WhatsAppRestoreStep _Step;
        private const string _WhatsAppPackage = "com.whatsapp";
        /// <summary>
        /// Added to install commands when the device reports Android 14, letting pm install an APK
        /// whose target SDK is below that release's minimum.
        /// </summary>
        private const string _DowngradeAndroid14 = "--bypass-low-target-sdk-block";

        private string _TempWorkPath;
        private string _PackageListPath;

        /// <summary>
        /// True for the clone constructor, where the .ab is restored unchanged and no chat database
        /// is needed; false for merge.
        /// </summary>
        private bool isAndroidClone;
        /// <summary>
        /// adb.exe from the application folder, bound to the device with -s and ending in a space;
        /// set at the start of Restore, so the adb helpers only work after that.
        /// </summary>
        private string _adbCmd;
        private bool isAndroid14;
         /// <summary>
         /// MD5 of the APK installed by InstallOfficalWhatsApp, passed to UserCheckRestoreFunc and
         /// cleared when Restore ends.
         /// </summary>
         private string _currentMd5;

        #region 进度信息
        /// <summary>
        /// Counters updated by PraseProgress from the output of bsdtar and adb; totals are set by
        /// Restore before the matching command runs.
        /// </summary>
        public int CurrentUnTarProgress
        {
            get;
            set;
        }
        public int TotalUnTarCount
        {
            get;
            set;
        }

        public int CurrentBsdTarProgress
        {
            get;
            set;
        }
        public int TotalBsdTarCount
        {
            get;
            set;
        }

        public long CurrentPushByteLength
        {
            get;
            set;
        }
        public long TotalPushByteLength
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Arguments are the stage, a percent of 0 to 100 and the fixed maximum 100.
        /// </summary>
        public event Action<WhatsAppRestoreStep, float, int> ProgressEvent;
        /// <summary>
        /// Host callback that must return true for adb restore to run; a missing handler counts as
        /// refusal.
        /// </summary>
        public event Func<bool> RestoreInputPasswordFunc;
        /// <summary>
        /// Gets the MD5 of the installed APK; returning true repeats the whole phone-side restore
        /// loop.
        /// </summary>
        public event Func<string, bool> UserCheckRestoreFunc;
        public event Func<bool> OldWhatsAppPermissionFunc;
        public event Action<string> ErrorEvent;
        public event Func<bool> CloseInputPasswordFunc;


        /// <summary>
        /// Merge mode: the chat database at chatDatabasePath replaces msgstore.db in the device
        /// backup at targetABPath.
        /// </summary>
        public RestoreToAndroidUSB(string serialNumber, string targetABPath, string chatDatabasePath,
            string attachmentFolderPath)
        {
            isAndroidClone = false;
            SerialNumber = serialNumber;
            TargetABPath = targetABPath;
            ChatDatabasePath = chatDatabasePath;
            AttachmentFolderPath = attachmentFolderPath;

            // The work folder is created up front so later cmd.exe steps can cd into it.
            _TempWorkPath = ApplicationTool.GetApplicationCachePath();
            _TempWorkPath = Path.Combine(_TempWorkPath, "RestoreWhatsApp", SerialNumber);
            if (!new DirectoryInfo(_TempWorkPath).Exists)
            {
                new DirectoryInfo(_TempWorkPath).Create();
            }
        }


        /// <summary>
        /// Clone mode: sourceABPath is restored as it is, and ChatDatabasePath stays null because
        /// Restore skips that check.
        /// </summary>
        public RestoreToAndroidUSB(string serialNumber, string sourceABPath, string attachmentFolderPath)
        {
            isAndroidClone = true;
            SerialNumber = serialNumber;
            TargetABPath = sourceABPath;
            AttachmentFolderPath = attachmentFolderPath;

            _TempWorkPath = ApplicationTool.GetApplicationCachePath();
            _TempWorkPath = Path.Combine(_TempWorkPath, "RestoreWhatsApp", SerialNumber);
            if (!new DirectoryInfo(_TempWorkPath).Exists)
            {
                new DirectoryInfo(_TempWorkPath).Create();
            }
        }

        /// <summary>
        /// Returns false on any failed check, refusal, error or skip; otherwise returns the
        /// negation of the last UserCheckRestoreFunc answer. An empty whatsAppApkPath makes it pull
        /// the installed WhatsApp APK from the device first.
        /// </summary>
        public bool Restore(string whatsAppApkPath)
        {
            WriteInfo("whatsapp restoring, apk path: " + whatsAppApkPath);
            WriteInfo("target device number: " + SerialNumber);
            WriteInfo("target ab file path : " + TargetABPath);


            if (string.IsNullOrEmpty(SerialNumber))
            {
                PublishErrorEvent("target device serialnumber is null!");
                return false;
            }

            // The adb prefix is built before BackupWhatsAppOfficalApk, which already sends adb
            // commands.
            _adbCmd = $"\"{Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "adb.exe")}\" -s {SerialNumber} ";

            if (string.IsNullOrEmpty(TargetABPath) || !new FileInfo(TargetABPath).Exists)
            {
                PublishErrorEvent("target ab path is null!");
                return false;
            }

            if (!isAndroidClone)
            {
                if (string.IsNullOrEmpty(ChatDatabasePath) || !new FileInfo(ChatDatabasePath).Exists)
                {
                    PublishErrorEvent("source chat database is null!");
                    return false;
                }
            }

            if (string.IsNullOrEmpty(whatsAppApkPath))
            {
                if (!BackupWhatsAppOfficalApk())
                {
                    PublishErrorEvent("backup target whatsapp offical apk failed!");
                    return false;
                }
            }
            else
            {
                OfficalApkPath = whatsAppApkPath;
            }


            var androidVersionInfo = ExecuteCmd($"{_adbCmd} shell getprop ro.build.version.release").Split('\n');
            isAndroid14 = androidVersionInfo[4].Trim().Equals("14");
            WriteInfo($"android version: {androidVersionInfo[4].Trim()}");
            
            // CheckThread and IsSkip come from ThreadControl; between stages a set IsSkip makes
            // Restore return false.
            CheckThread();
            if (IsSkip)
            {
                return false;
            }


            // Clone mode copies the .ab under the name that RestoreWhatsAppDataToPhone restores,
            // skipping the whole unpack/repack stage.
            if (isAndroidClone)
            {
                new FileInfo(TargetABPath).CopyTo(new FileInfo(Path.Combine(_TempWorkPath, "WhatsAppRestore.ab")).FullName, true);
            }
            else
            {
                _Step = WhatsAppRestoreStep.UnTarWhatsAppTar;
                // java.exe lives under APPDATA; the bundled java folder is copied there before the
                // existence check.
                var sourceAbpPath = Path.Combine(ApplicationTool.GetAPPDATAPath(), @"java\bin\java.exe");
                if (!Directory.Exists(sourceAbpPath))
                {
                    DirectoryTool.CopyFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "java"), Path.Combine(ApplicationTool.GetAPPDATAPath(), "java"), false);
                }

                if (!File.Exists(sourceAbpPath))
                {
                    PublishErrorEvent($"<{sourceAbpPath}> is not exists.");
                    return false;
                }
                // Unpacks the backup to WhatsAppBackup.tar with password 1234; the same password
                // is used when repacking, and the trace in RestoreWhatsAppDataToPhone asks the
                // user for it. Any output containing "error" counts as failure.
                var unpackresult =
                    ExecuteCmd(
                        $"\"{sourceAbpPath}\" -jar abp.jar unpack \"{TargetABPath}\" \"{Path.Combine(_TempWorkPath, "WhatsAppBackup.tar")}\" 1234");
                ProgressEvent?.Invoke(_Step, 3f, 100);

                if (unpackresult.Contains("error"))
                {
                    PublishErrorEvent("unpack whatsapp ab failed!");
                    return false;
                }

                CheckThread();
                if (IsSkip)
                {
                    return false;
                }

                // The first two characters of the path, for example "D:", switch cmd.exe's drive,
                // because cd alone does not change drive. bsdtar tf writes every entry name to
                // package.list.
                ExecuteCmd(
                    $"{_TempWorkPath.Substring(0, 2)} && cd \"{_TempWorkPath}\" && \"{System.AppDomain.CurrentDomain.BaseDirectory}/bsdtar.exe\" tf {"WhatsAppBackup.tar"} > package.list");
                _PackageListPath = Path.Combine(_TempWorkPath, "package.list");
                ProgressEvent?.Invoke(_Step, 6f, 100);

                if (!new FileInfo(_PackageListPath).Exists || _PackageListPath.Length == 0)
                {
                    PublishErrorEvent("package list is null!");
                    return false;
                }

                CheckThread();
                if (IsSkip)
                {
                    return false;
                }

                // The line count of package.list gives the total for the extraction progress: with
                // 200 entries, 50 lines of "x apps/com.whatsapp..." yield 50/200*10 = 2.5.
                var packageList = File.ReadAllLines(_PackageListPath);
                TotalUnTarCount = packageList.Length;
                SyncCmdExcute(
                    $"{_TempWorkPath.Substring(0, 2)} && cd \"{_TempWorkPath}\" && \"{System.AppDomain.CurrentDomain.BaseDirectory}/bsdtar.exe\" xvf {"WhatsAppBackup.tar"}");

                ProgressEvent?.Invoke(_Step, 10f, 100);

                _Step = WhatsAppRestoreStep.CopyDatabaseToTarget;
                // A backup without apps/com.whatsapp/db/msgstore.db is treated as a device not
                // signed in to WhatsApp.
                var sourceDbFile = new FileInfo(Path.Combine(_TempWorkPath, "apps", _WhatsAppPackage, "db", "msgstore.db"));
                if (!sourceDbFile.Exists)
                {
                    PublishErrorEvent("target device not login whatsapp!");
                    return false;
                }

                // The old file is deleted first because CopyTo without overwrite throws if the
                // target exists.
                sourceDbFile.Delete();

                new FileInfo(ChatDatabasePath).CopyTo(sourceDbFile.FullName);
                ProgressEvent?.Invoke(_Step, 20f, 100);

                _Step = WhatsAppRestoreStep.RemovePackageList;
                // The replaced database's SQLite -shm and -wal companion files are removed, and
                // their entries are taken out of package.list so that bsdtar -T does not look for
                // them.
                FileTool.DeleteFile(sourceDbFile.FullName + "-shm");
                FileTool.DeleteFile(sourceDbFile.FullName + "-wal");

                var newPackageList = new System.Collections.Generic.List<string>();
                foreach (var package in packageList)
                {
                    if (package.EndsWith("msgstore.db-shm") || package.EndsWith("msgstore.db-wal"))
                    {
                        continue;
                    }

                    newPackageList.Add(package);
                }

                packageList = newPackageList.ToArray();
                File.WriteAllLines(_PackageListPath, packageList);
                ProgressEvent?.Invoke(_Step, 30f, 100);

                CheckThread();
                if (IsSkip)
                {
                    return false;
                }

                // Packing from package.list keeps the original entry order and contents, apart
                // from the two removed files.
                _Step = WhatsAppRestoreStep.PackToTar;
                ExecuteCmd(
                    $"{_TempWorkPath.Substring(0, 2)} && cd \"{_TempWorkPath}\" && \"{AppDomain.CurrentDomain.BaseDirectory}/bsdtar.exe\" cf WhatsAppRestore.tar -T package.list");
                ProgressEvent?.Invoke(_Step, 40f, 100);

                CheckThread();
                if (IsSkip)
                {
                    return false;
                }

                // Repacks the tar into WhatsAppRestore.ab, the file adb restore later reads;
                // "error" in the output counts as failure.
                _Step = WhatsAppRestoreStep.TarToAndroidBackup;
                var packBackuoResult =
                    ExecuteCmd(
                        $"\"{sourceAbpPath}\" -jar abp.jar pack \"{_TempWorkPath}/WhatsAppRestore.tar\" \"{_TempWorkPath}/WhatsAppRestore.ab\" 1234");

                if (packBackuoResult.Contains("error"))
                {
                    PublishErrorEvent("pack whatsapp ab failed!");
                    return false;
                }

                ProgressEvent?.Invoke(_Step, 50f, 100);
            }

            CheckThread();
            if (IsSkip)
            {
                return false;
            }

            // This stage only reports progress; attachments are archived in place from
            // AttachmentFolderPath.
            _Step = WhatsAppRestoreStep.CopyAttachmentToTmpFolder;
            ProgressEvent?.Invoke(_Step, 60f, 100);

            _Step = WhatsAppRestoreStep.PackAttachmentToTar;
            // The file count sets TotalBsdTarCount, and later the total for extraction on the
            // device.
            TotalBsdTarCount = DirectoryTool.GetFolderFileCount(Path.Combine(AttachmentFolderPath, "WhatsApp"));
            // Creates WhatsApp.tar inside AttachmentFolderPath from its WhatsApp subfolder, so the
            // folder must be on a drive and path cmd.exe can cd into.
            SyncCmdExcute(
                $"{AttachmentFolderPath.Substring(0, 2)} && cd \"{AttachmentFolderPath}\" && \"{AppDomain.CurrentDomain.BaseDirectory}/bsdtar.exe\" cvf WhatsApp.tar WhatsApp");

            // The archive size is the denominator for push progress in PraseProgress.
            TotalPushByteLength = new FileInfo(Path.Combine(AttachmentFolderPath, "WhatsApp.tar")).Length;

            ProgressEvent?.Invoke(_Step, 70f, 100);

            bool continueInstall;
            bool? userCheckResult;
            // One pass restores the backup, pushes and extracts attachments, and installs the
            // regular APK. It repeats while the install succeeds and UserCheckRestoreFunc returns
            // true.
            do
            {
                if (!RestoreWhatsAppDataToPhone())
                {
                    PublishErrorEvent("restore whatsapp backup to phone failed!");
                    return false;
                }
                ProgressEvent?.Invoke(_Step, 80f, 100);

                _Step = WhatsAppRestoreStep.PushAttachmentToAndroid;
                // The archive is pushed to two folders, /sdcard/Android/media/com.whatsapp/ and
                // /sdcard/, and extracted in each.
                ExecuteCmd($"{_adbCmd} shell \"mkdir /sdcard/Android/media/{_WhatsAppPackage}/\"");
                ProgressEvent?.Invoke(_Step, 82f, 100);

                ExecuteCmd($"{_adbCmd} push \"{Path.Combine(AttachmentFolderPath, "WhatsApp.tar")}\" /sdcard/Android/media/{_WhatsAppPackage}/");
                ProgressEvent?.Invoke(_Step, 84f, 100);

                ExecuteCmd($"{_adbCmd} shell \"mkdir /sdcard/\"");
                ProgressEvent?.Invoke(_Step, 86f, 100);

                ExecuteCmd($"{_adbCmd} push \"{Path.Combine(AttachmentFolderPath, "WhatsApp.tar")}\" /sdcard/");
                ProgressEvent?.Invoke(_Step, 90f, 100);

                _Step = WhatsAppRestoreStep.UnTarWhatsAppAttachmentFormSdcard;

                TotalUnTarCount = TotalBsdTarCount;
                // In each folder, && makes rm run only after tar succeeds, so the archive stays in
                // place if extraction fails or is killed.
                SyncCmdExcute(
                    $"set ADB_TRACE=0 && {_adbCmd} shell \"cd /sdcard/Android/media/{_WhatsAppPackage}/ && tar xvf WhatsApp.tar && rm -rf WhatsApp.tar\"");
                ProgressEvent?.Invoke(_Step, 91f, 100);

                SyncCmdExcute(
                    $"set ADB_TRACE=0 && {_adbCmd} shell \"cd /sdcard/ && tar xvf WhatsApp.tar && rm -rf WhatsApp.tar\"");
                ProgressEvent?.Invoke(_Step, 92f, 100);

                bool isTimeOutAndroid14 = false;
                // Runs the same extraction again without listing file names, limited to 180
                // seconds; after a successful earlier pass the archive is gone and tar just fails.
                var cmdresult =ExecuteCmd(
                    $"{_adbCmd} shell \"cd /sdcard/Android/media/{_WhatsAppPackage}/ && tar xf WhatsApp.tar && rm -rf WhatsApp.tar\"",180,ref isTimeOutAndroid14);
                ProgressEvent?.Invoke(_Step, 93f, 100);

                Trace.TraceInformation(cmdresult);
                // After a timeout in the first folder the second folder's pass is skipped; the
                // flag is only ever set to true, so it starts false.
                if (!isTimeOutAndroid14)
                {
                    var cmdresult2 =
                        ExecuteCmd(
                            $"{_adbCmd} shell \"cd /sdcard/ && tar xf WhatsApp.tar && rm -rf WhatsApp.tar\"",180, ref isTimeOutAndroid14);
                    ProgressEvent?.Invoke(_Step, 94f, 100);

                    Trace.TraceInformation(cmdresult2);
                }




                // Fixes file names in the Sent audio and document folders of both extracted
                // copies.
                RecoverWrongMediaName("/sdcard/WhatsApp/Media/WhatsApp Audio/Sent", "AUD-");
                RecoverWrongMediaName("/sdcard/Android/media/com.whatsapp/WhatsApp/Media/WhatsApp Audio/Sent", "AUD-");
                RecoverWrongMediaName("/sdcard/WhatsApp/Media/WhatsApp Documents/Sent", "DOC-");
                RecoverWrongMediaName("/sdcard/Android/media/com.whatsapp/WhatsApp/Media/WhatsApp Documents/Sent", "DOC-");
                ProgressEvent?.Invoke(_Step, 97f, 100);

                // The install result and the user's answer together decide whether the loop runs
                // again.
                continueInstall = InstallOfficalWhatsApp();
                userCheckResult = UserCheckRestoreFunc?.Invoke(_currentMd5);
            } while (continueInstall && (userCheckResult ?? false));
            _currentMd5 = "";
            ProgressEvent?.Invoke(_Step, 100f, 100);

            // With userCheckResult false or null, which happens when no handler exists, this
            // returns true.
            return !(userCheckResult ?? false);
        }

        /// <summary>
        /// Lists folder on the device and renames each entry that starts with patternName,
        /// replacing every '_' with '.': "AUD-1_opus" becomes "AUD-1.opus". A missing folder is
        /// skipped.
        /// </summary>
        void RecoverWrongMediaName(string folder, string patternName)
        {
            var resultString = ExecuteCmd($"{_adbCmd} shell \"ls '{folder}'\"");
            if (resultString.Contains("No such file or directory"))
            {
                return;
            }
            var files = resultString.Split('\n');

            foreach (var file in files)
            {
                var name = file.Trim();
                // Names ending in '.' or holding a double quote are left alone; the prefix test
                // uses the untrimmed line.
                if (file.StartsWith(patternName) && !name.EndsWith(".") && name.IndexOf('"') < 0)
                {
                    ExecuteCmd($"{_adbCmd} shell \"cd {QuoteShellArgument(folder)} && mv {QuoteShellArgument(name)} {QuoteShellArgument(name.Replace('_', '.'))}\"");
                }
            }
        }

        /// <summary>
        /// Wraps value in single quotes for the device shell and turns each embedded quote into
        /// '\'' : it's becomes 'it'\''s'.
        /// </summary>
        private static string QuoteShellArgument(string value)
        {
            return "'" + value.Replace("'", "'\\''") + "'";
        }

        //恢复微信数据
        private bool RestoreWhatsAppDataToPhone()
        {
            // The legacy WhatsApp must be in place before adb restore, so a failed version step
            // stops the restore.
            if (!CheckWhatsAppVersion())
            {
                return false;
            }
            _Step = WhatsAppRestoreStep.RestoreAndroidBackup;

            Trace.TraceInformation("RestoreToAndroidUSB : Please wait... settings restore password 1234 and click on the phone to restore my data");
            // adb restore runs only after the host confirms, and it waits until the restore is
            // accepted on the phone; CloseInputPasswordFunc then runs regardless of the command's
            // output.
            var userInputPasswod = RestoreInputPasswordFunc?.Invoke() ?? false;
            if (userInputPasswod)
            {
                ExecuteCmd($"{_adbCmd} restore \"{_TempWorkPath}/WhatsAppRestore.ab\"");
                CloseInputPasswordFunc?.Invoke();
                return true;
            }

            Trace.TraceError("RestoreToAndroidUSB : Restore WhatsApp Data Failed, User Deind!");
            return false;
        }

        /// <summary>
        /// Reads versionName from pm dump and prepares the device. If major &gt; 2 or minor &gt;
        /// 11, it uninstalls and installs LegacyWhatsApp.apk. Exactly 2.11.431 passes unchanged.
        /// Any other parsed version, or an unparsable one, fails. With no versionName, it installs
        /// the legacy APK.
        /// </summary>
        private bool CheckWhatsAppVersion()
        {
            _Step = WhatsAppRestoreStep.CheckWhatsAppVersion;
            var versionInfo = ExecuteCmd($"{_adbCmd} shell \"pm dump {_WhatsAppPackage} | grep 'versionName'\"");
            if (versionInfo.Contains("versionName="))
            {
                // Takes the text after the first '='; Version.TryParse trims white space, so a
                // trailing newline still parses.
                var versionStr = versionInfo.Split('=')[1];
                Trace.TraceInformation("check whatsapp version: " + versionStr);
                if (System.Version.TryParse(versionStr, out var version))
                {
                    //1.有旧版本微信,但不为新版本微信
                    if (version.Major > 2 || version.Minor > 11)
                    {
                        // After uninstalling, CheckIsTimeOut installs LegacyWhatsApp.apk with a
                        // 300-second limit, and the app is started so the host can prompt for
                        // permissions.
                        _ = ExecuteCmd($"{_adbCmd} uninstall {_WhatsAppPackage}");
                        if (!CheckIsTimeOut())
                        {
                            return false;
                        }
                        _= ExecuteCmd($"{_adbCmd} shell am start -n {_WhatsAppPackage}/.Main");
                        OldWhatsAppPermissionFunc?.Invoke();
                        return true;
                    }
                    //2.有旧版本微信,但已经为新版本微信,跳过安装
                    if (version == new System.Version(2, 11, 431))
                    {
                        // Only this exact version passes without a reinstall; for example 2.11.430
                        // falls through to false.
                        return true;
                    }
                }
            }
            else
            {
                //3.没有安装微信
                CheckIsTimeOut();
                // LegacyWhatsApp.apk is looked up in the cmd.exe working directory, the
                // application folder.
                ExecuteCmd(
                    $"{_adbCmd} install {(isAndroid14 ? _DowngradeAndroid14 : "")} -r -d --user 0 LegacyWhatsApp.apk");
                ExecuteCmd($"{_adbCmd} shell am start -n {_WhatsAppPackage}/.Main");
                OldWhatsAppPermissionFunc?.Invoke();
                return true;
            }
            return false;
        }


        //安装官方微信
        private bool InstallOfficalWhatsApp()
        {
            // The MD5 is stored first so UserCheckRestoreFunc in Restore receives it; the trace
            // only compares it with a fixed hash.
            _currentMd5 = FileTool.GetFileMD5(OfficalApkPath);
            Trace.TraceInformation($"install offical whatsapp, is newest app: {!_currentMd5.Equals("73FA47A3870D0B9EE6E29D843118E09B", StringComparison.OrdinalIgnoreCase)}, md5: {_currentMd5}");
            // No space is needed after the prefix because _adbCmd already ends with one. -r -d
            // allow reinstalling over the legacy build and installing a lower version.
            var installApkAPP = ExecuteCmd($"{_adbCmd}install -r -d {(isAndroid14?_DowngradeAndroid14:"")} \"{OfficalApkPath}\"");
            if (!installApkAPP.Contains("Success"))
            {
                Trace.TraceError("RestoreToAndroidUSB : Install Offical WhatsApp Failed:\"" + installApkAPP.Split('\n')[4] + "\"");
            }
            return installApkAPP.Contains("Success");
        }

        //备份官方微信
        private bool BackupWhatsAppOfficalApk()
        {
            Trace.TraceInformation("Backup WhatsApp Offical Apk...");
            var packagePathInfo = ExecuteCmd($"{_adbCmd} shell pm path {_WhatsAppPackage}");
            if (packagePathInfo.Contains("package:"))
            {
                var lines = packagePathInfo.Split('\n');
                var backupResult = ExecuteCmd(
                    $"{_adbCmd} pull {lines[4].Replace("package:", "").Trim()} \"{_TempWorkPath}/{"whatsapp.apk"}\"");
                // OfficalApkPath is set even when the pull fails; the return value reports whether
                // adb printed "1 file pulled".
                OfficalApkPath = Path.Combine(_TempWorkPath, "whatsapp.apk");

                return backupResult.Contains("1 file pulled");
            }
            Trace.TraceError("Backup WhatsApp Offical Apk Failed:\"" + packagePathInfo.Split('\n')[4] + "\"");
            return false;
        }


        private Process _process;

        /// <summary>
        /// Starts a hidden cmd.exe, types cmd followed by &amp;exit, and returns stdout followed by
        /// stderr. Each call replaces _process, which the timeout helpers kill.
        /// </summary>
        public string ExecuteCmd(string cmd)
        {
            _process = new Process();
            _process.StartInfo.FileName = "cmd.exe";
            _process.StartInfo.WorkingDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            _process.StartInfo.UseShellExecute = false;
            _process.StartInfo.RedirectStandardInput = true;
            _process.StartInfo.RedirectStandardOutput = true;
            _process.StartInfo.RedirectStandardError = true;
            _process.StartInfo.CreateNoWindow = true;

            _process.Start();
            _process.StandardInput.WriteLine(cmd + @"&exit");
            _process.StandardInput.AutoFlush = true;
            // stderr is read asynchronously while stdout is read to the end, so a full stderr pipe
            // cannot block the child while this thread waits on stdout.
            var errTask = _process.StandardError.ReadToEndAsync();
            var outstr = _process.StandardOutput.ReadToEnd();
            var errorstr = errTask.Result;
            if (!string.IsNullOrEmpty(errorstr))
                Trace.TraceInformation("RestoreToAndroidUSB : " + errorstr);
            _process.WaitForExit();
            _process.Close();

            return outstr + errorstr;
        }

        /// <summary>
        /// Runs ExecuteCmd on the thread pool and races it against a delay of timeOut seconds. On
        /// timeout it sets isTimeOut, kills the latest _process and returns an empty string.
        /// </summary>
        public string ExecuteCmd(string cmd,int timeOut,ref bool isTimeOut)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var responseTask = Task.Run(()=>this.ExecuteCmd(cmd), cts.Token);
            var responseTimeout = SetTimeOut(timeOut*1000);
            Task.WaitAny(responseTask, responseTimeout);

            if (responseTask.IsCompleted) // 操作未超时
            {
                return responseTask.Result;
            }

            isTimeOut = true;
            try
            {
                // _process is shared, so this kills whichever ExecuteCmd process was created last;
                // errors from an already exited process are ignored.
                _process?.Kill();
            }
            catch (Exception)
            {
            }
            cts.Cancel();
            return "";
        }

        private async Task SetTimeOut(int timeOut) // timeOut 单位：ms
        {
            await Task.Delay(timeOut);
        }

        private Process _syncProcess;

        /// <summary>
        /// Like ExecuteCmd but streams each stdout and stderr line to PraseProgress and returns
        /// nothing; _syncProcess lets PraseProgress kill the run from inside the callbacks.
        /// </summary>
        public void SyncCmdExcute(string cmd)
        {
            Trace.TraceInformation($"RestoreToAndroidUSB : whatsapp restore cmd: {cmd}");
            var process = new Process()
            {
                StartInfo =
                {
                    CreateNoWindow = true,
                    FileName = "cmd.exe",
                    UseShellExecute = false,
                    RedirectStandardError = true,
                }
            };
            process.OutputDataReceived += Process_OutputDataReceived;
            process.ErrorDataReceived += Process_ErrorDataReceived;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            _syncProcess = process;
            process.Start();
            process.StandardInput.WriteLine(cmd + " & exit");
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            process.WaitForExit();
            process.Close();
        }

        private void Process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            PraseProgress(e.Data);
        }

        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            PraseProgress(e.Data);
        }

        /// <summary>
        /// Called on the event threads for every line, including the null sent when a stream ends.
        /// bsdtar's "Error exit delayed from previous errors." kills the process in any stage;
        /// other checks depend on _Step.
        /// </summary>
        private void PraseProgress(string data)
        {
            Trace.TraceInformation("RestoreToAndroidUSB output: " + data);
            if (!string.IsNullOrEmpty(data) && data.Contains("Error exit delayed from previous errors."))
            {
                KillSyncProcess();
            }

            if (_Step == WhatsAppRestoreStep.UnTarWhatsAppTar)
            {
                if (data != null && data.StartsWith($"x apps/{_WhatsAppPackage}"))
                {
                    CurrentUnTarProgress++;
                    // Extraction adds at most 10 points; with TotalUnTarCount zero the float
                    // division gives Infinity or NaN instead of throwing.
                    var progress = (float) CurrentUnTarProgress / (float) TotalUnTarCount * 10;
                    ProgressEvent?.Invoke(_Step, progress, 100);
                }
            }
            else if (_Step == WhatsAppRestoreStep.PackAttachmentToTar)
            {
                if (data != null && data.StartsWith($"a WhatsApp"))
                {
                    CurrentBsdTarProgress++;
                    var progress = (float) CurrentBsdTarProgress / (float) TotalBsdTarCount * 10;
                }
            }
            else if (_Step == WhatsAppRestoreStep.PushAttachmentToAndroid)
            {
                if (data != null && data.Contains("QUIT...."))
                {
                    KillSyncProcess();
                }

                if (data != null && data.Contains("disconnected"))
                {
                    KillSyncProcess();
                }

                // Parses len=N from adb trace lines of DATA writes and maps pushed bytes onto 80
                // to 90: 500,000 of 1,000,000 bytes gives 5 + 80 = 85. A non-numeric length makes
                // int.Parse throw.
                if (data != null && data.Contains("[truncated]") && data.Contains("writex") && data.Contains("DATA"))
                {
                    var length = data.Split(' ').FirstOrDefault(s => s.StartsWith("len="));
                    if (length != null)
                    {
                        var pushByteLength = int.Parse(length.Split('=')[1]);
                        CurrentPushByteLength += pushByteLength;
                        var progress = (float) CurrentPushByteLength / (float) TotalPushByteLength * 10;
                        progress += 80;
                        ProgressEvent?.Invoke(_Step, progress, 100);
                    }
                }
            }
            else if (_Step == WhatsAppRestoreStep.UnTarWhatsAppAttachmentFormSdcard)
            {
                if (data != null && data.Contains("QUIT...."))
                {
                    KillSyncProcess();
                }

                if (data != null && data.Contains("had errors"))
                {
                    KillSyncProcess();
                }

                // In this stage an empty line, or the null at the end of a stream, also kills the
                // running process.
                if (string.IsNullOrEmpty(data))
                {
                    KillSyncProcess();
                }

                if (data != null && data.StartsWith($"WhatsApp/"))
                {
                    CurrentUnTarProgress++;
                    var progress = (float) CurrentUnTarProgress / (float) TotalUnTarCount * 10;
                }
            }
        }

        /// <summary>
        /// Kills every process with the given name, ignoring any error from the lookup or from
        /// Kill.
        /// </summary>
        public void KillProcess(string name)
        {
            try
            {
                var processes = Process.GetProcessesByName(name);
                if (processes != null && processes.Count() > 0)
                {
                    foreach (var process in processes)
                    {
                        process.Kill();
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Stops the current SyncCmdExcute process; errors, for example from an exited process, are
        /// ignored.
        /// </summary>
        private void KillSyncProcess()
        {
            try
            {
                _syncProcess?.Kill();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Logs the message tagged clone or merge, then passes it to ErrorEvent subscribers.
        /// </summary>
        public void PublishErrorEvent(string msg)
        {
            WriteError("whatsapp transfer error <" + (isAndroidClone ? "clone" : "merge") + ">: " + msg);
            ErrorEvent?.Invoke(msg);
        }
        // 检查重新安装旧版本的微信是否超时
        public bool CheckIsTimeOut()
        {
            var cts = new System.Threading.CancellationTokenSource();
            var responseTask = Task.Run(() => {
                _ = ExecuteCmd($"{_adbCmd} install {(isAndroid14 ? _DowngradeAndroid14 : "")} -r -d --user 0 LegacyWhatsApp.apk");
            }, cts.Token);

            var result = responseTask.Wait(TimeSpan.FromSeconds(300));
            if (result)
            {
                Trace.TraceInformation("ExecuteCmd Not TimeOut");
                return true;
            }
            
            // operation timed out
            Trace.TraceInformation("ExecuteCmd TimeOut,Install old whatsapp failed");
            cts.Cancel();
            try
            {
                _process?.Kill();
            }
            catch (Exception)
            {
            }

            return false;
        }
    }
}
