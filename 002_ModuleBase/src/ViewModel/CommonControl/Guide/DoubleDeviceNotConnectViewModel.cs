/*
 * Drives a two-device connection screen where a source device and a target device must both be
 * connected before a transfer can start; concrete subclasses choose the transfer type, the
 * resource keys and what happens on Next. Android plug events rebuild the device lists through
 * SetAllDevices, which first resets every field through SetDefaultStatus and then fills the source
 * or target list depending on the transfer type. Apple events add or remove an iPhone in the
 * source list. Property setters are chained: filling a device list updates that side's connected
 * flag, which recomputes TransferEnable, which in turn sets the title and can disable switching.
 * Handlers are attached in OnNavigatedTo and detached in OnNavigatedFrom, so the two calls must
 * stay paired.
 */
using Prism.Commands;
using Guide = Module.Base.ViewModel.CommonControl.Guide;
using Project.Enums.Control;
using Service.Android.Connection;
using Service.Android.Device;
using Project.AndroidData.Connect;
using Project.AndroidData.Model;
using Project.AndroidData.Connect.Enums;
using Service.DllResSvrLibrary.Resister;
using Service.Apple;
using Module.Base.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Input;
using Module.Base.Utilities;
using Utilities.ThreadInvoke;
using Utilities.UnitConversion;
using Utilities.Config;
using Utilities.TWeb;
using System.Diagnostics;
using Core.Tracing.Enum;
using Core.Tracing;
using Utilities.FileFolderDialog;

namespace Module.Base.ViewModel.CommonControl.Guide
{
    public abstract class DoubleDeviceNotConnectViewModel : Module.ModuleBase
    {
        #region member var

        /// <summary>
        /// Set while the Apple listener thread has been started, so ListenAppleDevice starts at
        /// most one at a time; the thread clears it again when a driver is still needed, which
        /// allows a later retry.
        /// </summary>
        private bool _isAppleListened;
        private ImageSource _imgSource;
        private ImageSource _imgTarget;
        private string _sourceConnectTip;
        private string _targetConnectTip;
        private bool _transferEnable;
        private bool _switchEnable;
        private string _buttonContent;
        private string _title;
        private bool _sourceConnected;
        private bool _targetConnected;
        private string _sourcedeviceInfo;
        private string _targetContent;
        private string _exportPath;
        private bool _isShowSwitch;
        private ObservableCollection<DeviceModel> _sourceAllDevice;
        private ObservableCollection<DeviceModel> _targetAllDevice;
        private DeviceModel _sourceselectedDevice;
        private DeviceModel _targetselectedDevice;
        private bool _isSourceMutiple;
        private bool _isTargetMutiple;
        private TextDecorationCollection _targetTextDecoration;

        #endregion

        #region Override mothod

        /// <summary>
        /// Subclasses supply the title and button resource keys, the transfer type that selects
        /// every per-type branch below, and the action run by CommandNext.
        /// </summary>
        protected abstract string TitleKey { get; }
        protected abstract string ButtonContentKey { get; }
        protected abstract EnumTransferType TransferType { get; }
        protected abstract void OnNext();

        #endregion

        #region  Propery

        public ImageSource IMGSource
        {
            get { return _imgSource; }
            set { SetProperty(ref _imgSource, value); }
        }

        public ImageSource IMGTarget
        {
            get { return _imgTarget; }
            set { SetProperty(ref _imgTarget, value); }
        }

        public string SourceConnectTip
        {
            get { return _sourceConnectTip; }
            set { SetProperty(ref _sourceConnectTip, value); }
        }

        public string TargetConnectTip
        {
            get { return _targetConnectTip; }
            set { SetProperty(ref _targetConnectTip, value); }
        }

        public bool TransferEnable
        {
            get { return _transferEnable; }
            set
            {
                // The connected title replaces the subclass title once both sides are connected;
                // losing either side restores it and also turns switching off.
                if (value == true)
                {
                    Title = GetResourceValue("DoubleConnect_Title_Connected");
                }
                else
                {
                    Title = GetResourceValue(TitleKey);
                    SwitchEnable = false;
                }
                SetProperty(ref _transferEnable, value);
            }
        }

        public bool SwitchEnable
        {
            get { return _switchEnable; }
            set { SetProperty(ref _switchEnable, value); }
        }

