/*
 * A page model for choosing which categories of data on a connected iOS device to move to a target
 * Android device. When the page is entered, Init finds both devices and builds a root category
 * with eleven children, split by their IsEncryted flag into quick and deep lists. It then starts
 * two loads: quick data is read live from the device, and deep data is read from a device backup.
 * The data service raises EventSignleItemCompleted once per category, and the handler fills that
 * category and updates counts, checks, the selection tip and the Next button on the UI thread.
 * Next writes the checked non-empty categories into the shared AndroidMoverParameter, may ask for
 * Android permissions, and navigates on; leaving the page unhooks the events and stops any running
 * backup.
 */
using Core.Tracing.Enum;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.Parameter.Dialog.Permission;
using Module.Base.Utilities;
using Module.Base.ViewModel.Module;
using Module.DeviceManager.Model;
using Prism.Commands;
using Prism.Regions;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Project.Enums.Data;
using Service.Android.Connection;
using Service.Apple;
using Service.Google;
using SqliteDAO.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utilities;
using Utilities.AppTool;
using Utilities.ThreadInvoke;
using Utilities.WPF.UI;

namespace Module.DeviceManager.ViewModel.AndroidMover
{
    /// <summary>
    /// Expects ModuleParameter to be an AndroidMoverParameter before OnNavigatedTo runs. Init only
    /// copies it into _parameter when the cast succeeds, so a failed cast leaves whatever
    /// _parameter held before.
    /// </summary>
    public class iOSSelectCategoryViewModel : ModuleBase
    {
        /// <summary>
        /// 加载到UI上的根节点
        /// </summary>
        private DataCategoryBase categoryRoot;
        /// <summary>
        /// 选择的文本
        /// </summary>
        private TextBlock selectionTip;
        /// <summary>
        /// Starts true, but OnNavigatedTo turns it off and CheckNextButtonStatus recomputes it from
        /// the category tree.
        /// </summary>
        private bool isNextButtonEnabled = true;
        /// <summary>
        /// True while a backup runs; OnBackup reads it to choose between starting and cancelling a
        /// backup.
        /// </summary>
        private bool _showProgressBar;
        /// <summary>
        /// Stays true until the first backup progress callback, which uses it to close the passcode
        /// dialog exactly once per backup.
        /// </summary>
        private bool _isWaittingAnimation;
        /// <summary>
        /// Receives the raw progress value from BackupProgressCallBack with no scaling.
        /// </summary>
        private double _transmissionProgress;
        private string _buttonContent;
        /// <summary>
        /// False while a quick load or a single-category reload runs; OnRefresh reads this field to
        /// block overlapping refreshes.
        /// </summary>
        private bool isRefreshEnabled;
        /// <summary>
        /// 快速扫描
        /// </summary>
        private ObservableCollection<DataItemBase> _quickCategorys;
        /// <summary>
        /// 深度扫描
        /// </summary>
        private ObservableCollection<DataItemBase> _deepCategorys;
        /// <summary>
        /// Turned off only while a cancellation awaits StopBackup, so the button cannot issue a
        /// second cancel.
        /// </summary>
        private bool isBackupButtonEnabled = true;

        /// <summary>
        /// 加载到UI上的根节点
        /// </summary>
        public DataCategoryBase CategoryRoot
        {
            get => categoryRoot;
            set => SetProperty(ref categoryRoot, value);
        }

        /// <summary>
        /// 选择的文本
        /// </summary>
        public TextBlock SelectionTip
        {
            get => selectionTip;
            set => SetProperty(ref selectionTip, value);
        }

        public bool IsNextButtonEnabled
        {
            get { return isNextButtonEnabled; }
            set
            {
                SetProperty(ref isNextButtonEnabled, value);
            }
        }

        public bool ShowProgressBar
        {
            get { return _showProgressBar; }
            set
            {
                // Showing the progress bar always disables Next. Hiding it recomputes Next from
                // the categories rather than restoring true, so Next stays off when nothing usable
                // is checked.
                if (value)
                {
                    IsNextButtonEnabled = false;
                }
                else
                {
                    CheckNextButtonStatus();
                }

                SetProperty(ref _showProgressBar, value);
            }
        }

        public bool IsWaittingAnimation
        {
            get { return _isWaittingAnimation; }
            set { SetProperty(ref _isWaittingAnimation, value); }
        }

        public double TransmissionProgress
        {
            get { return _transmissionProgress; }
            set { SetProperty(ref _transmissionProgress, value); }
        }

        public string ButtonContent
        {
            get { return _buttonContent; }
            set { SetProperty(ref _buttonContent, value); }
        }

        public bool IsRefreshEnabled
        {
            get { return isRefreshEnabled; }
            set
            {
                SetProperty(ref isRefreshEnabled, value);
            }
        }

