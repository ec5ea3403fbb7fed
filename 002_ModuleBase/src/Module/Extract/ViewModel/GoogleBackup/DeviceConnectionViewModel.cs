/*
 * Drives a dialog that waits for an Android device and lets the user pick one. DialogOpened reads
 * an optional serial number, subscribes to the AndroidConnect singleton's connection events, loads
 * the device list and chooses a selection; DialogClosed removes those subscriptions. Connecting,
 * progress, connect, disconnect and failure events then update the tip text, the device list and
 * the selection, and failures open guide dialogs. Setting SelectedDevice also fills the title and
 * storage text. CommandStart, or the arrival of the awaited device when a serial number was
 * passed, closes the dialog with the current device as its result.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Core.AndroidConnect.New;
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.Utilities;
using Module.Base.View.Animation;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using Project.AndroidData.Connect;
using Project.AndroidData.Connect.Enums;
using Project.AndroidData.Model;
using Project.Enums.Control;
using Project.Events;
using Service.Android.Connection;
using Service.Android.Device;
using Service.DllResSvrLibrary.Resister;
using System;
using System.Collections.Generic;
using Utilities.Extensions;
using Utilities.ThreadInvoke;

namespace Module.Extract.ViewModel.GoogleBackup
{
    /// <summary>
    /// 安卓备份-设备连接
    /// </summary>
    public class DeviceConnectionViewModel : Base.ViewModel.DialogWindow.DialogWindowBase
    {
        #region 安卓-Field
        /// <summary>
        /// Serial number passed in by the caller. Null or empty means any device is accepted;
        /// otherwise OnDeviceConnected ignores every other serial.
        /// </summary>
        private string _waitDeviceNumber = null;

        /// <summary>
        /// Set in DialogOpened when a serial number was passed. It makes OnDeviceConnected close
        /// the dialog as soon as that device connects.
        /// </summary>
        private bool isAutoClose = false;
        /// <summary>
        /// 设备
        /// </summary>
        protected AdbDevice _currentDevice;

        /// <summary>
        /// Reassigned from AndroidConnect.Instance in DialogOpened, RegistEvent and UnregistEvent.
        /// </summary>
        private AndroidConnect connection = null;


        /// <summary>
        /// 设备图片
        /// </summary>
        private ImageSource _deviceImg;
        private string _disconnectTitle;
         
        private bool _IsConnect;

        private string _ConnectTitle;

        private string _DeviceInfo;

        private string _ContentNext;

        private string _DisConnectTip;

        private object _DisConnectObject;

        private bool _isMutipleDevice;

        /// <summary>
        /// Device list bound to the view. Reading or assigning it through the Alldevice property
        /// also recomputes IsMutipleDevice.
        /// </summary>
        private ObservableCollection<AdbDevice> _alldevice;
        private AdbDevice _selectedDevice;
        #endregion

        /// <summary>
        /// 安卓-构造函数
        /// </summary>
        public DeviceConnectionViewModel()
        {
            // Neither command is given a can-execute check, so both stay enabled whether or not a
            // device is selected.
            CommandGuide = new DelegateCommand<object>(OnCommandGuide);
            CommandStart = new DelegateCommand(OnCommandStart);
        }

        

        #region 安卓-Property
        /// <summary>
        /// 带开发者选项的设备图片
        /// </summary>
        public ImageSource DeviceImg
        {
            get { return _deviceImg; }
            set { SetProperty(ref _deviceImg, value); }
        }

      
        /// <summary>
        /// 顶部标题
        /// </summary>
        public string DisconnectTitle
        {
            get { return _disconnectTitle; }
            set { SetProperty(ref _disconnectTitle, value); }
        }

        /// <summary>
        /// 是否连接
        /// </summary>
        public bool IsConnect
        {
            get => _IsConnect;
            set => SetProperty(ref _IsConnect, value);
        }

        /// <summary>
        /// 设备已连接-顶部标题
        /// </summary>
        public string ConnectTitle
        {
            get => _ConnectTitle;
            set => SetProperty(ref _ConnectTitle, value);
        }

        /// <summary>
        /// 设备信息
        /// </summary>
        public string DeviceInfo
        {
            get => _DeviceInfo;
            set => SetProperty(ref _DeviceInfo, value);
        }

        /// <summary>
        /// 确认按钮内容
        /// </summary>
        public string ContentNext
        {
            get => _ContentNext;
            set => SetProperty(ref _ContentNext, value);
        }

        /// <summary>
        /// 未连接-提示
        /// </summary>
        public string DisConnectTip
        {
            get => _DisConnectTip;
            set => SetProperty(ref _DisConnectTip, value);
        }

        /// <summary>
        /// 未连接动画
        /// </summary>
        public object DisConnectObject
        {
            get => _DisConnectObject;
            set => SetProperty(ref _DisConnectObject, value);
        }

        public bool IsMutipleDevice
        {
            get => _isMutipleDevice;
            set => SetProperty(ref _isMutipleDevice, value);
        }

        public ObservableCollection<AdbDevice> Alldevice
        {
            get
            {
                // The flag is recomputed on every read. After items are removed in place, as the
                // disconnect handler does, the flag catches up on the next read. A null list gives
                // false, because null > 1 is false.
                IsMutipleDevice = _alldevice?.Count > 1;
                return _alldevice;
            }
            set
            {
                // This reads value.Count, so the assigned list must not be null. The flag is
                // raised before the list's own change notification.
                IsMutipleDevice = value.Count > 1;
                SetProperty(ref _alldevice, value);
            }
        }

        public AdbDevice SelectedDevice
        {
            get
            {
                return _selectedDevice;
            }

            set
            {
                // _currentDevice is updated first because SetDeviceInfo reads it. Setting null
                // clears the current device but leaves the previous title and info text in place.
                _currentDevice = value;
                if (value != null)
                {
                    SetDeviceInfo();
                }
                SetProperty(ref _selectedDevice, value);
            }
        }
        #endregion

        #region 安卓-Command
        /// <summary>
        /// 引导
        /// </summary>
        public DelegateCommand<object> CommandGuide { get; }

        /// <summary>
        /// 开始
        /// </summary>
        public DelegateCommand CommandStart { get; }

        /// <summary>
        /// 引导
        /// </summary>
        /// <param name="obj"></param>
        private void OnCommandGuide(object obj)
        {
            // The command parameter is compared as a string. Only "Debug", "MTP" and "Help" do
            // anything; null or any other value is ignored. Each case logs a tracking action
            // before opening its guide.
            string buttonName = obj?.ToString();
            switch (buttonName)
            {
                case "Debug":
                    TracingUserAction.Instance.SubmitAction(EventCategory.UserInterfaces, "How to Turn on USB debug", values: null, userAction: false);
                    OpenDialogWindow(DialogWindowName.OpenUsbDebugView, isModel: true);
                    break;

                case "MTP":
                    TracingUserAction.Instance.SubmitAction(EventCategory.UserInterfaces, "Select the MTP/PTP", values: null, userAction: false);
                    OpenDialogWindow(DialogWindowName.MTPView, isModel: true);
                    break;

                case "Help":
                    TracingUserAction.Instance.SubmitAction(EventCategory.UserInterfaces, "Still cannot be connected", values: null, userAction: false);
                    OnGuideConnectHelp();
                    break;
            }
        }

        /// <summary>
        /// 开始
        /// </summary>
        private void OnCommandStart()
        {
            // The dialog result is whatever device was last assigned to SelectedDevice, and it may
            // be null.
            CloseDialog(true, _currentDevice);
        }
        

        #endregion

        #region 安卓-Method
        /// <summary>
        /// 对话框打开
        /// </summary>
        /// <param name="parameters">参数</param>
        public override void DialogOpened(Prism.Services.Dialogs.IDialogParameters parameters)
        {
            
            base.DialogOpened(parameters);

            // Example: passing the serial "ABC" turns on auto-close and later selects only the
            // device with that serial. Passing no parameter leaves both off.
            _waitDeviceNumber = GetDialogParameterValue<string>(parameters, DialogWindowParameter.Extract_Connect_ChangeDeviceNumber);
            isAutoClose = !string.IsNullOrEmpty(_waitDeviceNumber);

            connection = AndroidConnect.Instance;
            // Handlers are attached before the list is read, so events raised during the rest of
            // setup are already handled.
            RegistEvent();
            
            DisconnectTitle = GetResourceValue("Guide_AndroidNotConnect_Title");
            ContentNext = GetResourceValue("Button_Start");
            DisConnectObject = new AnimationNotConnectView();

            IsConnect = connection.IsHasDevice;
            if (!IsConnect)
            {
                // This call is made only when the connection reports no device, and its return
                // value is not used.
                DeviceConnection.Instance.GetFirstConnectDevice();
            }

            // By default the last device in the list is selected. With a wanted serial, the first
            // matching device is selected instead, or null if that device is not yet connected; in
            // that case OnDeviceConnected selects it when it arrives.
            Alldevice = AndroidDeviceTool.Instance.GetAllAdbDevice();
            var lastOrDefault = Alldevice.LastOrDefault();
            if (!string.IsNullOrEmpty(_waitDeviceNumber))
            {
                lastOrDefault = Alldevice.FirstOrDefault((p) => p.SerialNumber.Equals(_waitDeviceNumber));
            }
            SelectedDevice = lastOrDefault;
            
        }

        public override void DialogClosed()
        {
            base.DialogClosed();

            // Removes the handlers added in DialogOpened. Without this, the singleton's events
            // would keep this view model alive and keep updating it after the dialog closes.
            UnregistEvent();
        }

        /// <summary>
        /// 注册相关事件
        /// </summary>
        private void RegistEvent()
        {
            connection = AndroidConnect.Instance;

            connection.DeviceConnectingEvent += Connection_DeviceConnectingEvent;
            connection.DeviceConnectingMessageEvent += Connection_DeviceConnectingMessageEvent;
            connection.DeviceConnectedEvent += OnDeviceConnected;
            connection.DeviceConnectFailedEvent += Connection_DeviceConnectFailedEvent;
            connection.DeviceDisconnectedEvent += Connection_DeviceDisconnectedEvent;

            DisConnectTip = GetResourceValue("Guide_AndroidNotConnect_Tip");
        }

        /// <summary>
        /// If the device that left is the current one, matched by serial ignoring case, it is
        /// removed from the list on the main thread and the first remaining device, or null, is
        /// selected. Any other device causes a full reload of the list. IsConnect drops to false
        /// once the list is empty.
        /// </summary>
        private void Connection_DeviceDisconnectedEvent(AdbDevice obj)
        {
            TracingUserAction.Instance.SubmitAction(EventCategory.UserInterfaces, "DC Android device connect", "Result:Success");

            DisConnectTip = GetResourceValue("Guide_AndroidNotConnect_Tip");

            if (_currentDevice != null
                && obj != null
                && obj.SerialNumber?.EqualsIgnoreCase(_currentDevice.SerialNumber) == true)
            {
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    Alldevice?.Remove(_currentDevice);
                    SelectedDevice = Alldevice?.FirstOrDefault();
                });
            }
            else
            {
                Alldevice = AndroidDeviceTool.Instance.GetAllAdbDevice();
            }

            if (Alldevice.Count == 0)
            {
                IsConnect = false;
            }
        }

        /// <summary>
        /// 当设备连接成功
        /// </summary>
        /// <param name="obj">设备</param>
        private void OnDeviceConnected(AdbDevice obj)
        {
            // With a wanted serial, any other device is ignored. This check uses case-sensitive
            // string.Equals, unlike the case-insensitive match in the disconnect handler.
            if (!string.IsNullOrEmpty(_waitDeviceNumber) && !obj.SerialNumber.Equals(_waitDeviceNumber))
            {
                return;
            }
            IsConnect = true;
            Alldevice = AndroidDeviceTool.Instance.GetAllAdbDevice();
            // An existing selection is kept; only an empty selection takes the new device.
            if (SelectedDevice == null)
            {
                SelectedDevice = obj;
            }

            // Example: the dialog is opened with serial "ABC" before that device is present, so
            // the selection is null. When "ABC" connects, it is selected and the dialog closes
            // with it at once.
            if (isAutoClose)
            {
                OnCommandStart();
            }
        }

        /// <summary>
        /// 设置已连接设备信息-如果没有已连接设备，这个方法不会调用
        /// </summary>
        private void SetDeviceInfo()
        {
            // The title uses the device name. The info line is built only from the storage entry
            // whose kind is "SDCARD"; without one, DeviceInfo keeps its previous text.
            ConnectTitle = GetResourceValue("Guide_AndroidConnected_Title").Format(_currentDevice.DeviceInfo.deviceName);
            var storageData =
                _currentDevice.DeviceInfo.storageDataList?.FirstOrDefault(t => t.storageKind == "SDCARD");
            if (storageData == null)
                return;
            // uniType starts at GB and is passed by ref, so the unit written after the number is
            // whatever GetStorageStandard leaves in it.
            global::Utilities.UnitConversion.UnitType uniType = global::Utilities.UnitConversion.UnitType.GB;
            string totalSize = $"{(global::Utilities.UnitConversion.UnitTool.GetStorageStandard(storageData.totalSize, ref uniType))} {uniType}";
            // Used space is total minus available. For example, a total of 128 and 100 available
            // give 28 before formatting with the argument 2.
            string usedSize = global::Utilities.UnitConversion.UnitTool.GetFileSizeString(storageData.totalSize - storageData.available, 2);
            string androidInfo = GetResourceValue("Guide_AndroidConnected_Info")
                                     .Format(_currentDevice.DeviceInfo?.androidVersion, usedSize, totalSize);
            DeviceInfo = androidInfo;
        }
        /// <summary>
        /// 取消注册相关事件
        /// </summary>
        private void UnregistEvent()
        {
            connection = AndroidConnect.Instance;

            connection.DeviceConnectFailedEvent -= Connection_DeviceConnectFailedEvent;
            connection.DeviceConnectingEvent -= Connection_DeviceConnectingEvent;
            connection.DeviceConnectingMessageEvent -= Connection_DeviceConnectingMessageEvent;
            connection.DeviceConnectedEvent -= OnDeviceConnected;
            connection.DeviceDisconnectedEvent -= Connection_DeviceDisconnectedEvent;
        }

        /// <summary>
        /// 设备连接失败
        /// </summary>
        /// <param name="arg"></param>
        private bool Connection_DeviceConnectFailedEvent(ConnectErrorModel arg)
        {
            // Returns true only when a dialog actually opened. StartupAppFailed shows a confirmation and
            // still returns false.
            bool isSuccess = false;
            // OpenUSBDebug first closes any open USB-debug guide. It then opens the no-device
            // dialog with the brand when the internet check passes, or reopens the USB-debug guide
            // as a modal dialog otherwise. Unlisted error types do nothing and return false.
            switch (arg.connectErrorType)
            {
                case ConnectErrorType.OpenUSBDebug:
                    DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.OpenUsbDebugView);
                    if (RegisterTools.GetInstence().VerifyInternetConnected()) //网络是否通
                    {
                        DialogParameters param = new DialogParameters();
                        param.Add("Brand", arg.brandType.ToString().ToLower());
                        isSuccess = OpenDialogWindow(DialogWindowName.Common_NoDeviceLab, param);
                    }
                    else
                        isSuccess = OpenDialogWindow(DialogWindowName.OpenUsbDebugView, isModel: true);
                    break;
                case ConnectErrorType.USBUnauthorized:
                    DialogParameters parameter = new DialogParameters();
                    // The brand's ToString() result is passed in lower case under the key "Brand",
                    // as in the OpenUSBDebug case.
                    parameter.Add("Brand", arg.brandType.ToString().ToLower());
                    isSuccess = OpenDialogWindow(DialogWindowName.Switch_DeletedDevice, parameter);
                    break;
                case ConnectErrorType.StartupAppFailed:
                    OpenConfirmationWindow(GetResourceValue("Alert_Launch_Error_SubTitle"));
                    break;
                case ConnectErrorType.OpenMTP:
                    isSuccess = OpenDialogWindow(DialogWindowName.MTPView, isModel: true);
                    break;
                case ConnectErrorType.InstallAPKAfterRefuse:
                    isSuccess = OpenDialogWindow(DialogWindowName.Extract_GoogleBackup_Connect_Guide_HowToDebug_MIUI, isModel: true);
                    break;
                default:
                    break;
            }
            return isSuccess;
        }

        /// <summary>
        /// 准备连接
        /// </summary>
        /// <param name="arg"></param>
        private bool Connection_DeviceConnectingEvent(AdbDevice arg)
        {
            // Only updates the tip text, and always returns true.
            DisConnectTip = GetResourceValue("Guide_AndroidNotConnect_Connecting");
            return true;
        }

        /// <summary>
        /// 连接信息
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void Connection_DeviceConnectingMessageEvent(ConnectMessageType arg1, AdbDevice arg2)
        {
            // Only the install and launch steps change the tip; other message types leave the
            // current tip showing.
            switch (arg1)
            {
                case ConnectMessageType.InstallingApk: DisConnectTip = GetResourceValue("Guide_AndroidNotConnect_Install_App"); break;
                case ConnectMessageType.StartupApp: DisConnectTip = GetResourceValue("Guide_AndroidNotConnect_Lauch_App"); break;
                default: break;
            }
        }

        /// <summary>
        /// 帮助
        /// </summary>
        public virtual void OnGuideConnectHelp()
        {
            // Virtual, so a derived dialog can replace the help action. By default it publishes
            // the support-window event with a new parameter object.
            GetEvent<EventOpenSupportWindow>().Publish(new OpenSupportWindowParameter());
        }
        #endregion
    }
}
