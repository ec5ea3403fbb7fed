/*
 * Drives the progress page for WhatsApp backup, device-to-device transfer and restore, picking a
 * worker service by the FunctionType in the navigation parameter. On navigation in, InitUI sets
 * the page text and animation, and then StartTransfer runs off the calling thread. Backup,
 * Transfer and Restore each wire service events to handlers that update TransmissionProgress,
 * TransmissionTip and the stop button. Completion handlers record success or failure and navigate
 * to the SwitchFunction view in the DataManager_SwitchFunction region. A disconnect handler,
 * attached while the page is shown, can stop the running work, and OnCommandStop lets the user
 * cancel after confirming.
 */
using Module.Base.Extend.LanguageExtend;
using Module.Base.Model.DataDisplayed;
using Module.Base.Tool;
using Module.Base.Utilities;
using Module.Base.View.Animation;
using Module.DeviceManager.Model;
using Module.DeviceManager.Tool;
using Module.DeviceManager.View.WhatsAppManager;
using Prism.Commands;
using Prism.Regions;
using Project.AndroidData.Connect;
using Project.DB.WhatsApp.Model;
using Project.Enums;
using Project.Enums.Control.ConfirmWindow;
using Service.Android.Connection;
using Service.Apple;
using Service.Export.ExportService.Android;
using Service.Google;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Project.Enums.Data;
using Service.Apple.Enums;
using Utilities;
using Utilities.Config;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Service.Export.Enums;
using Project.Enums.Control;

namespace Module.DeviceManager.ViewModel.WhatsAppManager
{
    /// <summary>
    /// WhatsApp传输子模块
    /// </summary>
    public class WhatsAppTransmissionViewModel : Module.Base.ViewModel.Transmisstion.TransmissionBaseViewModel
    {
        #region 传入参数
        /// <summary>
        /// 传入参数
        /// </summary>
        private WhatsAppManagerParameter _parameter;
        #endregion

        #region 备份

        /// <summary>
        /// Android backup worker, kept in a field so the stop button and the disconnect handler can
        /// call Stop on it while Backup waits for its result.
        /// </summary>
        BackupAndroidWhatsApp _bkwhatsApp;

        /// <summary>
        /// 备份文件夹
        /// </summary>
        public string BackupPath
        {
            get; set;
        }
        #endregion

        #region 

        /// <summary>
        /// Export service assigned only for a contact restore in RestorePart; UnLoadEvent detaches
        /// its progress and finish handlers.
        /// </summary>
        private Service.Export.ExportService.ExportBase _export;

        #endregion
        #region 恢复到WhatsApp
        /// <summary>
        /// 安卓手机恢复数据到WhatsApp
        /// </summary>
        private readonly IGoogle _goolgeRetore;

        /// <summary>
        /// WhatsApp传输到安卓类
        /// </summary>
        private WhatsAppToAndroidBase _whatsAppToAndroidService;
        #endregion

        public bool TransferSuccess
        {
            get;
            set;
        }

        public WhatsAppTransmissionViewModel()
        {
            // The Google restore service is resolved once per view model from the global service
            // locator; its events are attached only on the restore-to-PC path.
            _goolgeRetore = CommonServiceLocator.ServiceLocator.Current.GetInstance<IGoogle>();
        }
        /// <summary>
        /// 导航离开的时候
        /// </summary>
        /// <param name="navigationContext"></param>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Removing a newly created delegate still detaches the handler added in OnNavigatedTo,
            // because delegates compare equal by target and method; without this the page would
            // keep getting disconnect events after it is left.
            Service.Android.Connection.AndroidConnect.Instance.DeviceDisconnectedEvent -= new Action<AdbDevice>(Instance_DeviceDisconnectedEvent);
        }

        /// <summary>
        /// 当导航到的时候触发
        /// </summary>
        /// <param name="navigationContext"></param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Attached before any work starts, so a device unplugged early is still seen.
            Service.Android.Connection.AndroidConnect.Instance.DeviceDisconnectedEvent += new Action<AdbDevice>(Instance_DeviceDisconnectedEvent);
            // ModuleParameter is cast with as, so a parameter of any other type leaves _parameter
            // null and InitUI throws on its FunctionType switch.
            _parameter = this.ModuleParameter as WhatsAppManagerParameter;

