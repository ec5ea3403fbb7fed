/*
 * Wraps one connected device for backup, file export and app checks. Backup checks the save path
 * and free disk space, starts a MobileBackupService and subscribes four handlers that forward
 * progress, passcode prompts and the final result to the public delegates and the static event.
 * StopBackup removes those handlers before stopping the service off the calling thread.
 * LastBackupSavePath is set when a backup starts; ExistsBackupPath prefers it, and the error
 * handler deletes it. Local backups of the same device are found by scanning two per-user folders,
 * validating each candidate's plist and database files, and keeping the newest by date.
 */
using GarviVo;
using GarviVo.ZenteVanDevice.FileSystems;
using GarviVo.Parsers.Backup;
using GarviVo.Parsers.Photo;
using Service.Apple.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Utilities;
using Utilities.Disk;
using Utilities.Exceptions;
using Utilities.FileOperation;
using Utilities.Plist;
using Utilities.UnitConversion;

namespace Service.Apple
{
    /// <summary>
    /// Apple设备
    /// </summary>
    public class AppleDevice : IDisposable
    {
        /// <summary>
        /// Apple设备对象
        /// </summary>
        private ZenteVan _device;

        /// <summary>
        /// 备份服务
        /// </summary>
        private MobileBackupService _backupService;

#pragma warning disable 67
        /// <summary>
        /// 备份进度
        /// </summary>
        public Action<double> EBackupProgress;

        /// <summary>
        /// 备份结束
        /// </summary>
        public Action<string, bool> EBackupFinished;

        /// <summary>
        /// 备份需要输入密码
        /// </summary>
        public static event Action<bool> EBackupInputPasscodeTip;

        /// <summary>
        /// 拷贝单文件的进度
        /// </summary>
        public Action<double> ECopySignleFileProgress;
#pragma warning restore 67
        /// <summary>
        /// 原版备份是否查找完毕
        /// </summary>
        private bool isLoadedOtherBackup;

        /// <summary>
        /// 原版备份路径
        /// </summary>
        private string otherBackupPath;

        /// <summary>
        /// Running totals for ExportBook: epubLength is the caller's expected size and
        /// epubCopyedLength adds up the chunks reported by the zip class. Both are fields of the
        /// instance and are reset at the start of each ExportBook call.
        /// </summary>
        private double epubLength, epubCopyedLength;

        /// <summary>
        /// Serialises the one-time folder scan in GetOtherBackupPath, so a thread that arrives
        /// during a scan waits and then reads the cached result instead of scanning again.
        /// </summary>
        private object _lockOtherBackup = new object();

        /// <summary>
        /// 设备数据
        /// </summary>
        public AppleData Data { get; private set; }

        /// <summary>
        /// 设备信息
        /// </summary>
        public IDeviceInfo DeviceInfo { get; private set; }

        /// <summary>
        /// 备份保存路径
        /// </summary>
        public string BackupSavePath
        {
            // Not stored on this class; every read goes to Data, so this may be null or empty, and
            // the Backup overload below handles that case.
            get { return Data.BackupSavePath; }
        }

        /// <summary>
        /// 最近一次备份保存路径
        /// </summary>
        public string LastBackupSavePath { get; set; }

        /// <summary>
        /// 存在的备份路径
        /// 优先级 LastBackupSavePath > BackupSavePath > 默认备份路径
        /// </summary>
        internal string ExistsBackupPath
        {
            get
            {
                // LastBackupSavePath is returned only while its directory still exists. Otherwise
                // the result is built from Data.BackupSavePath and SerialNumberForHashing, the
                // same subfolder layout that Backup assigns, and it is not checked for existence.
                // For example, a configured path D:\Backups and serial abc give D:\Backups\abc.
                if (!string.IsNullOrEmpty(LastBackupSavePath) && System.IO.Directory.Exists(LastBackupSavePath))
                    return LastBackupSavePath;
                return System.IO.Path.Combine(Data.BackupSavePath, _device.DeviceInfo.SerialNumberForHashing);
            }
        }

        public AppleDevice(ZenteVan pod)
        {
            // DeviceInfo is copied from the pod once here, but ExistsBackupPath and Backup read
            // _device.DeviceInfo directly.
            _device = pod;
            DeviceInfo = pod.DeviceInfo;

            Data = new AppleData(pod);
        }

        /// <summary>
        /// 备份设备，默认备份至配置路径
        /// </summary>
        /// <param name="backupType"></param>
        public void Backup(BackupDeviceType backupType)
        {
            // Passes the configured path through unchecked; if it is null or empty, the overload
            // reports failure through EBackupFinished instead of throwing.
            this.Backup(backupType, BackupSavePath);
        }