        public bool IsBackupButtonEnabled
        {
            get { return isBackupButtonEnabled; }
            set
            {
                SetProperty(ref isBackupButtonEnabled, value);
            }
        }

        /// <summary>
        /// 快速扫描
        /// </summary>
        public ObservableCollection<DataItemBase> QuickCategorys
        {
            get { return _quickCategorys; }
            set
            {
                SetProperty(ref _quickCategorys, value);
            }
        }

        /// <summary>
        /// 深度扫描
        /// </summary>
        public ObservableCollection<DataItemBase> DeepCategorys
        {
            get { return _deepCategorys; }
            set
            {
                SetProperty(ref _deepCategorys, value);
            }
        }

        /// <summary>
        /// Set by LoadQuickDeviceData and read in Data_EventSignleItemCompleted. On the first load,
        /// categories with items are auto-checked; on a refresh, the user's checks are kept and
        /// only empty categories are unchecked.
        /// </summary>
        public bool IsRefresh { get; set; }

        /// <summary>
        /// 参数
        /// </summary>
        public AndroidMoverParameter _parameter { get; set; }

        /// <summary>
        /// 连接的Device
        /// </summary>
        public Service.Apple.AppleDevice iOSDevice { get; set; }

        /// <summary>
        /// 目标Android设备
        /// </summary>
        public AdbDevice TargetDevice { get; set; }

        /// <summary>
        /// 下一步
        /// </summary>
        public ICommand CommandToDevice { get; set; }

        /// <summary>
        /// 备份
        /// </summary>
        public ICommand CommandBackup { get; set; }

        /// <summary>
        /// 刷新
        /// </summary>
        public ICommand CommandRefresh { get; }

        /// <summary>
        /// Only wires the commands; device lookup and category setup happen in Init on each
        /// navigation.
        /// </summary>
        public iOSSelectCategoryViewModel()
        {
            this.CommandToDevice = new DelegateCommand(OnToDevice);
            this.CommandBackup = new DelegateCommand(OnBackup);
            this.CommandRefresh = new DelegateCommand(OnRefresh);
        }