        public string ButtonContent
        {
            get { return _buttonContent; }
            set { SetProperty(ref _buttonContent, value); }
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public bool SourceConnected
        {
            get { return _sourceConnected; }
            set
            {
                // Uses the incoming value together with the other side's current flag, because
                // _sourceConnected is only stored afterwards; for example, true with
                // TargetConnected already true enables the transfer.
                TransferEnable = value && TargetConnected ? true : false;
                if (!value)
                {
                    // A disconnected side must not keep a stale serial that could be read by
                    // subclasses.
                    SourceDeviceSerialNumber = null;
                }
                SetProperty(ref _sourceConnected, value);
            }
        }

        public bool TargetConnected
        {
            get { return _targetConnected; }
            set
            {
                // Mirrors SourceConnected: combines the incoming value with the source flag, which
                // is already stored.
                TransferEnable = value && SourceConnected ? true : false;
                if (!value)
                {
                    TargetDeviceSerialNumber = null;
                }
                SetProperty(ref _targetConnected, value);
            }
        }

        public string SourceDeviceInfo
        {
            get { return _sourcedeviceInfo; }
            set { SetProperty(ref _sourcedeviceInfo, value); }
        }

        public string TargetDeviceInfo
        {
            get { return _targetContent; }
            set { SetProperty(ref _targetContent, value); }
        }

        public string ExportPath
        {
            get { return _exportPath; }
            set { SetProperty(ref _exportPath, value); }
        }

        public bool IsShowSwitch
        {
            get { return _isShowSwitch; }
            set { SetProperty(ref _isShowSwitch, value); }
        }

        public ObservableCollection<DeviceModel> SourceAllDevice
        {
            get { return _sourceAllDevice; }
            set
            {
                // Value must be non-null because Count is read. The count sets both flags: 0
                // devices gives disconnected, 1 gives connected and single, 2 or more gives
                // connected and multiple. Adding items to the existing collection with Add or
                // AddRange does not pass through this setter, so the flags are not recomputed
                // then.
                IsSourceMutiple = (value.Count >= 2);
                SourceConnected = value.Count == 0 ? false : true;
                SetProperty(ref _sourceAllDevice, value);
            }
        }
        public ObservableCollection<DeviceModel> TargetAllDevice
        {
            get { return _targetAllDevice; }
            set
            {
                // With ToComputer the target is this computer, so the collection is neither stored
                // nor allowed to change TargetConnected; the true value set in SetDefaultStatus is
                // kept.
                if (TransferType == EnumTransferType.ToComputer)
                {
                    return;
                }
                TargetConnected = value.Count == 0 ? false : true;
                IsTargetMutiple = (value.Count >= 2);
                SetProperty(ref _targetAllDevice, value);
            }
        }
        public DeviceModel SourceSelectedDevice
        {
            get { return _sourceselectedDevice; }
            set
            {
                if (value != null)
                {
                    // Choosing the device that is currently the target swaps the two. Trace with
                    // source A and target B when B is picked as source: OnChanged(true, B) sets
                    // the target to the first entry other than B, which is A. The nested target
                    // setter sees A equal to the still-stored source and calls OnChanged(false,
                    // A), which the lock turns into a no-op. The result is source B and target A.
                    if (value == TargetSelectedDevice)
                    {
                        OnChanged(true, value);
                    }
                    this.SetSourceDevice(value);
                    // Evaluated after SetSourceDevice, so TransferEnable already reflects the new
                    // connection. An iPhone source disables switching because the target side only
                    // ever holds Android entries.
                    SwitchEnable = TransferEnable && value.IsiPhone == false;
                }
                // A null value is stored without changing SourceConnected or the displayed device
                // details.
                SetProperty(ref _sourceselectedDevice, value);
            }
        }
        public DeviceModel TargetSelectedDevice
        {
            get { return _targetselectedDevice; }
            set
            {
                if (value != null)
                {
                    // Mirror of the source rule: picking the current source as target moves the
                    // source to another entry.
                    if (value == SourceSelectedDevice)
                    {
                        OnChanged(false, value);
                    }
                    this.SetTargetDevice(value);
                }
                SetProperty(ref _targetselectedDevice, value);
            }
        }

        public bool IsSourceMutiple
        {
            get { return _isSourceMutiple; }
            set { SetProperty(ref _isSourceMutiple, value); }
        }

        public bool IsTargetMutiple
        {
            get { return _isTargetMutiple; }
            set { SetProperty(ref _isTargetMutiple, value); }
        }

        public TextDecorationCollection TargetTextDecoration
        {
            get { return _targetTextDecoration; }
            set { SetProperty(ref _targetTextDecoration, value); }
        }

        /// <summary>
        /// Android devices reported by AndroidDeviceTool, refreshed on each rebuild.
        /// </summary>
        public ObservableCollection<AdbDevice> Alldevice { get; set; }
        public string SourceDeviceSerialNumber { get; set; }
        public string TargetDeviceSerialNumber { get; set; }
        /// <summary>
        /// Serials of the devices that were selected when this view was last navigated to;
        /// SetAllDevices uses them to reselect the same devices when several are attached.
        /// </summary>
        private string LastSourceDeviceNumber { get; set; }
        private string LastTargetDeviceNumber { get; set; }

        #endregion

        #region Command

        public ICommand CommandNext { get; set; }
        public ICommand CommandNoDevice { get; set; }
        public ICommand CommandExport { get; set; }
        public ICommand CommandSwitch { get; set; }

        #endregion

        #region Constructor

        public DoubleDeviceNotConnectViewModel()
        {
            CommandNext = new DelegateCommand(OnNext);
            // Takes the command parameter "Source" or "Target"; any other string does nothing in
            // OnNoDevice.
            CommandNoDevice = new DelegateCommand<string>(OnNoDevice);
            CommandExport = new DelegateCommand(OnExport);
            CommandSwitch = new DelegateCommand(OnSwitch);
        }

        #endregion
        #region Override Mothod

        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Texts are read from the subclass keys each time the view is shown.
            ButtonContent = GetResourceValue(ButtonContentKey);
            Title = GetResourceValue(TitleKey);
            LastSourceDeviceNumber = SourceSelectedDevice?.SerialNumber;
            LastTargetDeviceNumber = TargetSelectedDevice?.SerialNumber;
            // Resets every flag and list to the empty state for the current transfer type before
            // any handler can fill them.
            SetDefaultStatus();
            // Runs on a worker thread named "LoadExitsDevice" so the navigation does not wait for
            // the Android connection query.
            FunctionInvoke.InvokeByThread(() =>
            {
                AndroidConnect.Instance.GetFirstConnectDevice();
            }, "LoadExitsDevice");
            // Apple devices can only be the source in these two transfer types, so only they
            // listen for iPhones.
            if (TransferType == EnumTransferType.ToIphone || TransferType == EnumTransferType.Bidirectional)
            {
                iOSRegistEvent();
            }
            // Android handlers are attached for every transfer type.
            AndroidRegistEvent();
        }