        /// <summary>
        /// 备份设备
        /// </summary>
        /// <param name="backupType"></param>
        /// <param name="backupSavePath"></param>
        public void Backup(BackupDeviceType backupType, string backupSavePath)
        {
            TraceInformation("backup device " + _device.DeviceInfo.SerialNumberForHashing);

            if (string.IsNullOrEmpty(backupSavePath))
            {
                // Reports an empty path, because LastBackupSavePath has not yet been set for this
                // call.
                EBackupFinished?.Invoke("", false);
                return;
            }

            // Set before any later check can fail, so every later failure and the completion or
            // error handlers report the per-device subfolder. For example, E:\bk with serial xyz
            // gives E:\bk\xyz.
            LastBackupSavePath = System.IO.Path.Combine(backupSavePath, _device.DeviceInfo.SerialNumberForHashing);

            //check space
            long freeSpace = DiskTool.GetHardDiskFreeSpace(backupSavePath);
            TraceInformation("save path<" + backupSavePath + "> free space: " + UnitTool.GetFileSizeString(freeSpace, 2));
            // The required space is the used data on the device, capacity minus available: 64 GB
            // capacity with 20 GB available needs 44 GB free on the drive that holds
            // backupSavePath. The subfolder itself is not measured.
            long totalDataSize = _device.DeviceInfo.TotalDataCapacity - _device.DeviceInfo.TotalDataAvailable;
            if (freeSpace < totalDataSize)
            {
                Trace.TraceWarning("there is not enough space on disk to backup device: " + UnitTool.GetFileSizeString(freeSpace, 2) + " < " + UnitTool.GetFileSizeString(totalDataSize, 2));
                EBackupFinished?.Invoke(LastBackupSavePath, false);
                return;
            }

            // A new service is created on every call and stored where StopBackup reads it.
            // Handlers are attached only after the ready check, so a service that fails to start
            // gets no subscriptions.
            _backupService = new MobileBackupService(_device.iPhoneObject);
            _backupService.StartBackupService();
            if (!_backupService.ServiceReadyStatus)
            {
                TraceWarning("backup serivce is not ready");
                EBackupFinished?.Invoke(LastBackupSavePath, false);
                return;
            }

            // These are the four subscriptions StopBackup removes. The error handler also deletes
            // the backup folder, so it must not stay attached to a stopped service.
            _backupService.ShowDialogEvent += _backupService_ShowDialogEvent;
            _backupService.ProgressValueEvent += _backupService_ProgressValueEvent;
            _backupService.ProgressErrorMessageEvent += _backupService_ProgressErrorMessageEvent;
            _backupService.BackUpCompleteEvent += _backupService_BackUpCompleteEvent;

            // The two branches differ only in backup type: All maps to NoAPP and WhatsApp to
            // SingleAPP. Source and Local are aliases of these values and take the same branches.
            // Any other value starts nothing and raises no finished callback.
            switch (backupType)
            {
                case BackupDeviceType.All:
                    _backupService.MobileBackup2(ExcuteEnum.Start, backupSavePath, null, true, BackupTypeEnum.NoAPP, true);
                    break;
                case BackupDeviceType.WhatsApp:
                    _backupService.MobileBackup2(ExcuteEnum.Start, backupSavePath, null, true, BackupTypeEnum.SingleAPP, true);
                    break;
            }
        }

        /// <summary>
        /// 备份完成
        /// </summary>
        /// <param name="complete"></param>
        void _backupService_BackUpCompleteEvent(bool complete)
        {
            TraceInformation(string.Format("backup completed, result: {0}", complete));
            // Forwards the service's result together with the per-device folder recorded when the
            // backup started.
            this.EBackupFinished?.Invoke(LastBackupSavePath, complete);
        }

        /// <summary>
        /// 备份错误
        /// </summary>
        /// <param name="errcode"></param>
        /// <param name="errDescription"></param>
        void _backupService_ProgressErrorMessageEvent(int errcode, string errDescription)
        {
            // The partial per-device folder is removed before failure is reported with that same
            // path, so callers should not expect the folder to survive a failed backup.
            DirectoryTool.DeleteFolderAsync(LastBackupSavePath);
            TraceInformation(string.Format("backup failed, code: {0}, msg: {1}", errcode, errDescription));
            this.EBackupFinished?.Invoke(LastBackupSavePath, false);
        }