        //下一步
        private void OnToDevice()
        {
            // Looks up the target again because it may have disconnected since Init; if it is
            // gone, the user is warned and sent back to ManageData1.
            var device = AndroidConnect.Instance.GetDeviceBySerialNumber(_parameter.TargetSerialNumber);
            if (device == null)
            {
                OpenConfirmationWindow(GetResourceObject("Mover_Android_UnConnect"));
                RequestNavigate("DataManager_SwitchFunction", NavigationName.ManageData1);
                return;
            }

            // Stops here whenever CheckIsRegisted returns false for the target serial number.
            if (!CheckIsRegisted(PageType.AndroidMover, _parameter.TargetSerialNumber)) return;

            _parameter.CategoryRoot = CategoryRoot;
            // Clearing first keeps a selection from an earlier visit from being mixed into this
            // one.
            _parameter.SelectedData.Clear();

            // Only children whose IsChecked is exactly true are taken; a null (indeterminate)
            // state is excluded.
            List<DataItemBase> selectedList = CategoryRoot.Child
                    .Where(o => o.IsChecked == true)
                    .ToList();
            // The count covers only the categories actually added to SelectedData below.
            var nItemCount = 0;

            var isRequestSocialPermission = false;
            foreach (DataCategoryBase category in selectedList)
            {
                // Empty categories are skipped before the permission flag is considered, so they
                // never trigger the permission dialog.
                if (category.ItemCount == 0)
                    continue;

                // These four types require the social permission dialog. The flag is set before
                // the Xiaomi check, so a skipped SMS category still triggers the dialog.
                switch (category.ItemType)
                {
                    case DataCategory.SMS:
                    case DataCategory.Calender:
                    case DataCategory.Contacts:
                    case DataCategory.CallLogs:
                        isRequestSocialPermission = true;
                        break;
                }

                if (category.ItemType == DataCategory.SMS)
                {
                    // Compares against the TargetDevice captured in Init, not the device just
                    // looked up. If TargetDevice is null, the ?. yields null and SMS is kept. On a
                    // match, the user gets a notice and SMS is left out of SelectedData.
                    if (TargetDevice?.Brand.ToLower() == "xiaomi")
                    {
                        OpenConfirmationWindow(string.Format(GetResourceValue("NotSupport_MIMessage"), TargetDevice.DeviceInfo.deviceName));
                        continue;
                    }
                }

                // The count uses GetiOSCheckedCount, but the whole iOSOriginalData list of the
                // category is stored under its type on the next line.
                nItemCount += category.GetiOSCheckedCount();
                _parameter.SelectedData.Add(category.ItemType, category.iOSOriginalData);
            }

            if (isRequestSocialPermission)
            {
                // Permission type stays 0 unless SMS actually made it into SelectedData, in which
                // case it becomes 3. An SMS category skipped for Xiaomi therefore leaves it at 0.
                AndroidPermissionParameter parameter = new AndroidPermissionParameter() { deviceNumber = _parameter.TargetSerialNumber, checkPermissionType = 0 };

                if (_parameter.SelectedData.ContainsKey(Project.Enums.Data.DataCategory.SMS))
                {
                    parameter.checkPermissionType = 3;
                }

                // The permission parameter is handed to the dialog under the apiLevelRef key.
                AddDialogWindowParameter(DialogWindowParameter.apiLevelRef, parameter);
                // If the dialog returns false, the method returns without navigating, and
                // SelectedData keeps the entries just added.
                if (!OpenDialogWindow(DialogWindowName.AndroidSocialPermissionDialog))
                {
                    return;
                }
            }

            // Returns silently when every checked category was empty or skipped. The total count
            // is added only after this check.
            if (_parameter.SelectedData.Count == 0) return;
            ResultDataManager.Instance.AddTotalCount(nItemCount);

            // Builds the "+"-joined category string used for tracing, in SelectedData's
            // enumeration order. Types without a short label use the enum name, e.g. Photos, SMS
            // and CallLogs give "Photos+SMS+Call+".
            var selectCategorys = string.Empty;
            foreach (var item in _parameter.SelectedData)
            {
                string key = "";

                switch (item.Key)
                {
                    case DataCategory.SMS:
                        key = "SMS";
                        break;
                    case DataCategory.CallLogs:
                        key = "Call";
                        break;
                    case DataCategory.Books:
                        key = "Book";
                        break;
                    case DataCategory.TVShow:
                        key = "TV";
                        break;
                    case DataCategory.Podcast:
                        key = "Podcast";
                        break;
                    default:
                        break;
                }

                if (string.IsNullOrEmpty(key))
                {
                    selectCategorys += $"{item.Key}+";
                }
                else
                {
                    selectCategorys += key + "+";
                }
            }

            // Drops the trailing "+", e.g. "Photos+SMS+Call+" becomes "Photos+SMS+Call". The Count
            // check above guarantees at least one "+" was appended, so the string is never empty
            // here.
            selectCategorys = selectCategorys.Substring(0, selectCategorys.Length - 1);

            _parameter.TracingSelectCategorys = selectCategorys;
            // The traced value has the form "<TracingTransferType>;Select:<categories>", and the
            // same string is kept on _parameter for later steps.
            Core.Tracing.TracingUserAction.Instance.SubmitAction(EventCategory.Backup, EventAction.End_Result, $"{_parameter.TracingTransferType};Select:{selectCategorys}", null);

            RequestNavigate("DataManager_SwitchFunction", NavigationName.ManageData2);
        }

        /// <summary>
        /// Undoes every subscription made in Init and CreateSupportDataItem and assumes Init has
        /// already built CategoryRoot. StopBackup returns an awaitable, which is not awaited here,
        /// so navigation continues without waiting for the stop.
        /// </summary>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);

            CategoryRoot.UnregistCheckChangedEvent();

            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
            AppleDeviceManager.Instance.EDeviceDisconnected -= Instance_EDeviceDisconnected;

            CategoryRoot.UnregistCheckedChangedEvent(OnChildCheckedChanged);

            // This handler was attached in CreateSupportDataItem; without removing it, a later
            // load could update a category tree that is no longer shown.
            iOSDevice.Data.EventSignleItemCompleted -= Data_EventSignleItemCompleted;
            iOSDevice.StopBackup();
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Casts ModuleParameter directly, so it relies on the same AndroidMoverParameter type
            // that Init expects.
            Core.Tracing.TracingUserAction.Instance.SubmitAction(EventCategory.Backup, EventAction.Start_Select_Data, (this.ModuleParameter as AndroidMoverParameter).TracingTransferType, null);

            //更新导航条
            this.ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            this.ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            this.ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            this.ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;

            // On a first visit, the ShowProgressBar setter calls CheckNextButtonStatus while
            // CategoryRoot is still null, which returns early. The explicit IsNextButtonEnabled =
            // false then covers any tree left from a previous visit.
            ShowProgressBar = false;
            IsWaittingAnimation = true;
            IsNextButtonEnabled = false;
            IsRefreshEnabled = true;
            Init();
        }

