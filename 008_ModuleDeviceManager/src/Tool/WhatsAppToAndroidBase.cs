/*
 * Runs a staged WhatsApp transfer onto an Android target, with derived classes supplying the
 * source backup and the source chats and call logs. Each StartTransfer overload sets
 * TotalStepCount and the source type, then runs its steps in order. A failing step publishes the
 * final result itself and sets isContinue false, so the caller just returns. Step2 backs up the
 * target into a cache folder, Step3 merges chats and calls using that backup, and Step4 restores
 * either the merged target backup or the source backup onto the device. Progress, step changes and
 * results are reported through events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Core.Tracing;
using calriVio.Service.WhatsApp;
using calriVio.Service.WhatsApp.Restore;
using Google.Protobuf;
using Module.Base.Model;
using Module.Base.Tool;
using Module.Base.Utilities;
using Project.DB.WhatsApp.Model;
using Project.Enums;
using Project.Enums.Control;
using Prism.Regions;
using Prism.Services.Dialogs;
using Service.Android.Device;
using Utilities;
using Utilities.AppTool;
using Utilities.ThreadOperation;

namespace Module.DeviceManager.Tool
{
    abstract class WhatsAppToAndroidBase : ThreadControl
    {
        /// <summary>
        /// 是否使用合并方式传输
        /// 若手机中已存在WhatsApp聊天记录, 则合并方式传输, 否则使用全量传输
        /// </summary>
        bool _isMerge = false;

        /// <summary>
        /// Filled either by the selection overload or by Step3's loading; Step4 counts them again
        /// to report successes, and either list may be null.
        /// </summary>
        List<WAChat> _chats;
        List<WACall> _callLogs;


        #region fiels and property

        /// <summary>
        /// 当前选择的dialog组件所需参数
        /// </summary>
        protected DialogParameters DialogParameter { get; set; }

        /// <summary>
        /// 源设备编号
        /// </summary>
        protected string sourceNumber;

        /// <summary>
        /// 缓存目录, 所有临时生成的文件都存放其中
        /// </summary>
        protected string cachePath;

        /// <summary>
        /// 数据源，备份路径
        /// </summary>
        protected string sourceBackupPath;

        /// <summary>
        /// 目标设备，本机缓存路径
        /// </summary>
        protected string targetBackupPath;

        /// <summary>
        /// 目标设备
        /// </summary>
        protected DeviceModel targetDevice;

        /// <summary>
        /// 数据传输步骤集合总数
        /// </summary>
        protected double TotalStepCount { get; set; }

        /// <summary>
        /// 当前传输步骤的索引
        /// </summary>
        protected double CurrentStepIndex { get; set; }

        /// <summary>
        /// 数据来源类型
        /// </summary>
        protected EnumWhatsAppSourceType sourceDataType;

        /// <summary>
        /// Holds the step most recently passed to PublishTransferStep.
        /// </summary>
        protected DeviceToAndroidStepType currentStep;

        #endregion

        /// <summary>
        /// Created only in BackupTartgetWhatsAppStep, so it stays null when the target was never
        /// backed up; that is why PublishTransferFinished and OnCurretnThreadSkiped call it through
        /// ?.
        /// </summary>
        BackupAndroidWhatsApp _targetBackupService;
        /// <summary>
        /// WhatsApp数据插入Android数据库服务
        /// </summary>
        calriVio.Service.WhatsApp.Merge.ToAndroid2023 _insertService;

        /// <summary>
        /// 恢复服务
        /// </summary>
        RestoreToAndroidUSB _restoreService;

        /// <summary>
        /// Keeps Step4's event label so the restore dialog callbacks can attach it to their tracing
        /// actions and dialog parameters.
        /// </summary>
        string _el;

        #region interface

        /// <summary>
        /// 当前传输步骤的进度变更事件
        /// </summary>
        public event Action<double> TransferProgressEvent;

        /// <summary>
        /// 当前传输步骤变更事件
        /// </summary>
        public event Action<DeviceToAndroidStepType> TransferStepEvent;

        /// <summary>
        /// 传输结束事件
        /// </summary>
        public event Action<DeviceToAndroidResultType> TransferFinishedEvent;

        /// <summary>
        /// Raised when the target's IP address cannot be found. Returning true retries the lookup;
        /// false, or having no subscriber, ends the wait.
        /// </summary>
        public event Func<bool> ConnectAndroidEvent;

        #endregion

        /// <summary>
        /// Called only by Step1 in the device-source overload; returning false ends the transfer
        /// with BackupSourceFailed.
        /// </summary>
        protected abstract bool BackupSourceWhatsApp();

        /// <summary>
        /// Used with GetSourceWhatsAppCallLogs by Step3 when merging from a device source; if both
        /// lists are null or empty, the transfer ends with SourceWhatsAppNoData.
        /// </summary>
        protected abstract List<WAChat> GetSourceWhatsAppChats();

        protected abstract List<WACall> GetSourceWhatsAppCallLogs();

        public WhatsAppToAndroidBase(DeviceModel targetDevice)
        {
            // The folder name is the GUID's hash code as text, which can be negative, such as
            // "-1234"; target backups later go in subfolders named the same way.
            cachePath = Path.Combine(ApplicationTool.GetApplicationCachePath(), Guid.NewGuid().GetHashCode().ToString());
            this.targetDevice = targetDevice;
            // Starting at -1 means the first step's increment makes it 0. StartTransfer does not
            // reset it, so progress is counted from here.
            this.CurrentStepIndex = -1;
        }


        /// <summary>
        /// iOS或Android方全量恢复数据到Android方
        /// </summary>
        /// <param name="backupPath">数据有效的备份路径</param>
        public void StartTransfer(string backupPath)
        {
            // A full restore never merges. Step2 only simulates progress for this source type, and
            // Step4 restores whatsapp.ab straight from the backup path.
            _isMerge = false;
            // Two steps run: Step2 at index 0 and Step4 at index 1. For example, halfway through
            // Step4 reports (1 + 0.5) / 2 * 100 = 75.
            this.TotalStepCount = 2;

            if (string.IsNullOrEmpty(backupPath))
            {
                WriteWarning("backup path is empty");
                this.PublishTransferFinished(DeviceToAndroidResultType.TransferFailed);
                return;
            }

            if (!Directory.Exists(backupPath))
            {
                WriteWarning($"backup <{backupPath}> is not exists");
                this.PublishTransferFinished(DeviceToAndroidResultType.TransferFailed);
                return;
            }

            this.sourceDataType = EnumWhatsAppSourceType.AndroidFullBackup;
            this.sourceBackupPath = backupPath;
            var isContinue = true;
            // AndroidFullBackup falls to the default branch of both switches in Step2, so that
            // step only checks for a skip and then simulates progress.
            Step2(ref isContinue, out var isInstalledWhatsApp, "Restore WhatsApp");
            if (!isContinue)
                return;
            this.Step4(isInstalledWhatsApp, "Restore WhatsApp");
        }

        /// <summary>
        /// Apple方部分恢复数据到Android方
        /// </summary>
        /// <param name="chats"></param>
        public void StartTransfer(List<WAChat> chats, List<WACall> callLog)
        {
            // The lists are stored before they are checked, so Step3 uses them directly instead of
            // loading from a source.
            this._chats = chats;
            this._callLogs = callLog;
            _isMerge = true;

            // Steps Step2, Step3 and Step4 run at indexes 0, 1 and 2.
            this.TotalStepCount = 3;

            // Fails only when both lists are null or empty; chats alone or calls alone are enough.
            if (chats == null || !chats.Any())
            {
                if (callLog == null || !callLog.Any())
                {
                    WriteWarning("selected chat or call are both empty");
                    PublishTransferFinished(DeviceToAndroidResultType.TransferFailed);
                    return;
                }
            }

            sourceDataType = EnumWhatsAppSourceType.AndroidSelectData;
            var isContinue = true;
            var eventLabel = "Restore WhatsApp";

            Step2(ref isContinue, out var isInstalledWhatsApp, eventLabel);
            if (!isContinue)
                return;

            // Merging needs the target's existing WhatsApp data, so the transfer ends here when
            // WhatsApp is missing; Step2 has already simulated its progress in that case.
            if (!isInstalledWhatsApp)
            {
                this.PublishTransferFinished(DeviceToAndroidResultType.TargetWhatsAppNotInstall);
                return;
            }

            Step3(ref isContinue);
            if (!isContinue)
                return;

            Step4(isInstalledWhatsApp, eventLabel);
        }

        /// <summary>
        /// Android or Apple 聊天记录传输
        /// </summary>
        public void StartTransfer(string sourceDeviceNumber, EnumWhatsAppSourceType sourceDataType)
        {
            if (string.IsNullOrEmpty(sourceDeviceNumber))
            {
                WriteWarning("source device number is empty");
                PublishTransferFinished(DeviceToAndroidResultType.TransferFailed);
                return;
            }

            // The two backup-based types belong to the other overloads; this one takes only device
            // sources.
            if (sourceDataType == EnumWhatsAppSourceType.AndroidFullBackup ||
                sourceDataType == EnumWhatsAppSourceType.AndroidSelectData)
            {
                WriteWarning($"current method is not support source data type <{sourceDataType}>");
                PublishTransferFinished(DeviceToAndroidResultType.TransferFailed);
                return;
            }

            // Steps Step1 to Step4 run at indexes 0 to 3.
            this.TotalStepCount = 4;
            this.sourceDataType = sourceDataType;
            this.sourceNumber = sourceDeviceNumber;
            var isContinue = true;
            var eventLabel = "WhatsApp to Device";

            Step1(ref isContinue);
            if (!isContinue)
                return;

            Step2(ref isContinue, out var isTargetInstalledWhatsApp, eventLabel);
            if (!isContinue)
                return;

            // An Android source merges only if Step2's target backup produced an account database;
            // otherwise Step4 restores the source backup unchanged.
            if (sourceDataType == EnumWhatsAppSourceType.AndroidDevice)
            {
                var targetDatabasePath = WhatsAppBackupNameConfig.GetDataBaseFullPath(this.targetBackupPath, WhatsAppDataBaseType.DbAccount);
                if (string.IsNullOrEmpty(targetDatabasePath) || !File.Exists(targetDatabasePath))
                {
                    this._isMerge = false;
                }
                else
                {
                    this._isMerge = true;
                }
            }
            else if (sourceDataType == EnumWhatsAppSourceType.AppleDevice)
            {
                // An Apple source always merges, so it always goes through Step3's insertion.
                this._isMerge = true;
            }

            if (sourceDataType == EnumWhatsAppSourceType.AppleDevice)
            {
                // Step2 skips the target backup when WhatsApp is absent, which leaves an Apple
                // source with no target database to merge into.
                if (!isTargetInstalledWhatsApp)
                {
                    WriteWarning("target device is not install whatsapp");
                    PublishTransferFinished(DeviceToAndroidResultType.TransferFailed);
                    return;
                }
            }

            Step3(ref isContinue);
            if (!isContinue)
                return;

            Step4(isTargetInstalledWhatsApp, eventLabel);
        }

        #region public methods

        /// <summary>
        /// 第一步: 对原设备进行全量备份
        /// </summary>
        /// <param name="isContinue"></param>
        void Step1(ref bool isContinue)
        {
            this.CurrentStepIndex++;
            this.PublishTransferStep(DeviceToAndroidStepType.BackupSourceWhatsApp);
            // The backup itself is done by the derived class; on failure the result is published
            // here and the caller stops.
            var state = BackupSourceWhatsApp();
            if (!state)
            {
                this.PublishTransferFinished(DeviceToAndroidResultType.BackupSourceFailed);
                isContinue = false;
                return;
            }

            // With four steps, finishing Step1 reports (0 + 1) / 4 * 100 = 25.
            PublishTransferProgress(100);
        }

        /// <summary>
        /// 第二步: 对目标设备判断是否安装WhatsApp，是否进行全量备份
        /// </summary>
        /// <param name="isContinue"></param>
        void Step2(ref bool isContinue, out bool isInstalledWhatsApp, string eventLabel)
        {
            this.CurrentStepIndex++;
            isInstalledWhatsApp = false;
            // The skip test comes after CheckThread, so a cancelled run ends with Canceled before
            // the target is queried.
            this.CheckThread();

            if (base.IsSkip)
            {
                this.PublishTransferFinished(DeviceToAndroidResultType.Canceled);
                isContinue = false;
                return;
            }
            isInstalledWhatsApp = targetDevice.CheckHasInstallWhatsApp();
            var isNeedUpdateWhatsApp = false;
            // An Android source shows the old-WhatsApp dialog only when the target already has
            // WhatsApp, and an Apple source always shows it; other types never do. The dialog is
            // modal, and its result is not used.
            switch (this.sourceDataType)
            {
                case EnumWhatsAppSourceType.AndroidDevice:
                    isNeedUpdateWhatsApp = isInstalledWhatsApp;
                    break;
                case EnumWhatsAppSourceType.AppleDevice:
                    isNeedUpdateWhatsApp = true;
                    break;
                default:
                    break;
            }
            if (isNeedUpdateWhatsApp)
            {
                OpenDialogWindow(DialogWindowName.OldWhatAppDialog, "", true);
            }
            switch (this.sourceDataType)
            {
                case EnumWhatsAppSourceType.AndroidDevice:
                case EnumWhatsAppSourceType.AppleDevice:
                case EnumWhatsAppSourceType.AndroidSelectData:
                    // Without WhatsApp there is nothing to back up, so the step only simulates
                    // progress and returns with isContinue still true; each caller decides whether
                    // to go on.
                    if (!isInstalledWhatsApp)
                    {
                        SetProgress();
                        return;
                    }
                    // When this returns false, BackupTartgetWhatsAppStep has already published the
                    // result.
                    if (!BackupTartgetWhatsAppStep(eventLabel))
                    {
                        isContinue = false;
                        return;
                    }
                    break;
                default:
                    // AndroidFullBackup, and any other type, never backs up the target.
                    SetProgress();
                    break;
            }
            PublishTransferProgress(100);
        }

        protected bool BackupTartgetWhatsAppStep(string eventLabel)
        {
            this.PublishTransferStep(DeviceToAndroidStepType.BackupTargetWhatsApp);
            // Each call makes a fresh subfolder under cachePath and points targetBackupPath at it;
            // Step3 and Step4 read from this folder.
            targetBackupPath = Path.Combine(cachePath, Guid.NewGuid().GetHashCode().ToString());
            Directory.CreateDirectory(targetBackupPath);
            _targetBackupService = new BackupAndroidWhatsApp(targetDevice.SerialNumber, targetBackupPath, eventLabel);
            _targetBackupService.BackupErrorTipEvent += App_BackupErrorTipEvent;
            _targetBackupService.BackupProgressEvent += App_BackupProgressEvent;
            bool state = _targetBackupService.Backup(false);
            if (!state)
            {
                Trace.TraceInformation($"backup target device whatsapp failed");
                // A failed backup is fatal only for selection and Apple sources. An Android source
                // falls through, and the database check below decides.
                switch (sourceDataType)
                {
                    case EnumWhatsAppSourceType.AndroidSelectData:
                    case EnumWhatsAppSourceType.AppleDevice:
                        {
                            PublishTransferFinished(DeviceToAndroidResultType.BackupTargetAndroidFailed);
                            return false;
                        }
                    default:
                        break;
                }
            }
            // Reset so an Android source whose backup failed can still go on.
            state = true;
            string targetDatabasePath = WhatsAppBackupNameConfig.GetDataBaseFullPath(targetBackupPath, WhatsAppDataBaseType.DbAccount);
            // A missing account database fails selection and Apple sources with
            // TargetWhatsAppNotData. Other sources carry on with merging turned off.
            if (string.IsNullOrEmpty(targetDatabasePath) ||
                !File.Exists(targetDatabasePath))
            {
                switch (sourceDataType)
                {
                    case EnumWhatsAppSourceType.AndroidSelectData:
                    case EnumWhatsAppSourceType.AppleDevice:
                        {
                            PublishTransferFinished(DeviceToAndroidResultType.TargetWhatsAppNotData);
                            state = false;
                            break;
                        }
                    default:
                        {
                            state = true;
                            _isMerge = false;
                            break;
                        }
                }
            }
            return state;
        }

        private void App_BackupProgressEvent(double obj)
        {
            // The backup's own percentage is scaled into the current step by
            // PublishTransferProgress.
            PublishTransferProgress(obj);
        }

        private void App_BackupErrorTipEvent(object obj)
        {
            WriteWarning($"backup error msg: {obj}");
        }

        /// <summary>
        /// 第三步 (选择性传输时): 将Apple方来源聊天记录数据库插入Android目标设备中
        /// </summary>
        /// <param name="isContinue"></param>
        private void Step3(ref bool isContinue)
        {
            this.CurrentStepIndex++;
            // Without merging, the step only simulates progress, because Step4 restores the source
            // backup directly.
            if (_isMerge)
            {
                // Selection transfers already hold their lists from StartTransfer, so only device
                // sources load them here.
                if (sourceDataType != EnumWhatsAppSourceType.AndroidSelectData)
                {
                    this.PublishTransferStep(DeviceToAndroidStepType.LoadSourceWhatsAppData);

                    _chats = GetSourceWhatsAppChats();
                    WriteInfo($"get whatsapp chat count: {_chats?.Count}");
                    _callLogs = GetSourceWhatsAppCallLogs();
                    WriteInfo($"get whatsapp call history count: {_callLogs?.Count}");
                    // As in the selection overload, the step fails only when both chats and calls
                    // are null or empty.
                    if (_chats == null || !_chats.Any())
                    {
                        if (_callLogs == null || !_callLogs.Any())
                        {
                            this.PublishTransferFinished(DeviceToAndroidResultType.SourceWhatsAppNoData);
                            isContinue = false;
                            return;
                        }
                    }
                }

                this.CheckThread();

                if (base.IsSkip)
                {
                    this.PublishTransferFinished(DeviceToAndroidResultType.Canceled);
                    isContinue = false;
                    return;
                }

                // Totals count each message in each chat plus each call. For example, chats with
                // 10 and 5 messages and 3 calls add 15 and then 3, which is 18 in all and matches
                // Step4's success count.
                if (_chats != null)
                {
                    ResultDataManager.Instance.AddTotalCount(_chats.Sum(p => p.Messages.Count));
                }
                if (_callLogs != null)
                {
                    ResultDataManager.Instance.AddTotalCount(_callLogs.Count);
                }

                // On failure, InsertWhatsAppToAndroidDataBase has already published the result.
                if (!InsertWhatsAppToAndroidDataBase(_chats, _callLogs))
                {
                    isContinue = false;
                    return;
                }
            }
            else
            {
                this.SetProgress();
            }

            PublishTransferProgress(100);
        }
        protected bool InsertWhatsAppToAndroidDataBase(List<WAChat> chats, List<WACall> wACalls)
        {
            this.PublishTransferStep(DeviceToAndroidStepType.InsertDataBase);

            // The target must have an IP address. The loop keeps asking ConnectAndroidEvent
            // subscribers to reconnect until an address appears or the handler gives up.
            var ip = AndroidDeviceTool.Instance.GetDeviceIpAddressBySerialNumber(targetDevice.SerialNumber);
            while (string.IsNullOrEmpty(ip))
            {
                bool result = ConnectAndroidEvent?.Invoke() ?? false;
                if (!result)
                    break;

                ip = AndroidDeviceTool.Instance.GetDeviceIpAddressBySerialNumber(targetDevice.SerialNumber);
            }
            if (string.IsNullOrEmpty(ip))
            {
                this.PublishTransferFinished(DeviceToAndroidResultType.TargetDeviceNotExists);
                return false;
            }

            // The service is given targetBackupPath, the folder whose account database Step4 later
            // copies and restores.
            _insertService = new calriVio.Service.WhatsApp.Merge.ToAndroid2023(chats, wACalls, this.targetBackupPath);
            _insertService.ProgressEvent += ToAndroid_ProgressEvent;
            try
            {
                // Any exception from the insert ends the transfer with TransferFailed.
                _insertService.InsertDb();
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"insert data ex: {ex}");
                PublishTransferFinished(DeviceToAndroidResultType.TransferFailed);
                return false;
            }

            if (sourceDataType == EnumWhatsAppSourceType.AppleDevice)
            {
                // Only Apple sources copy attachments, and they take them from sourceBackupPath.
                // This class sets that field only in the backup-path overload, so here it holds
                // whatever the derived class assigned.
                _insertService.CopyiOSAttachment(sourceBackupPath);
            }

            _insertService.ProgressEvent -= ToAndroid_ProgressEvent;
            return true;
        }
        private void ToAndroid_ProgressEvent(double arg1, double arg2)
        {
            // Only the first value is used as the step percentage; the second is ignored.
            PublishTransferProgress(arg1);
        }

        /// <summary>
        /// 第四步： 将原设备备份恢复值目标设备中
        /// </summary>
        /// <param name="isTargteDeviceInstalledWhatsApp"></param>
        void Step4(bool isTargteDeviceInstalledWhatsApp, string eventLabel)
        {
            // The skip test runs before the index increment, so a cancel here leaves
            // CurrentStepIndex at the previous step.
            this.CheckThread();

            if (base.IsSkip)
            {
                this.PublishTransferFinished(DeviceToAndroidResultType.Canceled);
                return;
            }

            this.CurrentStepIndex++;
            string packageName;
            // Merging restores the target backup's own whatsapp.ab together with the merged
            // database; otherwise the source backup's whatsapp.ab is restored as it is.
            if (_isMerge)
            {
                string databasePath = WhatsAppBackupNameConfig.GetDataBaseFullPath(targetBackupPath, WhatsAppDataBaseType.DbAccount);
                string newName = Path.Combine(targetBackupPath, Guid.NewGuid().ToString("N"));
                // The restore is given a copy with a fresh 32-digit hex name from the "N" format,
                // not the account database path itself; File.Copy throws if the database file is
                // missing.
                File.Copy(databasePath, newName);
                packageName = Path.Combine(targetBackupPath, "whatsapp.ab");
                /* Android backup方式dataInTxtPath 和 AbPath和源设备有关
                 * iOS情况由于目标设的数据库和附件已经插入到备份目录targetBackupPath中下, 所有附件替换属于本地操作接口, 所有dataIntxtPath和AbPath使用targetBackupPath即可
                 * 从本地使用synctosqlite工具生成的数据库不包含Files表
                 */
                string dataInTxtPath;
                if (sourceDataType == EnumWhatsAppSourceType.AppleDevice ||
                    sourceDataType == EnumWhatsAppSourceType.AndroidSelectData)
                {
                    dataInTxtPath = targetBackupPath;
                }
                else
                {
                    dataInTxtPath = sourceBackupPath;
                }
                _restoreService = new RestoreToAndroidUSB(targetDevice.SerialNumber, packageName, newName, dataInTxtPath);
            }
            else
            {
                packageName = Path.Combine(sourceBackupPath, "whatsapp.ab");
                _restoreService = new RestoreToAndroidUSB(targetDevice.SerialNumber, packageName, sourceBackupPath);
            }

            _el = eventLabel;
            _restoreService.ErrorEvent += _service_ErrorEvent;
            _restoreService.OldWhatsAppPermissionFunc += _service_OldWhatsAppPermissionFunc;
            _restoreService.ProgressEvent += _service_ProgressEvent;
            _restoreService.RestoreInputPasswordFunc += _service_RestoreInputPasswordFunc;
            _restoreService.UserCheckRestoreFunc += _restoreService_UserCheckRestoreFunc;
            _restoreService.CloseInputPasswordFunc += _service_CloseInputPasswordFunc;
            this.PublishTransferStep(DeviceToAndroidStepType.RestoreDataBase);
            var apkPath = string.Empty;
            // The APK comes from the target backup when there is one (an installed Android target,
            // or a selection or Apple source) and otherwise from the source backup; any other type
            // passes an empty path.
            switch (sourceDataType)
            {
                case EnumWhatsAppSourceType.AndroidDevice:
                    {
                        apkPath = WhatsAppBackupNameConfig.GetApkPath(isTargteDeviceInstalledWhatsApp ? targetBackupPath : sourceBackupPath);
                        break;
                    }
                case EnumWhatsAppSourceType.AndroidFullBackup:
                    {
                        apkPath = WhatsAppBackupNameConfig.GetApkPath(sourceBackupPath);
                        break;
                    }
                case EnumWhatsAppSourceType.AndroidSelectData:
                case EnumWhatsAppSourceType.AppleDevice:
                    {
                        apkPath = WhatsAppBackupNameConfig.GetApkPath(targetBackupPath);
                        break;
                    }
                default:
                    break;
            }
            // The result decides both the success count and the final result; progress is set to
            // 100 either way.
            var state = _restoreService.Restore(apkPath);
            PublishTransferProgress(100);

            if (state)
            {
                switch (sourceDataType)
                {
                    case EnumWhatsAppSourceType.AndroidSelectData:
                    case EnumWhatsAppSourceType.AppleDevice:
                    case EnumWhatsAppSourceType.AndroidDevice:
                        // Merged data reports success for every message and call at once; Step3
                        // already added them to the total (an unmerged Android source loaded none).
                        int count = 0;
                        if (_chats != null)
                        {
                            count = _chats.Sum(p => p.Messages.Count);
                        }
                        if (_callLogs != null)
                        {
                            count += _callLogs.Count;
                        }
                        ResultDataManager.Instance.AddSuccessCount(count);
                        break;
                    default:
                        break;
                }
            }

            this.PublishTransferFinished(
                state ? DeviceToAndroidResultType.TransferSuccess :
                DeviceToAndroidResultType.TransferFailed);
        }

        private bool _restoreService_UserCheckRestoreFunc(string arg)
        {
            // The progress dialog is closed first, and the modal tip's result becomes the answer
            // given to the restore service.
            DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.DialogProgress);

            TracingUserAction.Instance.SubmitAction(Core.Tracing.Enum.EventCategory.Page, Core.Tracing.Enum.EventAction.WA_BackupPasswordTip_Show, $"From:{_el}");
            // These parameters are queued in DialogParameter and used up by the
            // OpenDialogWindowNew call below.
            AddDialogWindowParameter(DialogWindowParameter.WABackupPasswordTip, arg);
            AddDialogWindowParameter(DialogWindowParameter.Source, _el);
            return this.OpenDialogWindowNew(DialogWindowName.WABackupPasswordTipDialogWindow, "", true).Result;
        }

        private bool _service_CloseInputPasswordFunc()
        {
            DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.DialogProgress);
            return true;
        }

        private bool _service_RestoreInputPasswordFunc()
        {
            // Shows the password dialog modally, then reopens the progress dialog without waiting
            // on it, and always answers true.
            TracingUserAction.Instance.SubmitAction(Core.Tracing.Enum.EventCategory.Page, Core.Tracing.Enum.EventAction.WA_PassWord_Show, $"From:{_el}");
            this.OpenDialogWindow(DialogWindowName.PassWordDialogWindow, "", true);
            TracingUserAction.Instance.SubmitAction(Core.Tracing.Enum.EventCategory.Page, Core.Tracing.Enum.EventAction.DialogProgress_Show, $"From:{_el}");
            this.OpenDialogWindow(DialogWindowName.DialogProgress, null, false);
            return true;
        }

        private void _service_ProgressEvent(WhatsAppRestoreStep arg1, float arg2, int arg3)
        {
            PublishTransferProgress(arg2);
        }

        private bool _service_OldWhatsAppPermissionFunc()
        {
            // Passes the modal dialog's result back to the restore service.
            return this.OpenDialogWindow(DialogWindowName.PermissionPasswordUpdatedDialogWindow, "", true);
        }

        private void _service_ErrorEvent(string obj)
        {
            // Any error message from the restore service publishes TransferFailed; the message
            // itself is not logged.
            PublishTransferFinished(DeviceToAndroidResultType.TransferFailed);
        }

        #endregion

        #region 弹出窗口
        /// <summary>
        /// 传递数据参数
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void AddDialogWindowParameter(DialogWindowParameter key, object value)
        {
            // Created on first use and cleared by OpenDialogWindowNew, so parameters build up only
            // until the next call to that method.
            if(DialogParameter== null)
            {
                DialogParameter = new DialogParameters();
            }
            // Each key is the enum member's name.
            DialogParameter.Add(key.ToString(), value);
        }
        /// <summary>
        /// 打开弹出窗口, 返回参数. DialogResult.Left返回值
        /// </summary>
        /// <param name="windowName"></param>
        /// <param name="guid"></param>
        /// <param name="isShowDialog"></param>
        /// <returns></returns>
        public DialogWindowResult OpenDialogWindowNew(DialogWindowName windowName, string guid = "", bool isShowDialog = true)
        {
            // When no id is given, the window name is used as the dialog id.
            if (string.IsNullOrEmpty(guid))
            {
                guid = windowName.ToString();
            }
            var result = DialogWindowTool.Instance.OpenDialogWindow(windowName, this.DialogParameter, guid, isShowDialog);
            // Cleared after every open, so parameters meant for one dialog do not carry over to
            // the next.
            DialogParameter = null;
            return result;
        }

        /// <summary>
        /// 打开弹出窗口, 返回参数. DialogResult.Left返回值
        /// </summary>
        /// <param name="windowName"></param>
        /// <param name="guid"></param>
        /// <param name="IsShowDialog"></param>
        /// <returns></returns>
        public bool OpenDialogWindow(DialogWindowName windowName, string guid = "", bool IsShowDialog = true)
        {
            if (string.IsNullOrEmpty(guid))
            {
                guid = windowName.ToString();
            }
            // Passes no parameters and leaves any queued DialogParameter in place for a later
            // OpenDialogWindowNew.
            var result = DialogWindowTool.Instance.OpenDialogWindow(windowName, (DialogParameters)null, guid, IsShowDialog);
            return result.Result;
        }
        #endregion

        #region 进度
        void SetProgress()
        {
            var progress = 0.0;
            var next = new Random();
            // Simulated progress for steps with no real work. It adds random steps of 1 to 4 every
            // 50 to 199 ms, about 40 ticks or roughly 5 seconds, on the calling thread. The last
            // value can pass 100, for example 98 + 4 = 102, and PublishTransferProgress scales
            // that without clamping.
            while (progress < 100)
            {
                progress += next.Next(1, 5);
                this.PublishTransferProgress(progress);
                System.Threading.Thread.Sleep(next.Next(50, 200));
            }
        }
        #endregion

        protected void PublishTransferStep(DeviceToAndroidStepType step)
        {
            currentStep = step;
            this.TransferStepEvent?.Invoke(step);
        }

        public void PublishTransferProgress(double currectStepProgress)
        {
            // Maps a step percentage onto the whole run as (index + p / 100) / total * 100,
            // rounded to two decimals. For example, index 2 of 4 at 37% gives 59.25.
            var total = (this.CurrentStepIndex + (currectStepProgress / 100)) / this.TotalStepCount * 100;
            this.TransferProgressEvent?.Invoke(Math.Round(total, 2));
        }

        protected void PublishTransferFinished(DeviceToAndroidResultType type)
        {
            // Any result other than success, including Canceled, asks the target backup service,
            // if one was created, to install the official APK.
            if (type != DeviceToAndroidResultType.TransferSuccess)
            {
                _targetBackupService?.InstallOfficialApk();
            }
            WriteInfo($"whatsapp transfer result: {type}");
            this.TransferFinishedEvent?.Invoke(type);
        }

        public override void OnCurretnThreadSkiped(ThreadHandle handle)
        {
            // After the base handling, each service that has been created is told to stop;
            // services never created are null and skipped.
            base.OnCurretnThreadSkiped(handle);
            _insertService?.Skip();
            _restoreService?.SkipThreadWithoutRequest();
            _targetBackupService?.Stop();
        }
    }
}