        /// <summary>
        /// 获取备份进度
        /// </summary>
        /// <param name="provalue"></param>
        void _backupService_ProgressValueEvent(double provalue)
        {
            // Forwarded unchanged, with no rounding, unlike the two copy-progress handlers, which
            // round to two decimals.
            Trace.WriteLine(string.Format("backup progress: {0}", provalue));
            this.EBackupProgress?.Invoke(provalue);
        }

        /// <summary>
        /// 备份需要提示密码
        /// </summary>
        /// <param name="obj"></param>
        void _backupService_ShowDialogEvent(bool obj)
        {
            // Goes through a static event, so one subscriber receives passcode prompts from every
            // AppleDevice instance without being told which device raised them.
            EBackupInputPasscodeTip?.Invoke(obj);
        }

        /// <summary>
        /// Stop backuping, can be stop remote backup if backup service is exists.
        /// </summary>
        /// <returns></returns>
        public async Task StopBackup()
        {
            // Returns at once when Backup has never created a service on this instance.
            // _backupService is left set after stopping.
            if (this._backupService == null)
                return;

            // A local copy is captured so the Task.Run closure stops this service even if a new
            // Backup call replaces the field in the meantime.
            var backupService = this._backupService;
            // Handlers are detached before the stop, so events raised while the service shuts down
            // cannot reach EBackupFinished or trigger the folder deletion in the error handler.
            backupService.ShowDialogEvent -= this._backupService_ShowDialogEvent;
            backupService.ProgressValueEvent -= this._backupService_ProgressValueEvent;
            backupService.ProgressErrorMessageEvent -= this._backupService_ProgressErrorMessageEvent;
            backupService.BackUpCompleteEvent -= this._backupService_BackUpCompleteEvent;

            // StopBackupService runs on the thread pool so a blocking stop does not hold the
            // caller; the trace is written only after it returns.
            await Task.Run(() =>
            {
                backupService.StopBackupService();
            });
            Trace.TraceInformation("stop backup");
        }

        /// <summary>
        /// 加载iTune的原版备份路径
        /// </summary>
        /// <returns></returns>
        private string GetOtherBackupPath()
        {
            // Double-checked lazy load: the unlocked check skips the lock after the first scan,
            // and the check inside the lock stops a waiting thread from scanning again.
            // isLoadedOtherBackup is set before the empty check, so with no matching backups the
            // first call returns String.Empty and later calls return otherBackupPath, which is
            // still unassigned.
            if (this.isLoadedOtherBackup)
                return this.otherBackupPath;
            lock (this._lockOtherBackup)
            {
                if (this.isLoadedOtherBackup)
                    return this.otherBackupPath;
                List<AppleBackupInfo> backupList = new List<AppleBackupInfo>();
                //Windows XP 路径
                string backupPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Apple Computer\MobileSync\Backup");
                // Results from both locations are merged before sorting, so a backup in either
                // folder can be chosen.
                backupList.AddRange(GetBackupPath(backupPath));

                //Windows 7/Vista 路径
                backupPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), @"Apple\MobileSync\Backup");
                backupList.AddRange(GetBackupPath(backupPath));
                this.isLoadedOtherBackup = true;
                if (backupList.Count == 0)
                    return String.Empty;