        private void Init()
        {
            // Resets the backup button label each time the page is entered.
            ButtonContent = GetResourceValue("Button_Backup");

            AndroidMoverParameter param = this.ModuleParameter as AndroidMoverParameter;
            if (param != null)
            {
                this._parameter = param;
            }

            //初始化处理IOS设备
            iOSDevice = AppleDeviceManager.Instance.GetAppleDevice(_parameter.SourceSerialNumber);

            //目标设备
            TargetDevice = AndroidConnect.Instance.GetDeviceBySerialNumber(_parameter.TargetSerialNumber);

            // Needs _parameter and iOSDevice already set: it reads the iOS version for the
            // call-log tip and starts both data loads.
            CreateSupportDataItem();

            // All categories are loading at this point, and Music comes first and is not SMS or
            // CallLogs, so Next starts out disabled.
            CheckNextButtonStatus();

            // Registered only after CreateSupportDataItem has replaced CategoryRoot with the new
            // tree.
            CategoryRoot.RegistCheckChangedEvent();

            //注册断开事件
            AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;
            // An Apple disconnect sends the user home. The Android handler is empty; OnToDevice
            // instead checks the target when Next is pressed.
            AppleDeviceManager.Instance.EDeviceDisconnected += Instance_EDeviceDisconnected;
            // Check changes on any node are routed to OnChildCheckedChanged, which keeps the root
            // and child states consistent.
            CategoryRoot.RegistCheckedChangedEvent(OnChildCheckedChanged);

            // Clears callbacks that an earlier backup may have left; OnBackup assigns fresh ones
            // when a backup starts.
            iOSDevice.EBackupProgress = null;
            iOSDevice.EBackupFinished = null;
        }

        void OnRefresh()
        {
            // Ignores the command whenever the base class flags the current call as invalid.
            if (IsCurrentMethodCallInvalid)
            {
                return;
            }

            // Reads the field so a refresh is refused while a quick or single-category load is
            // running.
            if (!isRefreshEnabled)
                return;

            // Only the quick categories are reloaded; SMS and call logs depend on a backup and are
            // reloaded only after one succeeds.
            LoadQuickDeviceData(true);
        }

        /// <summary>
        /// 备份上一台设备
        /// </summary>
        void OnBackup()
        {
            // The same command both starts and cancels, depending on whether the progress bar is
            // showing.
            if (!ShowProgressBar)
            {
                Core.Tracing.TracingUserAction.Instance.SubmitAction(EventCategory.Backup, EventAction.Ios_Start_Backup, "1", null);
                // A backup is refused while any category is still loading, including the deep ones
                // waiting on a backup.
                var categoryLoading = CategoryRoot.Child.FirstOrDefault(p => (p as DataCategoryBase).IsLoadingData);
                if (categoryLoading != null)
                {
                    OpenConfirmationWindow(GetResourceValue("Mover_iOS_Backup_WaitTip"));
                    return;
                }

                //判断是否开启了加密
                if (iOSDevice.GetDeviceBackUpEncryption())
                {
                    // When device backups are encrypted, the user is shown a dialog and no backup
                    // is started.
                    Core.Tracing.TracingUserAction.Instance.SubmitAction(EventCategory.Backup, EventAction.Ios_Pop_Backup_Pwd, "1", null);
                    OpenDialogWindow(DialogWindowName.CloseEncryptBackupView);
                    return;
                }

                // The button switches to Cancel, and ShowProgressBar true also disables Next until
                // the backup ends.
                ButtonContent = GetResourceValue("Button_Cancel");
                ShowProgressBar = true;
                // This is a static event. ResetBackupContent removes the handler on both finish
                // and cancel, so each started backup adds exactly one subscription.
                Service.Apple.AppleDevice.EBackupInputPasscodeTip += Device_EBackupInputPasscodeTip;
                iOSDevice.EBackupProgress = BackupProgressCallBack;
                iOSDevice.EBackupFinished = BackupFinishedCallBack;
                // The backup call runs off the UI thread; progress and completion come back
                // through the two callbacks set just above.
                FunctionInvoke.InvokeByThread(() =>
                {
                    iOSDevice.Backup(Service.Apple.Enums.BackupDeviceType.Source);
                });
            }
            else
            {
                // Cancellation runs on a worker thread. The backup button is disabled during the
                // await, then the UI is reset to its idle state.
                Task.Run(async () =>
                {
                    IsBackupButtonEnabled = false;
                    ButtonContent = GetResourceValue("Mover_iOStoAndroid_Canceling");
                    await iOSDevice.StopBackup();
                    IsBackupButtonEnabled = true;
                    ResetBackupContent();
                });
            }

        }