        /// <summary>
        /// Brings the screen to its not-connected layout. It is also called by SetAllDevices on
        /// every Android change, so the whole state is rebuilt from scratch each time. Connected
        /// flags are cleared first; ToComputer then marks the target connected again because the
        /// computer is always present.
        /// </summary>
        private void SetDefaultStatus()
        {
            TransferEnable = false;
            SourceConnected = false;
            TargetConnected = false;
            IsShowSwitch = false;
            IsSourceMutiple = false;
            IsTargetMutiple = false;
            TargetTextDecoration = null;
            // These assignments go through the list setters, which clear the connected flags and
            // the multiple flags again.
            SourceAllDevice = new ObservableCollection<DeviceModel>();
            TargetAllDevice = new ObservableCollection<DeviceModel>();
            switch (TransferType)
            {
                case EnumTransferType.ToComputer:
                    IMGSource = GetImageSourceValue("IMG_NotConnect_Android");
                    IMGTarget = GetImageSourceValue("IMG_Windows");
                    SourceConnectTip = GetResourceValue("DoubleConnect_Android_Tip");
                    TargetConnected = true;
                    // The target tip shows the machine name underlined, and the target info line
                    // shows the export path read from configuration.
                    TargetTextDecoration = TextDecorations.Underline;
                    TargetConnectTip = Environment.MachineName;
                    SetExportPath(ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Setting, CSecondNodeKey.ExportFile));
                    break;

                case EnumTransferType.ToAndroid:
                    IMGSource = GetImageSourceValue("IMG_NotConnect_Android");
                    IMGTarget = GetImageSourceValue("IMG_NotConnect_Android");
                    SourceConnectTip = GetResourceValue("DoubleConnect_Android_Tip");
                    TargetConnectTip = GetResourceValue("DoubleConnect_Android_Tip");
                    // The switch button is offered only where both sides can be Android devices.
                    IsShowSwitch = true;
                    break;

                case EnumTransferType.ToIphone:
                case EnumTransferType.Bidirectional:
                    if (TransferType == EnumTransferType.ToIphone)
                    {
                        IMGSource = GetImageSourceValue("IMG_NotConnect_iOS");
                        IMGTarget = GetImageSourceValue("IMG_NotConnect_Android");
                        SourceConnectTip = GetResourceValue("DoubleConnect_iOS_Tip");
                        TargetConnectTip = GetResourceValue("DoubleConnect_Android_Tip");
                    }
                    else
                    {
                        SourceConnectTip = GetResourceValue("DoubleConnect_Unkown_Tip");
                        IMGSource = GetImageSourceValue("IMG_Unkown");
                        IMGTarget = GetImageSourceValue("IMG_NotConnect_Android");
                        TargetConnectTip = GetResourceValue("DoubleConnect_Android_Tip");
                        IsShowSwitch = true;
                    }
                    // The source list was just emptied, so an Apple device that is already
                    // attached is added back through the same handler used for a new connection.
                    var iphone = AppleDeviceManager.Instance.GetAppleDevice(string.Empty);
                    if (iphone != null)
                    {
                        Applemanager_EDeviceConnected(iphone);
                    }
                    break;

                default:
                    break;
            }
        }



        /// <summary>
        /// Detaches every handler attached in OnNavigatedTo so that a hidden view no longer reacts
        /// to device events.
        /// </summary>
        public override void OnNavigatedFrom(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            UnRegistEvent();
        }

        #endregion

        #region Android