                //特殊处理：找备份时间最新的那个备份路径
                List<AppleBackupInfo> orderedList = backupList.OrderByDescending(p => p.Date).ToList();
                // The list is sorted by Date, newest first. Of backups made two and five days ago,
                // the two-day-old one wins. On equal dates the stable sort keeps the first
                // folder's entries ahead.
                this.otherBackupPath = orderedList.First().BackupPath;
            }
            return this.otherBackupPath;
        }

        /// <summary>
        /// 获取备份路径
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        private List<AppleBackupInfo> GetBackupPath(string dir)
        {
            List<AppleBackupInfo> backupList = new List<AppleBackupInfo>();
            // A missing root gives an empty list. Each immediate subdirectory is one candidate,
            // and an exception for one candidate is traced and skipped so the rest are still
            // examined.
            if (System.IO.Directory.Exists(dir))
            {
                string[] dirs = System.IO.Directory.GetDirectories(dir);
                TraceInformation(string.Format("get directory count of <{0}>: {1}", dir, dirs.Length));
                AppleBackupInfo abackInfo = null;
                foreach (string subDir in dirs)
                {
                    try
                    {
                        abackInfo = GetBackupInfomation(subDir);
                        if (abackInfo == null)
                        {
                            continue;
                        }
                        // UUID is non-empty here because GetBackupInfomation returns null
                        // otherwise. The comparison is ordinal and case-sensitive against
                        // SerialNumberForHashing.
                        if (abackInfo.UUID.Equals(_device.DeviceInfo.SerialNumberForHashing))
                        {
                            backupList.Add(abackInfo);
                        }
                    }
                    catch (Exception ex)
                    {
                        TraceWarning(string.Format("get backup info ex:{0}", ex));
                    }

                }
            }
            return backupList;
        }

        /// <summary>
        /// 获取备份信息
        /// </summary>
        /// <param name="backupPath"></param>
        /// <returns></returns>
        private AppleBackupInfo GetBackupInfomation(string backupPath)
        {
            // Checks run in order and stop at the first failure, which returns null.
            // Manifest.plist and Manifest.db must exist, along with at least one of Info.plist and
            // Status.plist. Next, IsEncrypted and Date must parse from Manifest.plist, and finally
            // a UUID must come from Info.plist or Status.plist. Exceptions from the plist reader
            // are not caught here and reach the catch in GetBackupPath.
            AppleBackupInfo backup = new AppleBackupInfo();
            string infoPath = System.IO.Path.Combine(backupPath, "Info.plist");
            string statusPath = System.IO.Path.Combine(backupPath, "Status.plist");
            string dbPath = System.IO.Path.Combine(backupPath, "Manifest.db");
            string manifest = System.IO.Path.Combine(backupPath, "Manifest.plist");
            if (!System.IO.File.Exists(manifest))
            {
                TraceWarning("<" + manifest + "> is not exists");
                return null;
            }
            if (!System.IO.File.Exists(dbPath))
            {
                TraceWarning("<" + dbPath + "> is not exists");
                return null;
            }
            if (!System.IO.File.Exists(statusPath) && !System.IO.File.Exists(infoPath))
            {
                TraceWarning("Info.plist or Status.plist are both not exists");
                return null;
            }

            // 从manifest.plist中读取IsEncrypted
            Dictionary<string, object> manifestDict = PListReadWrite.readPlist(manifest) as Dictionary<string, object>;
            if (manifestDict == null)
            {
                TraceWarning("manifest plist data is null");
                return null;
            }

            object val;
            bool isEncrypted;
            // The value is parsed from its string form, so a boxed true becomes "True", which
            // bool.TryParse accepts. A missing key or a null value fails the parse and rejects the
            // candidate.
            if (!manifestDict.TryGetValue("IsEncrypted", out val) || !bool.TryParse(val?.ToString(), out isEncrypted))
            {
                TraceWarning(string.Format("get <{0}> failed: {1}", "IsEncrypted", val));
                return null;
            }
            backup.IsEncrypted = isEncrypted;

            // 从manifest.plist中读取Date
            object tmpDate;
            DateTime date;
            // Date also goes through ToString() and DateTime.TryParse under the current culture; a
            // missing or unparsable value rejects the candidate.
            if (!manifestDict.TryGetValue("Date", out tmpDate) || !DateTime.TryParse(tmpDate?.ToString(), out date))
            {
                TraceWarning(string.Format("get <{0}> failed: {1}", "Date", tmpDate));
                return null;
            }
            backup.Date = date;

            //info.plist
            object uuidVal;
            Dictionary<string, object> valDict;
            valDict = PListReadWrite.readPlist(infoPath) as Dictionary<string, object>;
            if (valDict != null)
            {
                // When Info.plist yields a dictionary, its Target Identifier is used first.
                // Because of the short-circuit, Manifest.plist's Unique Identifier is looked up
                // only if that key is missing. If neither key exists, the candidate is rejected
                // even when Status.plist has a UUID.
                if ((valDict.TryGetValue("Target Identifier", out uuidVal) || manifestDict.TryGetValue("Unique Identifier", out uuidVal)))
                {
                    backup.UUID = uuidVal?.ToString();
                }
                else
                {
                    return null;
                }
            }
            //status.plist
            if (String.IsNullOrEmpty(backup.UUID))
            {
                // Reached when Info.plist gave no dictionary, or when the key found there held
                // null or an empty value. A missing UUID key or an unreadable file rejects the
                // candidate.
                valDict = PListReadWrite.readPlist(statusPath) as Dictionary<string, object>;
                if (valDict != null && valDict.TryGetValue("UUID", out uuidVal))
                {
                    backup.UUID = uuidVal?.ToString();
                }
                else
                {
                    return null;
                }
            }
            if (String.IsNullOrEmpty(backup.UUID))
            {
                // Reached when Status.plist's UUID value was itself null or empty.
                TraceWarning("get <UUID> failed");
                return null;
            }
            // The candidate folder itself is stored; GetOtherBackupPath returns it for the newest
            // match.
            backup.BackupPath = backupPath;
            return backup;
        }

        /// <summary>
        /// 获取设备备份加密
        /// </summary>
        /// <returns></returns>
        public bool GetDeviceBackUpEncryption()
        {
            return _device.iPhoneObject.GetDeviceBackUpEncryption();
        }

        /// <summary>
        /// 拷贝文件
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        public void ExportFile(string source, string target)
        {
            // Subscribed only for the duration of the synchronous copy, so progress events raised
            // during it reach ECopySignleFileProgress.
            this._device.iPhoneObject.FileCopyProgress += this.IPhoneObject_FileCopyProgress;
            this._device.iPhoneObject.CopyFileFromDevice(source, target);
            this._device.iPhoneObject.FileCopyProgress -= this.IPhoneObject_FileCopyProgress;
        }

        private void IPhoneObject_FileCopyProgress(long fileLength, long bytesCopied, int byteCopy)
        {
            // The fraction copied: 512 of 2048 gives 0.25. Rounding to two decimals means
            // subscribers see steps of 0.01. A fileLength of zero gives Infinity or NaN from the
            // double division, not an exception.
            double progress = (double)bytesCopied / fileLength;
            this.ECopySignleFileProgress?.Invoke(Math.Round(progress, 2));
        }

        /// <summary>
        /// 导出书籍
        /// </summary>
        /// <param name="phonePath"></param>
        /// <param name="tp"></param>
        /// <param name="length"></param>
        public void ExportBook(string phonePath, string tp, double length)
        {
            // Both counters are reset before the existence check, so a call for a missing folder
            // still clears the previous totals. length becomes the progress denominator, and the
            // folder is compressed from the device into tp.
            this.epubCopyedLength = 0;
            this.epubLength = length;
            if (!this._device.FileSystem.DirectoryExists(phonePath))
            {
                TraceWarning("<" + phonePath + "> is not exists");
                return;
            }
            GarviVo.Transfer.MediaTrans.DeviceZipClass zipClass = new GarviVo.Transfer.MediaTrans.DeviceZipClass(_device);
            // Attached only around CompressDeviceFolderFiles, so the counters are updated only
            // while this call compresses.
            zipClass.FileProcessValueEvent += this.ZipClass_FileProcessValueEvent;
            zipClass.CompressDeviceFolderFiles(phonePath, tp);
            zipClass.FileProcessValueEvent -= this.ZipClass_FileProcessValueEvent;
        }

        private void ZipClass_FileProcessValueEvent(long fileLength, int byteCopy)
        {
            // Adds up each chunk and divides by the caller's length: with length 1000, chunks of
            // 300 and 450 report 0.3 and then 0.75. fileLength is not used, and the value can pass
            // 1 if length was too small.
            this.epubCopyedLength += byteCopy;
            double progress = epubCopyedLength / epubLength;
            this.ECopySignleFileProgress?.Invoke(Math.Round(progress, 2));
        }

        /// <summary>
        /// whether check has whatsapp 
        /// </summary>
        /// <returns></returns>
        public bool CheckHasWhatsApp()
        {
            // A null AppObject or a null app list both lead to false. Detection is an exact,
            // case-sensitive match on the key net.whatsapp.WhatsApp.
            var list = this._device.AppObject?.ParseAppList(false);
            var model = list?.FirstOrDefault(p => p.AppKey == "net.whatsapp.WhatsApp");
            return model != null;
        }

        void TraceWarning(string msg)
        {
            // Null messages are traced as empty strings; TraceInformation below does the same.
            Trace.TraceWarning(msg ?? "");
        }

        void TraceInformation(string msg)
        {
            Trace.TraceInformation(msg ?? "");
        }

        /// <summary>
        /// Has an empty body, so disposing leaves _backupService and the device untouched.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// 备份信息
    /// </summary>
    internal class AppleBackupInfo
    {
        /// <summary>
        /// 是否已经加密
        /// </summary>
        public bool IsEncrypted { get; set; }

        /// <summary>
        /// 备份的UUID
        /// </summary>
        public string UUID { get; set; }

        /// <summary>
        /// 备份时间
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// 备份路径
        /// </summary>
        public string BackupPath { get; set; }
    }
}