        private void Device_EBackupInputPasscodeTip(bool obj)
        {
            // True opens the screen-passcode dialog and false closes it.
            if (obj)
            {
                this.OpenDialogWindow(DialogWindowName.InputScreenPasscodeView);
            }
            else
            {
                Module.Base.Utilities.DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.InputScreenPasscodeView);
            }
        }

        private void BackupProgressCallBack(double progress)
        {
            // IsWaittingAnimation is still true on the first progress report, so the passcode
            // dialog is closed once; later reports skip this.
            if (IsWaittingAnimation)
            {
                Module.Base.Utilities.DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.InputScreenPasscodeView);
            }

            IsWaittingAnimation = false;
            TransmissionProgress = progress;
        }

        private void ResetBackupContent()
        {
            // Detaches the static passcode event, restores the Backup label, hides progress (which
            // recomputes Next), and re-arms the waiting state for the next backup.
            Service.Apple.AppleDevice.EBackupInputPasscodeTip -= Device_EBackupInputPasscodeTip;
            ButtonContent = GetResourceValue("Button_Backup");
            ShowProgressBar = false;
            IsWaittingAnimation = true;
        }

        private void BackupFinishedCallBack(string path, bool IsSuccess)
        {
            // Both outcomes are traced and reset the UI before the result is handled.
            Core.Tracing.TracingUserAction.Instance.SubmitAction(EventCategory.Backup, EventAction.End_Backup_Result, "Status:" + (IsSuccess ? "Successfully" : "Failure"), null);
            ResetBackupContent();

            if (IsSuccess)
            {
                // After a successful backup, each deep category is put back into loading and
                // unchecked, and locked until its reload completes.
                foreach (DataCategoryBase category in DeepCategorys)
                {
                    category.IsLoadingData = true;
                    category.IsChecked = false;
                    category.IsCheckEnabled = false;
                }

                // Reloads from the new backup with isRefresh true, but IsRefresh itself is not
                // changed here. The check behaviour in Data_EventSignleItemCompleted still follows
                // the last quick load.
                LoadDeepDeviceData(true);
            }
            else
            {
                OpenConfirmationWindow(GetResourceValue("Mover_iOS_Backup_Failed"));
            }
        }

        void LoadQuickDeviceData(bool isRefresh)
        {
            // Records the mode for Data_EventSignleItemCompleted and locks refresh until the load
            // finishes.
            IsRefresh = isRefresh;
            IsRefreshEnabled = false;
            //初始化
            foreach (DataCategoryBase category in QuickCategorys)
            {
                // Each quick category goes back to loading with ItemCount 0, so the tip and Next
                // show nothing selectable until fresh results arrive.
                category.IsLoadingData = true;
                category.IsCheckEnabled = false;
                category.ItemCount = 0;
            }

            SetSelectionTip();

            // Refresh is turned back on both when the load completes and in the error callback, so
            // a failed load does not leave it locked.
            FunctionInvoke.InvokeByThread(async () =>
            {
                await iOSDevice.Data.LoadFromDeviceAsync(isRefresh);
                IsRefreshEnabled = true;

            }, "LoadAppleData", (string error) =>
            {
                IsRefreshEnabled = true;
            });


        }

        void LoadDeepDeviceData(bool isRefresh)
        {
            // No refresh lock and no error callback are used here; the deep categories stay in
            // loading until Data_EventSignleItemCompleted reports them.
            FunctionInvoke.InvokeByThread(async () =>
            {
                //加载数据
                await iOSDevice.Data.LoadFromBackupAsync(isRefresh);

            }, "LoadAppleBackupData");
        }

        /// <summary>
        /// Finds the category matching the reported type and copies its data on the calling thread,
        /// then applies counts and checks on the UI thread.
        /// </summary>
        private void Data_EventSignleItemCompleted(DataCategory category)
        {

            foreach (DataCategoryBase categoryBase in CategoryRoot.Child)
            {
                if (category == categoryBase.CategoryType)
                {
                    // The iCloud markers are cleared before being re-evaluated, so reloading after
                    // iCloud is turned off removes the tip.
                    if (categoryBase.CategoryType == DataCategory.Calender || categoryBase.CategoryType == DataCategory.Contacts)
                    {
                        categoryBase.ImageTip = null;
                        categoryBase.WarningTip = null;
                        categoryBase.IsiCloud = false;
                    }

                    switch (categoryBase.CategoryType)
                    {
                        case DataCategory.Photos:
                            // OfType<object>().ToList() builds a new List<object> and drops null
                            // elements, so ItemCount later reflects only non-null entries.
                            categoryBase.iOSOriginalData = iOSDevice.Data.DPhoto.OfType<object>().ToList();
                            break;
                        case DataCategory.Music:
                            categoryBase.iOSOriginalData = iOSDevice.Data.DMusic.OfType<object>().ToList();
                            break;
                        case DataCategory.Videos:
                            categoryBase.iOSOriginalData = iOSDevice.Data.DVideo.OfType<object>().ToList();
                            break;
                        case DataCategory.Contacts:
                            categoryBase.iOSOriginalData = iOSDevice.Data.DContact.OfType<object>().ToList();
                            //是否存储在iCloud
                            if (iOSDevice.Data.IsContactiCloudOpened)
                            {
                                categoryBase.ImageTip = GetImageSourceValue("SVG_iOS_iCloud_icon");
                                categoryBase.WarningTip = GetResourceValue("Mover_Pop_Stored");
                                categoryBase.IsiCloud = true;
                            }
                            break;
                        case DataCategory.Calender:
                            categoryBase.iOSOriginalData = iOSDevice.Data.DCalendar.OfType<object>().ToList();
                            //是否存储在iCloud
                            if (iOSDevice.Data.IsCalenderiCloudOpened)
                            {
                                categoryBase.ImageTip = GetImageSourceValue("SVG_iOS_iCloud_icon");
                                categoryBase.WarningTip = GetResourceValue("Mover_Pop_Stored");
                                categoryBase.IsiCloud = true;
                            }
                            break;
                        case DataCategory.Audiobook:
                            categoryBase.iOSOriginalData = iOSDevice.Data.DAudioBook.OfType<object>().ToList();
                            break;
                        case DataCategory.TVShow:
                            categoryBase.iOSOriginalData = iOSDevice.Data.DTVShow.OfType<object>().ToList();
                            break;
                        case DataCategory.Books:
                            categoryBase.iOSOriginalData = iOSDevice.Data.DBook.OfType<object>().ToList();
                            break;
                        case DataCategory.Podcast:
                            categoryBase.iOSOriginalData = iOSDevice.Data.DPodcast.OfType<object>().ToList();
                            break;
                        case DataCategory.SMS:
                            // With no message data, the count shows "--". Otherwise ItemCount is
                            // the total number of messages, e.g. conversations with 3 and 5
                            // messages give 8, while iOSOriginalData holds the 2 conversations.
                            if (iOSDevice.Data.DMessage == null)
                            {
                                categoryBase.ItemCountString = "--";
                            }
                            else
                            {
                                categoryBase.ItemCount = iOSDevice.Data.DMessage.Sum(o => o.MsgModelList.Count());
                                categoryBase.iOSOriginalData = iOSDevice.Data.DMessage.OfType<object>().ToList();
                            }
                            break;
                        case DataCategory.CallLogs:
                            // With no call history, the count shows "--" and iOSOriginalData is
                            // left as it was.
                            if (iOSDevice.Data.DCallHistory == null)
                            {
                                categoryBase.ItemCountString = "--";
                            }
                            else
                            {
                                categoryBase.iOSOriginalData = iOSDevice.Data.DCallHistory.OfType<object>().ToList();
                            }
                            break;
                        default:
                            break;
                    }

                    //设置是否选中
                    //当为iCloud的时候单独处理
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        // The count is taken from the list length, except for SMS (already set
                        // from message totals) and for "--" placeholders.
                        if (categoryBase.ItemCountString != "--" && categoryBase.CategoryType != DataCategory.SMS)
                        {
                            if (categoryBase.iOSOriginalData != null)
                            {
                                categoryBase.ItemCount = categoryBase.iOSOriginalData.Count;
                            }
                            else
                            {
                                categoryBase.ItemCount = 0;
                            }
                        }

                        // A first load checks each category that has items. A refresh keeps the
                        // user's checks and only unchecks categories that turned out empty.
                        if (!IsRefresh)
                        {
                            categoryBase.SetChecked(categoryBase.ItemCount != 0);
                        }
                        else
                        {
                            if (categoryBase.ItemCount == 0)
                            {
                                categoryBase.SetChecked(false);
                            }
                        }

                        categoryBase.IsLoadingData = false;

                        // A category with zero items cannot be checked.
                        categoryBase.IsCheckEnabled = categoryBase.ItemCount != 0; //数据加载后才可更改文件勾选状态

                        // Any category with an ImageTip is enabled even when empty. Besides iCloud
                        // contacts and calendars, this includes call logs on iOS 13 or later,
                        // whose gray tip is set in CreateSupportDataItem and never cleared.
                        if (categoryBase.ImageTip != null)  //iCloud 数据 故而要手动打开勾选
                        {
                            categoryBase.IsCheckEnabled = true;
                        }

                        // SetSelectionTip also recomputes the Next button, so each completed
                        // category can enable it.
                        SetSelectionTip();
                    });
                }
            }
        }

        /// <summary>
        /// 子节点选中其中改变
        /// </summary>
        /// <param name="obj"></param>
        void OnChildCheckedChanged(DataItemBase obj)
        {
            // The root and child paths differ: a change on the root pushes its state down to the
            // children, and a change on a child pulls the root's state up.
            DataCategoryBase categoryBase = obj as DataCategoryBase;

            if (categoryBase.CategoryType == DataCategory.Root)
            {
                if (categoryBase.IsChecked == true)
                {
                    //子类被选择
                    foreach (DataCategoryBase category in obj.Child)
                    {
                        // Checking the root checks only the children that have items; empty ones
                        // stay unchecked.
                        category.SetChecked(category.ItemCount != 0, false, false);
                    }
                }

                //半选
                int count = CategoryRoot.Child.Where(o => (o as DataCategoryBase).ItemCount != 0).Count();
                // When no child has items, the root is forced unchecked so it cannot appear
                // selected over nothing.
                if (count == 0)
                {
                    categoryBase.SetChecked(false, false, false);
                }
            }
            else
            {
                //是否存在iCloud
                if (categoryBase.IsiCloud)
                {
                    // The iCloud dialog opens on any check change of an iCloud category, both when
                    // checking and when unchecking.
                    ShowiCloudDialog(categoryBase);
                }

                //向上影响
                if (categoryBase.IsChecked == true)
                {
                    // Re-applies the check through ItemCount, so a category with 0 items (possible
                    // for enabled iCloud entries) cannot stay checked.
                    categoryBase.SetChecked(categoryBase.ItemCount != 0, false, false);
                }

                // Only categories with items count toward the root's state.
                var loadedList = CategoryRoot.Child.Where(o => (o as DataCategoryBase).ItemCount != 0).ToList();

                var selectedCount = loadedList.Where(o => (o as DataCategoryBase).IsChecked == true).Count();

                // Example: 3 loaded and 3 checked gives true, and 2 of 3 gives false, then null
                // below. With 0 loaded, 0 == 0 gives true, which the next check turns to false.
                CategoryRoot.SetChecked(loadedList.Count == selectedCount, false, false);

                //待定选择
                if (loadedList.Count == 0)
                {
                    CategoryRoot.SetChecked(false, false, false);
                }

                if (selectedCount < loadedList.Count && selectedCount != 0)
                {
                    //待定状态
                    CategoryRoot.SetChecked(null, false, false);
                }
            }

            // Runs after either path so the tip and Next reflect the new checks.
            SetSelectionTip();
        }

        /// <summary>
        /// 显示iCloud弹窗
        /// </summary>
        /// <param name="category"></param>
        void ShowiCloudDialog(DataCategoryBase category)
        {
            Core.Tracing.TracingUserAction.Instance.SubmitAction(EventCategory.Backup, EventAction.Pop_iCloud, "1", null);
            // The dialog receives the category's display name under the CategoryType key.
            this.AddDialogWindowParameter(DialogWindowParameter.CategoryType, category.CategoryName);
            string skip = "Skip";
            // A true result means the user chose to reload. The category goes back to loading and
            // refresh is locked until the single-category load ends; the tracing records Refresh
            // or Skip.
            if (this.OpenDialogWindow(DialogWindowName.CloseiCloudView))
            {
                skip = "Refresh";
                category.IsLoadingData = true;
                category.IsCheckEnabled = false;
                IsRefreshEnabled = false;
                FunctionInvoke.InvokeByThread(async () =>
                {
                    // The category stays in loading until Data_EventSignleItemCompleted reports
                    // it, because that handler is the only place here that clears IsLoadingData.
                    await iOSDevice.Data.LoadSignleItemData(category.CategoryType);
                    IsRefreshEnabled = true;
                }, "LoadSingleData", (string error) =>
                {
                    // On failure, the error is traced and refresh is unlocked, but the category
                    // stays in loading.
                    Trace.TraceError($"Load {category.CategoryType} Failed:{error}");
                    IsRefreshEnabled = true;
                });
            }
            Core.Tracing.TracingUserAction.Instance.SubmitAction(EventCategory.Backup, EventAction.Ios_Pop_iCloud_Result, "Click:" + skip, null);
        }

        /// <summary>
        /// 设置选择的文本
        /// </summary>
        public void SetSelectionTip()
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                // Sums the checked items across all categories, not the number of checked
                // categories.
                var count = CategoryRoot.Child.Sum(p => (p as DataCategoryBase).GetiOSCheckedCount());

                // A count of 0 or 1 uses the singular resource, and 2 or more uses the plural.
                var format = GetResourceValue(count > 1 ? "DM_Import_Main_SelectedItems" : "DM_Import_Main_SelectedItem");
                SelectionTip = UITool.CreateColorTextBlock(format, GetBrushValue("Brush_Foreground_Explian"), GetBrushValue("Brush_Foreground_HightLight"), "XXXX", $"{count}");
                SelectionTip.Padding = new Thickness(6, 0, 6, 0);
                // Runs in the same UI-thread pass, so Next always matches the tip just shown.
                CheckNextButtonStatus();
            });
        }

        /// <summary>
        /// 获取Button是否可用
        /// </summary>
        private void CheckNextButtonStatus()
        {
            // Needed because the ShowProgressBar setter can call this before Init has built the
            // tree.
            if (CategoryRoot == null)
                return;

            //数据正在载入
            DataCategoryBase datacategory = (DataCategoryBase)CategoryRoot.Child.FirstOrDefault(p => (p as DataCategoryBase).IsLoadingData);
            // Only the first loading category in child order is examined. Since SMS and CallLogs
            // come last, a loading SMS or call-log category, for example one waiting on a backup,
            // does not block Next once the others have loaded.
            if (datacategory != null && (datacategory.CategoryType != DataCategory.SMS && datacategory.CategoryType != DataCategory.CallLogs))
            {
                IsNextButtonEnabled = false;
            }
            else
            {
                // Next needs at least one checked category that has at least one checked item.
                IsNextButtonEnabled = CategoryRoot.Child
                    .Where(o => o.IsChecked == true)
                    .ToList()
                    .FindAll(p => (p as DataCategoryBase).GetiOSCheckedCount() > 0).Count > 0;
            }


            // Whenever Next is enabled, the current tree is also stored on the shared parameter.
            if (isNextButtonEnabled) //数据加载好了才把所选文件赋值
            {
                _parameter.CategoryRoot = CategoryRoot;
            }
        }

        /// <summary>
        /// 创建指定的DataItemCagetory
        /// </summary>
        private void CreateSupportDataItem()
        {
            // The root is created with its checkbox hidden; its check state is managed only
            // through SetChecked in OnChildCheckedChanged.
            CategoryRoot = new DataCategoryBase (Project.Enums.Data.DataCategory.Root, false)
            {
                IsShowCheckBox = false
            };

            // Eleven categories in a fixed order. This order is the display order and the order in
            // which CheckNextButtonStatus looks for a loading category.
            foreach (var value in new List<DataCategory>() { Project.Enums.Data.DataCategory.Music, Project.Enums.Data.DataCategory.Photos, Project.Enums.Data.DataCategory.Videos, Project.Enums.Data.DataCategory.Contacts, Project.Enums.Data.DataCategory.Podcast, Project.Enums.Data.DataCategory.Audiobook, Project.Enums.Data.DataCategory.Books, Project.Enums.Data.DataCategory.TVShow, Project.Enums.Data.DataCategory.Calender, Project.Enums.Data.DataCategory.SMS, Project.Enums.Data.DataCategory.CallLogs })
            {
                var SorD = false;
                // SMS and CallLogs are the only ones given true as the second constructor
                // argument.
                if (value == Project.Enums.Data.DataCategory.SMS || value == Project.Enums.Data.DataCategory.CallLogs)
                {
                    SorD = true;
                }

                // Every category starts loading, disabled and unchecked until its data arrives.
                var categoryWarpper = new DataCategoryBase(value, SorD, true)
                {
                    Parent = CategoryRoot,
                    IsLoadingData = true,
                    IsCheckEnabled = false,
                    IsChecked = false,
                    IsShowCheckBox = false,
                };

                //判断加密备份
                if (value == Project.Enums.Data.DataCategory.CallLogs && new Version(iOSDevice.DeviceInfo.Version) >= new Version("13.0.0"))
                {
                    // DeviceInfo.Version must parse as a System.Version; for example "14.2"
                    // compares above "13.0.0" because 14 is greater than 13.
                    categoryWarpper.ImageTip = GetImageSourceValue("SVG_Gray_Tip");
                    categoryWarpper.WarningTip = GetResourceValue("Mover_Pop_Encrypt");
                }
                CategoryRoot.Child.Add(categoryWarpper);
            }

            // Quick and deep lists share the same category objects as CategoryRoot.Child, so
            // changes through either list show up in the tree.
            QuickCategorys = new ObservableCollection<DataItemBase>(CategoryRoot.Child.Where(o => (o as DataCategoryBase).IsEncryted == false).ToList());
            DeepCategorys = new ObservableCollection<DataItemBase>(CategoryRoot.Child.Where(o => (o as DataCategoryBase).IsEncryted == true).ToList());

            // Subscribed before both loads start, so no completion is missed.
            iOSDevice.Data.EventSignleItemCompleted += Data_EventSignleItemCompleted;
            // The quick and deep loads both start with isRefresh false, so categories that have
            // data become checked as they arrive.
            LoadQuickDeviceData(false);
            LoadDeepDeviceData(false);
        }

        private void Instance_DeviceDisconnectedEvent(AdbDevice obj)
        {

        }

        /// <summary>
        /// Any Apple device disconnect triggers this; the device argument is not compared with the
        /// source device.
        /// </summary>
        private void Instance_EDeviceDisconnected(Service.Apple.AppleDevice obj)
        {
            //跳到数据管理首页
            RequestNavigate("DataManager_SwitchFunction", NavigationName.ManageData1);
        }

        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            // Back always returns to the ManageData1 page rather than to the previous page.
            RequestNavigate("DataManager_SwitchFunction", NavigationName.ManageData1);
        }
    }
}