            // InitUI runs before the worker starts, so title, tip and animation are in place
            // before any progress event arrives.
            InitUI();
            //开始传输
            FunctionInvoke.InvokeByThread(() =>
            {
                // StartTransfer runs through FunctionInvoke.InvokeByThread under the name
                // WhatsAppTransfer rather than on the navigating thread.
                StartTransfer();
            }, "WhatsAppTransfer", (errorEvent) =>
            {
                // If the worker raises an error, the run is reported as failed, so the page still
                // leaves for SwitchFunction.
                OnTransferCompleted(false);
            });
        }

        /// <summary>
        /// 初始化UI
        /// </summary>
        private void InitUI()
        {
            // Progress starts at zero with the waiting animation on; the first progress event from
            // any service turns the animation off.
            this.TransmissionProgress = 0;
            this.IsWaittingAnimation = true;
            this.TransmissionProgressTip = "";

            // Back and Home are disabled while the run is on screen.
            this.ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            this.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = false;

            switch (_parameter.FunctionType)
            {
                //备份
                case WhatsAppFunctionType.Backup:
                    this.IsShowStopButton = false;
                    this.TransmissionTitle = this.GetResourceValue("WhatsApp_Backup_Processing_Title");
                    this.TransmissionTip = this.GetResourceValue("WhatsApp_Backup_Processing_subTitle");
                    this.TransmissionWarning = this.GetResourceValue("WhatsApp_Backup_Processing_Tip");
                    this.TransmissionAnimation = new AnimationTransmissionExportView(true);
                    break;
                //传输
                case WhatsAppFunctionType.Transfer:
                    this.IsShowStopButton = true;
                    this.TransmissionTitle = this.GetResourceValue("WhatsApp_Transfer_Transfering_Title");
                    // The source and target device names fill the first and second slots of the
                    // resource text.
                    this.TransmissionTip = string.Format(this.GetResourceValue("WhatsApp_Transfer_Transfering_Tip"), _parameter.SourceDevice.DeviceName, _parameter.TargetDevice.DeviceName);
                    this.TransmissionAnimation = new AnimationDeviceToDeviceView(_parameter.SourceDevice.IsiPhone);
                    // Calling the step handler directly records BackupSourceWhatsApp as the
                    // current step, shows the stop button and replaces the tip just assigned with
                    // the first step's text, all before the service reports anything.
                    _whatsAppToAndroidService_TransferStepEvent(DeviceToAndroidStepType.BackupSourceWhatsApp);
                    this.TransmissionWarning = this.GetResourceValue("DM_Transmission_Warnning");
                    break;
                //恢复
                case WhatsAppFunctionType.Restore:
                    this.IsShowStopButton = true;
                    this.TransmissionTitle = this.GetResourceValue("SDCardRecvoer_Transmission_Title");
                    this.TransmissionTip = this.GetResourceValue("WhatsApp_Restore_Processing_subTitle");
                    this.TransmissionAnimation = new AnimationTransmissionImportView(true);

                    // A restore to the PC shows no warning; Restore later swaps the title and tip
                    // for that path as well.
                    if (_parameter.IsToPc)
                    {
                        this.TransmissionWarning = "";
                    }
                    else
                    {
                        this.TransmissionWarning = this.GetResourceValue("WhatsApp_Restore_Processing_Tip");
                    }
                    break;
            }
        }

        /// <summary>
        /// 开始传输
        /// </summary>
        public override void StartTransfer()
        {
            // Runs on the worker thread; any other FunctionType does nothing.
            switch (_parameter.FunctionType)
            {
                //备份
                case WhatsAppFunctionType.Backup:
                    Backup();
                    break;
                //传输
                case WhatsAppFunctionType.Transfer:
                    Transfer();
                    break;
                //恢复
                case WhatsAppFunctionType.Restore:
                    Restore();
                    break;
            }
        }

        /// <summary>
        /// 备份
        /// </summary>
        private void Backup()
        {
            //获取备份文件夹
            BackupPath = Path.Combine(ConfigTool.Instance.GetValueOfSecondNode<string>(Utilities.Config.CRootKey.COMMON, Utilities.Config.CSecondNodeKey.WhatsAppBackup), Guid.NewGuid().ToString());

            // BackupPath is the configured WhatsApp backup folder plus a new GUID subfolder, so
            // each run writes to its own directory.
            _bkwhatsApp = new BackupAndroidWhatsApp(_parameter.SerialNumber, BackupPath, "Back Up WhatsApp");
            _bkwhatsApp.OpenSupportWindowEvent += _whatsApp_OpenSupportWindowEvent;
            _bkwhatsApp.BackupProgressEvent += _whatsApp_BackupProgressEvent;
            // Backup(true) hands back its bool only when the backup is over, and that value
            // becomes the page result; progress and support requests arrive through the two events
            // in the meantime.
            bool result = _bkwhatsApp.Backup(true);
            OnTransferCompleted(result);
        }

        /// <summary>
        /// 备份过程中的进度事件
        /// </summary>
        /// <param name="obj"></param>
        private void _whatsApp_BackupProgressEvent(double obj)
        {
            this.IsWaittingAnimation = false;
            this.TransmissionProgress = obj;
            // The value gets two decimals and a percent sign, e.g. 42.5 becomes "42.50%" inside
            // the resource text.
            this.TransmissionProgressTip = this.GetResourceValue("WhatsApp_Backup_Processing_Process").Format(obj.ToString("0.00") + "%");
        }

        /// <summary>
        /// 备份失败提示需要提交log
        /// </summary>
        private void _whatsApp_OpenSupportWindowEvent()
        {
            // Passes the WAAnalyzeFailed page id and a fixed source label to the support dialog.
            this.OpenSupportDialogWindow((int)ModulePageInfo.WAAnalyzeFailed, true, "From:WR Analyze Failed");
        }

        /// <summary>
        /// 备份错误提示
        /// </summary>
        /// <param name="obj"></param>
        private void _whatsApp_BackupErrorTipEvent(object obj)
        {
            OpenConfirmationWindow(obj);
        }

        /// <summary>
        /// 传输
        /// </summary>
        private void Transfer()
        {
            EnumWhatsAppSourceType sourceDeviceType;

            // An iPhone source uses AppleWhatsAppToAndroid and also listens to the static
            // AppleDevice.EBackupInputPasscodeTip event; an Android source uses
            // AndroidWhatsAppToAndroid.
            if (_parameter.SourceDevice.IsiPhone)
            {
                sourceDeviceType = EnumWhatsAppSourceType.AppleDevice;
                _whatsAppToAndroidService = new AppleWhatsAppToAndroid(_parameter.TargetDevice);
                AppleDevice.EBackupInputPasscodeTip += AppleDevice_EBackupInputPasscodeTip;
            }
            else
            {
                sourceDeviceType = EnumWhatsAppSourceType.AndroidDevice;

                _whatsAppToAndroidService = new AndroidWhatsAppToAndroid(_parameter.TargetDevice);
            }
            // Handlers are attached before StartTransfer so no early step, progress or finish
            // event is missed; the source serial number and type tell the service which device to
            // read from.
            _whatsAppToAndroidService.TransferStepEvent += _whatsAppToAndroidService_TransferStepEvent;
            _whatsAppToAndroidService.TransferProgressEvent += _whatsAppToAndroidService_TransferProgressEvent;
            _whatsAppToAndroidService.TransferFinishedEvent += _whatsAppToAndroidService_TransferFinishedEvent;
            _whatsAppToAndroidService.ConnectAndroidEvent += _whatsAppToAndroidService_ConnectAndroidEvent;
            _whatsAppToAndroidService.StartTransfer(_parameter.SourceDevice.SerialNumber, sourceDeviceType);
        }

        /// <summary>
        /// true opens the screen passcode dialog and false closes it, using the same dialog name so
        /// the close matches the earlier open.
        /// </summary>
        private void AppleDevice_EBackupInputPasscodeTip(bool obj)
        {
            if (obj)
            {
                this.OpenDialogWindow(DialogWindowName.InputScreenPasscodeView);
            }
            else
            {
                DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.InputScreenPasscodeView);
            }
        }

        /// <summary>
        /// 检查是否有安装卸载
        /// </summary>
        /// <returns></returns>
        private bool _whatsAppToAndroidService_ConnectAndroidEvent()
        {
            // Answers false every time the service raises ConnectAndroidEvent.
            return false;
        }

        /// <summary>
        /// 传输完成事件
        /// </summary>
        /// <param name="obj"></param>
        private void _whatsAppToAndroidService_TransferFinishedEvent(DeviceToAndroidResultType obj)
        {
            // Detaches the passcode listener that Transfer attaches for iPhone sources.
            AppleDevice.EBackupInputPasscodeTip -= AppleDevice_EBackupInputPasscodeTip;

            string msg;
            // Each failure shows a message naming the device involved and then falls through to
            // OnTransferCompleted(false); success returns early so only one result is reported,
            // SourceDeviceNotExists fails without a message, and any value not listed also ends as
            // a failure.
            switch (obj)
            {
                //链接到的源安卓手机未找到WhatsApp数据
                case DeviceToAndroidResultType.SourceWhatsAppNoData:
                    msg = string.Format(this.GetResourceValue("PromptWindow_WhatsAppTransmission_SourceNoData"), _parameter.SourceDevice.DeviceName);
                    this.OpenConfirmationWindow(msg);
                    break;
                //备份源安卓失败
                case DeviceToAndroidResultType.BackupSourceFailed:
                    msg = string.Format(this.GetResourceValue("PromptWindow_WhatsAppTransmission_BackupFailed"), _parameter.SourceDevice.DeviceName);
                    this.OpenConfirmationWindow(msg);
                    break;
                //备份目标安卓失败
                case DeviceToAndroidResultType.BackupTargetAndroidFailed:
                    msg = string.Format(this.GetResourceValue("PromptWindow_WhatsAppTransmission_BackupFailed"), _parameter.TargetDevice.DeviceName);
                    this.OpenConfirmationWindow(msg);
                    break;
                //传输成功
                case DeviceToAndroidResultType.TransferSuccess:
                    OnTransferCompleted(true);
                    return;
                //未找到目标安卓手机中的WhatsApp数据
                case DeviceToAndroidResultType.TargetWhatsAppNotData:
                    // Uses the same no-data text as the source case, filled with the target device
                    // name.
                    msg = string.Format(this.GetResourceValue("PromptWindow_WhatsAppTransmission_SourceNoData"), _parameter.TargetDevice.DeviceName);
                    this.OpenConfirmationWindow(msg);
                    break;
                case DeviceToAndroidResultType.TargetWhatsAppNotInstall:
                    msg = this.GetResourceValue("WhatsApp_Target_No_Install_Whatsapp");
                    this.OpenConfirmationWindow(msg);
                    break;
                //链接源设备已拔掉
                case DeviceToAndroidResultType.SourceDeviceNotExists:
                    break;
            }
            OnTransferCompleted(false);
        }

        /// <summary>
        /// 传输进度
        /// </summary>
        /// <param name="obj"></param>
        private void _whatsAppToAndroidService_TransferProgressEvent(double obj)
        {
            // Shared by transfer and restore; only the resource key differs, and the number gets
            // two decimals with no percent sign, e.g. 7.5 becomes "7.50".
            this.IsWaittingAnimation = false;
            this.TransmissionProgress = obj;
            if (_parameter.FunctionType == WhatsAppFunctionType.Transfer)
            {
                this.TransmissionProgressTip = "WhatsApp_Transfer_Transfering_Progress".GetResourceValue().Format(obj.ToString("0.00"));
            }
            else
            {
                this.TransmissionProgressTip = "WhatsApp_Restore_Processing_Process".GetResourceValue().Format(obj.ToString("0.00"));
            }
        }

        /// <summary>
        /// Last step reported by the service, or set by InitUI for Transfer; the disconnect handler
        /// reads it to ignore unplugs during the target backup step.
        /// </summary>
        DeviceToAndroidStepType deviceToAndroidStepType;
        /// <summary>
        /// 传输步骤
        /// </summary>
        /// <param name="obj"></param>
        private void _whatsAppToAndroidService_TransferStepEvent(DeviceToAndroidStepType obj)
        {
            string resKey = "";
            deviceToAndroidStepType = obj;
            // Every step shows the stop button again except RestoreDataBase, which hides it once
            // writing back to the device begins; unlisted steps leave the tip as it was.
            this.IsShowStopButton = true;
            switch (obj)
            {
                case DeviceToAndroidStepType.BackupSourceWhatsApp:
                    resKey = "WhatsApp_Transfer_TransferingStep_BackupSourceDevice";
                    this.TransmissionTip = string.Format(this.GetResourceValue(resKey), _parameter.SourceDevice.DeviceName);
                    break;
                case DeviceToAndroidStepType.BackupTargetWhatsApp:
                    resKey = "WhatsApp_Transfer_TransferingStep_BackupTargetDevice";
                    this.TransmissionTip = string.Format(this.GetResourceValue(resKey), _parameter.TargetDevice.DeviceName);
                    break;
                case DeviceToAndroidStepType.LoadSourceWhatsAppData:
                    resKey = "WhatsApp_Transfer_TransferingStep_LoadSourceData";
                    this.TransmissionTip = string.Format(this.GetResourceValue(resKey), _parameter.SourceDevice.DeviceName);
                    break;
                case DeviceToAndroidStepType.InsertDataBase:
                    resKey = "WhatsApp_Transfer_TransferingStep_InsertDataBase";
                    this.TransmissionTip = this.GetResourceValue(resKey);
                    break;
                case DeviceToAndroidStepType.RestoreDataBase:
                    this.IsShowStopButton = false; 
                    resKey = "WhatsApp_Transfer_TransferingStep_Restoring";
                    this.TransmissionTip = this.GetResourceValue(resKey);
                    break;
            }
        }

        /// <summary>
        /// 恢复
        /// </summary>
        private void Restore()
        {
            // Restore goes one of three ways: to the PC through the Google service, a partial
            // restore of selected items, or a full restore of the backup at CurrentBackupPath.
            if (_parameter.IsToPc)
            {
                this.IsShowStopButton = false;
                this.TransmissionTitle = this.GetResourceValue("Extract_Transfer_Title");
                this.TransmissionTip = this.GetResourceValue("Extract_Transfer_Tip");
                // Handlers are attached before the one-second pause and the call to
                // TransferFileToPC; _goolgeRetore_CompleteEvent navigates by itself, so this path
                // does not go through OnTransferCompleted.
                _goolgeRetore.ProgressValueEvent += _goolgeRetore_ProgressValueEvent;
                _goolgeRetore.CompleteEvent += _goolgeRetore_CompleteEvent;
                Thread.Sleep(1000);
                _goolgeRetore.TransferFileToPC(_parameter.TransferData, _parameter.socialDetailModel);

                return;
            }
            if (_parameter.IsPart)
            {
                RestorePart();
            }
            else
            {
                _whatsAppToAndroidService = new AndroidWhatsAppToAndroid(_parameter.TargetDevice);
                _whatsAppToAndroidService.TransferStepEvent += _whatsAppToAndroidService_TransferStepEvent;
                _whatsAppToAndroidService.TransferProgressEvent += _whatsAppToAndroidService_TransferProgressEvent;
                _whatsAppToAndroidService.TransferFinishedEvent += _whatsAppToAndroidService_TransferFinishedEvent;
                _whatsAppToAndroidService.ConnectAndroidEvent += _whatsAppToAndroidService_ConnectAndroidEvent;
                // A full restore gives the service only the backup folder path.
                _whatsAppToAndroidService.StartTransfer(_parameter.CurrentBackupPath);
            }
        }

        private void _goolgeRetore_CompleteEvent(bool msg)
        {
            // Unlike OnTransferCompleted, this detaches its handlers, stores the result on
            // _parameter and passes that parameter on as DeviceToDevice_Model before navigating to
            // SwitchFunction.
            _goolgeRetore.ProgressValueEvent -= _goolgeRetore_ProgressValueEvent;
            _goolgeRetore.CompleteEvent -= _goolgeRetore_CompleteEvent;
            _parameter.IsTransferSuccess = msg;
            this.AddNavigateParameter(Project.Enums.Control.NavigationParameter.DeviceToDevice_Model, _parameter);
            this.RequestNavigate(Project.Enums.Control.ModuleRegionNames.DataManager_SwitchFunction, Project.Enums.Control.NavigationName.SwitchFunction);
        }

        private void _goolgeRetore_ProgressValueEvent(string msg, double progress)
        {
            this.IsWaittingAnimation = false;
            this.TransmissionProgress = progress;
            // f2 gives two decimals, e.g. 3.456 becomes "3.46".
            this.TransmissionProgressTip = "Extract_Transfer_Proresstip".GetResourceValue().Format(progress.ToString("f2"));
        }

        /// <summary>
        /// 恢复通讯录或WhatsApp消息、通话记录到手机
        /// </summary>
        private void RestorePart()
        {
            // A null or empty selection ends at once as a failure.
            if (_parameter.TransferData == null || _parameter.TransferData.Count <= 0)
            {
                OnTransferCompleted(false);
                return;
            }

            // Only the first category in TransferData picks the route: contacts go through
            // ExportToDeviceService with the whole TransferData, and any other category goes to
            // AndroidWhatsAppToAndroid with only this entry's items.
            var dataInfo = _parameter.TransferData.First();

            if (dataInfo.Key == DataCategory.Contact)
            {
                _export = new ExportToDeviceService(_parameter.TargetDevice.SerialNumber, _parameter.TransferData, EExportType.Restore);
                _export.ExportProgressChangedEvent += _export_ExportProgressChangedEvent;
                _export.ExportFinishedEvent += _export_ExportFinishedEvent;
                _export.ExportCategoryEvent += _export_ExportCategoryEvent;
                _export.StartExport();
            }
            else
            {
                _whatsAppToAndroidService = new AndroidWhatsAppToAndroid(_parameter.TargetDevice);
                _whatsAppToAndroidService.TransferStepEvent += _whatsAppToAndroidService_TransferStepEvent;
                _whatsAppToAndroidService.TransferProgressEvent += _whatsAppToAndroidService_TransferProgressEvent;
                _whatsAppToAndroidService.TransferFinishedEvent += _whatsAppToAndroidService_TransferFinishedEvent;
                _whatsAppToAndroidService.ConnectAndroidEvent += _whatsAppToAndroidService_ConnectAndroidEvent;

                List<WAChat> waChatList = new List<WAChat>();
                List<WACall> waCallList = new List<WACall>();

                // The key is the same for every item, so all items land in one list:
                // WhatsApp_Export_Message items are cast to WAChat, WhatsApp_Export_Chat items to
                // WACall, and items under any other key are left out; an item of another type
                // throws InvalidCastException.
                foreach (object data in dataInfo.Value)
                {
                    //查找
                    if (dataInfo.Key == DataCategory.WhatsApp_Export_Message)
                    {
                        waChatList.Add((WAChat)data);
                    }
                    else if (dataInfo.Key == DataCategory.WhatsApp_Export_Chat)
                    {
                        waCallList.Add((WACall)data);
                    }

                }

                _whatsAppToAndroidService.StartTransfer(waChatList, waCallList);
            }
        }


        private void _export_ExportCategoryEvent(DataCategory obj)
        {
            // Shows which category is being written, by its display name and the target device
            // name.
            var descName = new DataCategoryBase(obj).CategoryName;

            TransmissionTip = string.Format(this.GetResourceValue("DM_Transmission_Tip_ToDevice"), descName, _parameter.TargetDevice.DeviceName);
        }


        private void _export_ExportFinishedEvent(bool obj)
        {
            // Progress and finish handlers are removed before the result is stored on _parameter
            // and reported.
            UnLoadEvent();

            _parameter.IsTransferSuccess = obj;

            OnTransferCompleted(obj);
        }

        /// <summary>
        /// 导出到设备进度事件
        /// </summary>
        /// <param name="obj"></param>
        private void _export_ExportProgressChangedEvent(double obj)
        {
            this.IsWaittingAnimation = false;
            // Progress never moves backward: with 50.12 shown, 49.9 is dropped, while 50.456 is
            // shown as 50.46.
            if (obj < this.TransmissionProgress)
            {
                return;
            }
            this.TransmissionProgress = Math.Round(obj, 2);
            this.TransmissionProgressTip = string.Format(this.GetResourceValue("DM_Transmission_ProgressTip"), this.TransmissionProgress.ToString(("0.00")));
        }

        private void UnLoadEvent()
        {
            _export.ExportProgressChangedEvent -= _export_ExportProgressChangedEvent;
            _export.ExportFinishedEvent -= _export_ExportFinishedEvent;
        }

        private void Instance_DeviceDisconnectedEvent(AdbDevice obj)
        {
            // Unplugs during the target backup step are ignored.
            if (deviceToAndroidStepType == DeviceToAndroidStepType.BackupTargetWhatsApp)
            {
                return;
            }
            string serialNumber;
            // Only Transfer and Restore watch the target device; for Backup the handler returns
            // here.
            switch (_parameter.FunctionType)
            {
                case WhatsAppFunctionType.Transfer: case WhatsAppFunctionType.Restore:
                    serialNumber = _parameter.TargetDevice.SerialNumber;
                    break;
                default:
                    return;
            }
            // The not-connected message opens on a separate task, so this event handler returns
            // without waiting for the user.
            Task.Run(() =>
            {
                var msg = this.GetResourceValue("Not_Connect_Device_Dialog_Title");
                this.OpenConfirmationWindow(msg);
            });
            // Only the target's serial number, compared case-insensitively, stops the backup
            // worker and calls SkipThreadWithoutRequest, not the SkipThread used by the stop
            // button.
            if (obj.SerialNumber.EqualsIgnoreCase(serialNumber))
            {
                _bkwhatsApp?.Stop();
                _whatsAppToAndroidService?.SkipThreadWithoutRequest();
            }
        }


        /// <summary>
        /// 传输结果
        /// </summary>
        /// <param name="isSuccess"></param>
        private void OnTransferCompleted(bool isSuccess)
        {
            // Stores the result on ModuleParameter and navigates to SwitchFunction; called from
            // the worker thread and from service events alike.
            this.ModuleParameter.IsTransferSuccess = isSuccess;
            this.RequestNavigate(ModuleRegionNames.DataManager_SwitchFunction, Project.Enums.Control.NavigationName.SwitchFunction);
        }

        /// <summary>
        /// 点终止按钮事件
        /// </summary>
        public override void OnCommandStop()
        {
            bool result;

            // Backup asks for confirmation here and stops the worker directly; Transfer and
            // Restore pass OnSkipCallBack to the service's SkipThread as the confirmation
            // callback.
            switch (_parameter.FunctionType)
            {
                //备份
                case WhatsAppFunctionType.Backup:
                    result = this.OpenConfirmationWindow(this.GetResourceValue("DM_TransMission_Alert_StopTip"), ConfirmWindowButtonType.OKCancel);
                    if (result)
                    {
                        _bkwhatsApp?.Stop();
                    }
                    // Records the user's answer even on cancel, in which case false is stored.
                    this.ModuleParameter.IsTransferSkiped = result;
                    break;
                //传输
                case WhatsAppFunctionType.Transfer:
                    _whatsAppToAndroidService?.SkipThread(OnSkipCallBack);
                    break;
                //恢复
                case WhatsAppFunctionType.Restore:
                    _whatsAppToAndroidService?.SkipThread(OnSkipCallBack);
                    break;
            }
        }

        private bool OnSkipCallBack()
        {
            // Returns the user's answer to the service and stores it as IsTransferSkiped, where
            // true means the user chose to stop.
            bool isOK = this.OpenConfirmationWindow(this.GetResourceValue("DM_TransMission_Alert_StopTip"), ConfirmWindowButtonType.OKCancel);
            this.ModuleParameter.IsTransferSkiped = isOK;
            return isOK;
        }
    }
}