        /// <summary>
        /// Attaches the Android handlers, then builds the lists once when devices are already
        /// attached, because no connect event will arrive for them.
        /// </summary>
        private void AndroidRegistEvent()
        {
            var androidconnect = AndroidConnect.Instance;
            androidconnect.DeviceConnectingEvent += Connection_DeviceConnectingEvent;
            androidconnect.DeviceConnectedEvent += Connection_DeviceConnectedEvent;
            androidconnect.DeviceDisconnectedEvent += Connection_DeviceDisconnectedEvent;
            androidconnect.DeviceConnectFailedEvent += Connection_DeviceConnectFailedEvent;
            androidconnect.CloseSecureFolderEvent += Connection_CloseSecureFolderEvent;
            Alldevice = AndroidDeviceTool.Instance.GetAllAdbDevice();
            if (Alldevice.Count != 0)
            {
                SetAllDevices();
            }
        }

        /// <summary>
        /// The dialog result is returned to AndroidConnect as the answer to the request.
        /// </summary>
        private bool Connection_CloseSecureFolderEvent(AdbDevice arg)
        {
            return OpenDialogWindow(DialogWindowName.Dialog_CloseSecureFolder, "", true);
        }

        /// <summary>
        /// Each case closes its own dialog before reopening it, so at most one copy is shown. The
        /// result is true only when the shown dialog returned true. StartupAppFailed always returns
        /// false.
        /// </summary>
        private bool Connection_DeviceConnectFailedEvent(ConnectErrorModel arg)
        {
            var result = false;
            switch (arg.connectErrorType)
            {
                case ConnectErrorType.USBUnauthorized:

                    DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.Dialog_UsbDevice);
                    // With internet access the brand-specific authorization guide is shown,
                    // passing the brand name in lower case; without it, the plain USB dialog is
                    // shown instead.
                    if (RegisterTools.GetInstence().VerifyInternetConnected())
                    {
                        DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.Dialog_AuthorizeDevice);
                        Prism.Services.Dialogs.DialogParameters parameters = new Prism.Services.Dialogs.DialogParameters();
                        parameters.Add("Brand", arg.brandType.ToString().ToLower());
                        result = OpenDialogWindow(DialogWindowName.Dialog_AuthorizeDevice, parameters, null);
                    }
                    else
                    {
                        result = OpenDialogWindow(DialogWindowName.Dialog_UsbDevice, "", true);
                    }
                    break;

                case ConnectErrorType.OpenUSBDebug:
                    DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.Dialog_UsbDebugging);
                    Prism.Services.Dialogs.DialogParameters debuggingParameters = new Prism.Services.Dialogs.DialogParameters();
                    debuggingParameters.Add("Brand", arg.brandType.ToString().ToLower());
                    result = OpenDialogWindow(DialogWindowName.Dialog_UsbDebugging, debuggingParameters, null);
                    break;

                case ConnectErrorType.StartupAppFailed:
                    OpenConfirmationWindow(GetResourceValue("Alert_Launch_Error_SubTitle"), Project.Enums.Control.ConfirmWindow.ConfirmWindowButtonType.Double, "", "", "");
                    break;

                case ConnectErrorType.Offline:
                    DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.Dialog_AndroidUnAvailable);
                    result = OpenDialogWindow(DialogWindowName.Dialog_AndroidUnAvailable, "", true);
                    break;

                case ConnectErrorType.InstallAPKAfterRefuse:
                    DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.Dialog_RemoteBlock);
                    result = OpenDialogWindow(DialogWindowName.Dialog_RemoteBlock, "", true);
                    break;

                default:
                    break;
            }
            return result;
        }

        private void Connection_DeviceDisconnectedEvent(AdbDevice obj)
        {
            // Devices with the VID "VID_05AC" are left to the Apple handlers, so their removal
            // does not trigger a rebuild of the Android lists.
            if (obj.VID == "VID_05AC")
            {
                return;
            }
            SetAllDevices();
        }
        private void Connection_DeviceConnectedEvent(AdbDevice obj)
        {
            // A successful connection makes the USB, remote-block and unavailable dialogs obsolete
            // before the lists are rebuilt.
            CloseOpenedWindow();
            SetAllDevices();
        }
        /// <summary>
        /// Before the device is ready, shows a "connecting" tip on the slot that the new device
        /// will fill. Devices with the VID "VID_05AC" are declined with false and no tip is
        /// changed; all others return true.
        /// </summary>
        private bool Connection_DeviceConnectingEvent(AdbDevice arg)
        {
            if (arg.VID == "VID_05AC")
            {
                return false;
            }
            switch (TransferType)
            {
                // Android devices fill only the target slot in these types, because the source
                // slot holds the iPhone.
                case EnumTransferType.ToIphone:
                case EnumTransferType.Bidirectional:
                    if (!TargetConnected)
                    {
                        TargetConnectTip = GetResourceValue("DoubleConnect_Connecting");
                    }
                    break;

                case EnumTransferType.ToAndroid:
                    // In Android-to-Android transfers the first device fills the source and the
                    // next one fills the target.
                    if (SourceConnected)
                    {
                        if (!TargetConnected)
                        {
                            TargetConnectTip = GetResourceValue("DoubleConnect_Connecting");
                        }
                    }
                    else if (!SourceConnected)
                    {
                        SourceConnectTip = GetResourceValue("DoubleConnect_Connecting");
                    }
                    break;

                case EnumTransferType.ToComputer:
                    if (!SourceConnected)
                    {
                        SourceConnectTip = GetResourceValue("DoubleConnect_Connecting");
                    }
                    break;
            }

            CloseOpenedWindow();

            return true;
        }

        /// <summary>
        /// Closes the dialogs that only make sense while no Android device is connected.
        /// </summary>
        private void CloseOpenedWindow()
        {
            DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.Dialog_UsbDevice);
            DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.Dialog_RemoteBlock);
            DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.Dialog_AndroidUnAvailable);
        }

        private void UnRegistEvent()
        {
            // Apple handlers are removed even for transfer types that never attached them.
            AppleConnection.ChangeHandleAppleConnectEvent(false);
            var androidconnect = AndroidConnect.Instance;
            androidconnect.DeviceConnectingEvent -= Connection_DeviceConnectingEvent;
            androidconnect.DeviceConnectedEvent -= Connection_DeviceConnectedEvent;
            androidconnect.DeviceDisconnectedEvent -= Connection_DeviceDisconnectedEvent;
            androidconnect.DeviceConnectFailedEvent -= Connection_DeviceConnectFailedEvent;
            androidconnect.CloseSecureFolderEvent -= Connection_CloseSecureFolderEvent;

            var appleConnection = AppleConnection.Instance;
            appleConnection.ETrustDevice -= AppleConnection_ETrustDevice;
            appleConnection.EInputPasscode -= AppleConnection_EInputPasscode;
            appleConnection.EInstallAppleDriverAsync -= AppleConnection_EInstallAppleDriver;
            appleConnection.EDFUModeDeviceChanged -= AppleConnection_EDFUModeDeviceChanged;
            appleConnection.ERecoveryModeDeviceChanged -= AppleConnection_ERecoveryModeDeviceChanged;

            var appleDeviceManager = AppleDeviceManager.Instance;
            appleDeviceManager.EDeviceConnected -= Applemanager_EDeviceConnected;
            appleDeviceManager.EDeviceDisconnected -= Applemanager_EDeviceDisconnected;
        }

        /// <summary>
        /// Rebuilds both device lists from the attached Android devices. Device models are built on
        /// the calling thread, and the rest runs on the UI thread: a full reset, then placement of
        /// the devices by count and transfer type, and finally restoring the earlier selection when
        /// there is a choice.
        /// </summary>
        private void SetAllDevices()
        {
            Alldevice = AndroidDeviceTool.Instance.GetAllAdbDevice();
            ObservableCollection<DeviceModel> Devices = new ObservableCollection<DeviceModel>();
            foreach (var item in Alldevice)
            {
                DeviceModel device = new DeviceModel();
                device.IsiPhone = false;
                device.DeviceName = item.DeviceInfo.deviceName;
                device.SerialNumber = item.SerialNumber;
                // Shows the free and total space of the first storage entry as "available/total",
                // each formatted by UnitTool.
                string size = UnitTool.GetFileSizeString(item.DeviceInfo.storageDataList.FirstOrDefault().available, 2) + "/" + UnitTool.GetFileSizeString(item.DeviceInfo.storageDataList.FirstOrDefault().totalSize, 2);
                // The info line is the Android version, a newline, and the size inserted into the
                // DoubleConnect_DeviceInfo resource format.
                device.DeviceInfo = $"Android {item.DeviceInfo.androidVersion}\n" + string.Format(GetResourceValue("DoubleConnect_DeviceInfo"), size);
                device.Model = item.DeviceInfo.deviceModel;
                Devices.Add(device);
            }
            FunctionInvoke.InvokeByMainThread(() =>
            {
                // The reset runs first, so each case below starts from empty lists; for iPhone
                // types it has already put back any connected iPhone.
                SetDefaultStatus();
                if (Devices.Count == 0)
                {
                    // No Android device: both lists become empty, which clears both connected
                    // flags through the setters.
                    if (SourceSelectedDevice == null)
                    {
                        SourceAllDevice = new ObservableCollection<DeviceModel>();
                    }
                    TargetAllDevice = new ObservableCollection<DeviceModel>();
                }
                else if (Devices.Count == 1)
                {
                    // A single Android device goes to the target when the source is reserved for
                    // an iPhone, and to the source otherwise, where it is selected at once.
                    switch (TransferType)
                    {
                        case EnumTransferType.ToIphone:
                        case EnumTransferType.Bidirectional:
                            TargetAllDevice = Devices;
                            TargetSelectedDevice = TargetAllDevice.FirstOrDefault();
                            break;

                        case EnumTransferType.ToAndroid:
                        case EnumTransferType.ToComputer:
                            SourceAllDevice = Devices;
                            SourceSelectedDevice = SourceAllDevice.FirstOrDefault();
                            // For ToComputer the target setter returns early, so this leaves the
                            // computer target untouched.
                            if (TargetAllDevice?.Count != 0)
                            {
                                TargetAllDevice = new ObservableCollection<DeviceModel>();
                            }
                            break;
                    }
                }
                else if (Devices.Count >= 2)
                {
                    // Two or more devices fill the list of each side that accepts Android devices.
                    // The user then picks the device from that list, because IsSourceMutiple or
                    // IsTargetMutiple is now true.
                    switch (TransferType)
                    {
                        case EnumTransferType.ToIphone:
                            TargetAllDevice = Devices;
                            break;

                        case EnumTransferType.ToComputer:
                            SourceAllDevice = Devices;
                            break;

                        case EnumTransferType.ToAndroid:
                            // Both properties share one collection instance, so a change made
                            // through one list also appears in the other.
                            SourceAllDevice = TargetAllDevice = Devices;
                            break;

                        case EnumTransferType.Bidirectional:
                            TargetAllDevice = Devices;
                            // When an iPhone is already in the source list, the Android devices
                            // are appended to it rather than replacing it.
                            if (SourceConnected)
                            {
                                SourceAllDevice.AddRange(Devices);
                            }
                            else
                            {
                                SourceAllDevice = Devices;
                            }
                            // Set directly because AddRange does not run the list setter that
                            // would otherwise compute this flag.
                            IsSourceMutiple = true;
                            break;
                    }
                    //set source
                    if (LastSourceDeviceNumber != null)
                    {
                        SourceSelectedDevice = SourceAllDevice.Where(o => o.SerialNumber == LastSourceDeviceNumber).FirstOrDefault();
                    }
                    // Falls back to the first entry when no earlier source is found or the
                    // selection belongs to an older list.
                    if (SourceSelectedDevice == null || !SourceAllDevice.Contains(SourceSelectedDevice))
                    {
                        SourceSelectedDevice = SourceAllDevice.FirstOrDefault();
                    }
                    if (TransferType != EnumTransferType.ToComputer)
                    {
                        // The target is restored by its own earlier serial if one is known;
                        // otherwise any device other than the earlier source is chosen, so both
                        // sides do not start on the same phone. For example, with no earlier
                        // target, an earlier source S and devices [S, T], the target becomes T.
                        if (LastTargetDeviceNumber != null)
                        {
                            TargetSelectedDevice = TargetAllDevice.Where(o => o.SerialNumber == LastTargetDeviceNumber).FirstOrDefault();
                        }
                        else if (LastSourceDeviceNumber != null)
                        {
                            TargetSelectedDevice = TargetAllDevice.Where(o => o.SerialNumber != LastSourceDeviceNumber).FirstOrDefault();
                        }
                        if (TargetSelectedDevice == null)
                        {
                            TargetSelectedDevice = TargetAllDevice.FirstOrDefault();
                        }
                    }
                }
            });
        }

        #endregion

        #region Iphone


        /// <summary>
        /// Enables Apple connection handling, attaches the Apple prompt and plug handlers, then
        /// starts listening for devices.
        /// </summary>
        private void iOSRegistEvent()
        {
            AppleConnection.ChangeHandleAppleConnectEvent(true);
            var appleConnection = AppleConnection.Instance;
            appleConnection.ETrustDevice += AppleConnection_ETrustDevice;
            appleConnection.EInputPasscode += AppleConnection_EInputPasscode;
            appleConnection.EInstallAppleDriverAsync += AppleConnection_EInstallAppleDriver;
            appleConnection.EDFUModeDeviceChanged += AppleConnection_EDFUModeDeviceChanged;
            appleConnection.ERecoveryModeDeviceChanged += AppleConnection_ERecoveryModeDeviceChanged;

            var appleDeviceManager = AppleDeviceManager.Instance;
            appleDeviceManager.EDeviceConnected += Applemanager_EDeviceConnected;
            appleDeviceManager.EDeviceDisconnected += Applemanager_EDeviceDisconnected;
            ListenAppleDevice();
        }

        private void ListenAppleDevice()
        {
            if (!_isAppleListened)
            {
                _isAppleListened = true;
                // The main window handle is read here on the calling thread because WPF window
                // objects belong to the UI thread; only the handle is passed to the worker.
                var window = Application.Current.MainWindow;
                var handle = new WindowInteropHelper(window).Handle;
                var listenThread = new Thread(() =>
                {
                    try
                    {
                        var connection = AppleConnection.Instance;
                        // Waits 300 ms before calling ConnectAppleDevice with the window handle.
                        Thread.Sleep(300);
                        connection.ConnectAppleDevice(handle);
                        // When a driver is still missing, the flag is cleared so that OnNoDevice
                        // can start the listener again later.
                        if (connection.IsNeedInstallDriver)
                        {
                            _isAppleListened = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceWarning($"listen apple device connect ex: {ex}");
                    }
                });
                listenThread.Name = "AppleDeviceLister";
                listenThread.Start();
            }
        }

        /// <summary>
        /// Both arguments are ignored. Confirming the recovery-mode alert opens the help page whose
        /// address is in the URL_RecoveryMode resource.
        /// </summary>
        private void AppleConnection_ERecoveryModeDeviceChanged(IntPtr arg1, bool arg2)
        {
            if (OpenConfirmationWindow(GetResourceValue("Alert_RecoveryMode_Title"), Project.Enums.Control.ConfirmWindow.ConfirmWindowButtonType.SingleGrayLink, "Button_HowtToExit", "", ""))
            {
                WebTool.OpenWebPage(GetResourceValue("URL_RecoveryMode"));
            }
        }

        /// <summary>
        /// Same pattern as recovery mode, using the DFU alert text and the URL_illegalMode page.
        /// </summary>
        private void AppleConnection_EDFUModeDeviceChanged(IntPtr arg1, bool arg2)
        {
            if (OpenConfirmationWindow(GetResourceValue("Alert_ExitDFUMode_Title"), Project.Enums.Control.ConfirmWindow.ConfirmWindowButtonType.SingleGrayLink, "Button_ViewGuide", "", ""))
            {
                WebTool.OpenWebPage(GetResourceValue("URL_illegalMode"));
            }
        }



        /// <summary>
        /// Removes every iPhone entry, not only the device passed in. In Bidirectional mode the
        /// Android entries stay in the source list and the first one that is not the current target
        /// becomes the source; the other modes clear the source list.
        /// </summary>
        private void Applemanager_EDeviceDisconnected(Service.Apple.AppleDevice obj)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                if (TransferType == EnumTransferType.Bidirectional)
                {
                    SourceAllDevice = new ObservableCollection<DeviceModel>(SourceAllDevice.Where(o => o.IsiPhone == false).ToList());
                    SourceSelectedDevice = SourceAllDevice.Where(o => o != TargetSelectedDevice).FirstOrDefault();
                }
                else
                {
                    SourceAllDevice = new ObservableCollection<DeviceModel>();
                }
                // When Android devices still fill the source, the placeholder image and tip below
                // are not shown.
                if (SourceConnected)
                {
                    return;
                }
                if (TransferType == EnumTransferType.Bidirectional)
                {
                    IMGSource = GetImageSourceValue("IMG_Unkown");
                    SourceConnectTip = GetResourceValue("DoubleConnect_Unkown_Tip");
                }
                else
                {
                    IMGSource = GetImageSourceValue("IMG_NotConnect_iOS");
                    SourceConnectTip = GetResourceValue("DoubleConnect_iOS_Tip");
                }
            });
        }

        /// <summary>
        /// Converts the connected iPhone into a source entry and selects it. This handler is also
        /// called directly from SetDefaultStatus for an iPhone that is already attached.
        /// </summary>
        private void Applemanager_EDeviceConnected(AppleDevice iPhone)
        {
            DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.Dialog_AppleUnAvailable);
            DeviceModel device = new DeviceModel();
            device.DeviceName = iPhone.DeviceInfo.DeviceName;
            device.SerialNumber = iPhone.DeviceInfo.SerialNumber;
            device.Model = iPhone.DeviceInfo.ProType;
            device.IsiPhone = true;
            // Free space is formatted by UnitTool; total capacity is divided by 1000 three times,
            // so 64,000,000,000 bytes show as 64 in the IMB_Size_GB format.
            var size = UnitTool.GetFileSizeString(iPhone.DeviceInfo.TotalDataAvailable, 2) + "/" + string.Format(GetResourceValue("IMB_Size_GB"), (iPhone.DeviceInfo.TotalDiskCapacity / 1000 / 1000 / 1000) + " ");
            device.DeviceInfo = $"iOS {iPhone.DeviceInfo.Version}\n" + string.Format(GetResourceValue("DoubleConnect_DeviceInfo"), size);
            FunctionInvoke.InvokeByMainThread(() =>
            {
                // Add bypasses the list setter, but selecting the last entry, which is the new
                // iPhone, sets SourceConnected through SetSourceDevice.
                SourceAllDevice.Add(device);
                SourceSelectedDevice = SourceAllDevice.LastOrDefault();

                // The target side only ever holds Android devices, so any iPhone entry is filtered
                // out; the setter then recomputes TargetConnected.
                TargetAllDevice = new ObservableCollection<DeviceModel>(TargetAllDevice.Where(o => o.IsiPhone == false).ToList());
            });
        }

        /// <summary>
        /// Raised when the Apple component cannot start; confirming opens the download page named
        /// by the URL_iTuens resource.
        /// </summary>
        private void AppleConnection_EInstallAppleDriver()
        {
            if (OpenConfirmationWindow(GetResourceValue("Error_InitComponment"),
            Project.Enums.Control.ConfirmWindow.ConfirmWindowButtonType.SingleGrayLink,
            "Button_InstallNow", "", ""))
            {
                WebTool.OpenWebPage(GetResourceValue("URL_iTuens"));
            }
        }

        /// <summary>
        /// Both prompt handlers ignore the argument and return the dialog result to
        /// AppleConnection.
        /// </summary>
        private bool AppleConnection_EInputPasscode(string arg)
        {
            return OpenDialogWindow(DialogWindowName.Dialog_InputPasscode, "", true);
        }

        private bool AppleConnection_ETrustDevice(string arg)
        {
            return OpenDialogWindow(DialogWindowName.Dialog_TrustPhone, "", true);
        }

        #endregion

        #region Event

        /// <summary>
        /// Copies the chosen device into the source panel: its image by platform, its name as the
        /// tip, and its info text. A null device only clears the connected flag.
        /// </summary>
        private void SetSourceDevice(DeviceModel device)
        {
            if (device == null)
            {
                SourceConnected = false;
                return;
            }
            SourceConnected = true;
            SourceDeviceSerialNumber = device.SerialNumber;
            IMGSource = device.IsiPhone ? GetImageSourceValue("IMG_Connect_iOS") : GetImageSourceValue("IMG_Connect_Android");
            SourceConnectTip = device.DeviceName;
            SourceDeviceInfo = device.DeviceInfo;
        }

        /// <summary>
        /// The target image is always the Android one, since only Android devices are placed in the
        /// target list.
        /// </summary>
        private void SetTargetDevice(DeviceModel device)
        {
            if (device == null)
            {
                TargetConnected = false;
                return;
            }
            TargetConnected = true;
            TargetDeviceSerialNumber = device.SerialNumber;
            IMGTarget = GetImageSourceValue("IMG_Connect_Android");
            TargetConnectTip = device.DeviceName;
            TargetDeviceInfo = device.DeviceInfo;
        }

        /// <summary>
        /// Set during a swap so that the nested selection change made by OnChanged does not start a
        /// second swap.
        /// </summary>
        public bool ChangeDeviceLock { get; set; } = false;

        /// <summary>
        /// forward true means the source was changed, so the target moves to another device; false
        /// moves the source. Every call starts the timer named "ChangeDeviceLock", whose callback
        /// releases the lock.
        /// </summary>
        private void OnChanged(bool forward, DeviceModel device)
        {
            TimerCenter.Instance.StartTimer("ChangeDeviceLock", 1, OnTimeCallBack);
            if (!ChangeDeviceLock)
            {
                ChangeDeviceLock = true;
                if (forward)
                {
                    TargetSelectedDevice = TargetAllDevice.Where(o => o != device).FirstOrDefault();
                }
                else
                {
                    SourceSelectedDevice = SourceAllDevice.Where(o => o != device).FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Releases the swap lock and stops the timer, so the next user selection can swap again.
        /// </summary>
        private void OnTimeCallBack(object sender, EventArgs e)
        {
            ChangeDeviceLock = false;
            TimerCenter.Instance.StopTimer("ChangeDeviceLock");
        }

        /// <summary>
        /// Opens help for an empty slot. For an iOS source it first retries the Apple listener when
        /// a driver was missing, then opens the Apple help dialog; Android slots open the Android
        /// assistant dialog.
        /// </summary>
        private void OnNoDevice(String type)
        {
            if (type == "Source")
            {
                switch (TransferType)
                {
                    case EnumTransferType.ToIphone:
                        if (AppleConnection.Instance.IsNeedInstallDriver)
                        {
                            ListenAppleDevice();
                        }
                        OpenDialogWindow(DialogWindowName.Dialog_AppleUnAvailable, "", true);
                        break;

                    case EnumTransferType.ToAndroid:
                    case EnumTransferType.ToComputer:
                        OpenDialogWindow(DialogWindowName.Dialog_AndroidAssistant, "", true);
                        break;

                    case EnumTransferType.Bidirectional:
                    default:
                        OpenDialogWindow(DialogWindowName.Dialog_DeviceUnAvailable, "", true);
                        break;
                }
            }
            else if (type == "Target")
            {
                OpenDialogWindow(DialogWindowName.Dialog_AndroidAssistant, "", true);
            }
        }

        private void OnExport()
        {
            // Choosing an export folder is only meaningful when the target is this computer.
            if (TransferType != EnumTransferType.ToComputer)
            {
                return;
            }
            // The action is recorded before the dialog opens, so it is counted even when the user
            // cancels.
            TracingUserAction.Instance.SubmitAction(EventCategory.ToComputerPayAndExport, EventAction.Submit_PayAndExport_ChangeFolder, "", null, false);
            string path = ChooseDialogTool.OpenSelectFolderDialog("");
            // A cancelled dialog returns no path; the current folder is then kept and the
            // configuration is not written.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            SetExportPath(path);
            // Saves the folder so that SetDefaultStatus shows it again next time.
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.ExportFile, path, true);
        }

        /// <summary>
        /// Swaps the two selections through the setters. With source A and target B, setting the
        /// target to A triggers OnChanged, which moves the source to another entry (B in a two-item
        /// list). Assigning the saved B then completes the swap, giving source B and target A.
        /// </summary>
        private void OnSwitch()
        {
            var t = TargetSelectedDevice;
            TargetSelectedDevice = SourceSelectedDevice;
            SourceSelectedDevice = t;
        }

        private void SetExportPath(string path)
        {
            ExportPath = path;
            // In ToComputer mode the target info line shows the export folder inside the
            // DoubleConnect_ExportPath format.
            TargetDeviceInfo = string.Format(GetResourceValue("DoubleConnect_ExportPath"), ExportPath);
        }

        #endregion
    }
}
