/*
 * Drives the guide page that shows which Android device is connected, with its name, Android
 * version and storage summary, and starts the next step. OnNavigatedTo picks the current device
 * and subscribes to AndroidConnect connect/disconnect events, and OnNavigatedFrom removes those
 * subscriptions. When AllowsMutiple is true, the Alldevice list and SelectedDevice feed a combo
 * box, and selecting a device replaces _currentDevice and refreshes the text. Disconnect handling
 * either reselects another device in the list or hands off to the subclass through
 * OnDeviceDisconnect. Subclasses supply the start action (OnCommandNext) and the single-device
 * disconnect behaviour.
 */
using Prism.Commands;
using Prism.Regions;
using Project.AndroidData.Connect;
using Utilities;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Utilities.UnitConversion;
using Utilities.WPF.UI;
using Core.Tracing;
using Core.Tracing.Enum;
using Service.Android.Connection;
using Service.Android.Device;
using System.Linq;
using System.Windows.Media;
using System.Collections.ObjectModel;
using Prism.Events;
using Project.Events.FunctionButton;
using Project.Enums.Control;

namespace Module.Base.ViewModel.CommonControl.Guide
{
    /// <summary>
    /// description: connected single device
    /// </summary>
    public abstract class DeviceConnectedViewModel : GuideViewModelBase
    {
        /// <summary>
        /// The device that SetDeviceInfo, the disconnect handler and OnCommandNextClick all work
        /// on; OnNavigatedTo, the SelectedDevice setter and CheckIsConnectedSignleAdbDevice assign
        /// it.
        /// </summary>
        protected AdbDevice _currentDevice;

        /// <summary>
        /// device image
        /// </summary>
        private ImageSource _deviceImg;

        /// <summary>
        /// doing process title
        /// </summary>
        private string _connectTitle;

        /// <summary>
        /// start button content
        /// </summary>
        private string contentNext;

        /// <summary>
        /// device info
        /// </summary>
        private string _deviceInfo;

        /// <summary>
        /// device connect status
        /// </summary>
        private bool _IsConnect;

        /// <summary>
        /// device infos for combo box
        /// </summary>
        private ObservableCollection<AdbDevice> _alldevice;

        /// <summary>
        /// device info for combobox
        /// </summary>
        private AdbDevice _selectedDevice;

        /// <summary>
        /// combobox open status
        /// </summary>
        private bool _isDropDownOpen;

        //show combobox or not
        private bool _isMutipleDevice;

        #region Propertise
        /// <summary>
        /// device image
        /// </summary>
        public ImageSource DeviceImg
        {
            get { return _deviceImg; }
            set { SetProperty(ref _deviceImg, value); }
        }

        /// <summary>
        /// doing process title
        /// </summary>
        public string ConnectTitle
        {
            get { return _connectTitle; }
            set { SetProperty(ref _connectTitle, value); }
        }

        /// <summary>
        /// start button content
        /// </summary>
        public string ContentNext
        {
            get { return contentNext; }
            set
            {
                SetProperty(ref contentNext, value);
            }
        }

        /// <summary>
        /// device info
        /// </summary>
        public string DeviceInfo
        {
            get { return _deviceInfo; }
            set { SetProperty(ref _deviceInfo, value); }
        }

        /// <summary>
        /// device connect status
        /// </summary>
        public bool IsConnect
        {
            get { return _IsConnect; }
            set { SetProperty(ref _IsConnect, value); }
        }

        /// <summary>
        /// device infos for combo box
        /// </summary>
        public ObservableCollection<AdbDevice> Alldevice
        {
            get
            {
                // Recomputes the combo box visibility on every read, so it follows the list's
                // count even after items are removed in place; a null list gives false.
                IsMutipleDevice = _alldevice?.Count > 1;
                return _alldevice;
            }
            set
            {
                // For example, two devices give true and show the combo box, while one device
                // gives false and hides it.
                IsMutipleDevice = value.Count > 1;
                SetProperty(ref _alldevice, value);
            }
        }

        /// <summary>
        /// device info for combobox
        /// </summary>
        public AdbDevice SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                // A null selection, such as FirstOrDefault on an emptied list, is ignored, so the
                // previous selection and _currentDevice stay as they were.
                if (value == null)
                {
                    return;
                }
                // Must be assigned before SetDeviceInfo, because SetDeviceInfo reads
                // _currentDevice rather than the new value.
                _currentDevice = value;
                // Only selections made while the drop-down is open are tracked, so selections set
                // in code while it is closed send no tracking action.
                if (IsDropDownOpen)
                {
                    TracingUserAction.Instance.SubmitAction(EventCategory.UI, EventAction.SelectDevice, "1");
                }
                SetDeviceInfo();
                SetProperty(ref _selectedDevice, value);
            }
        }

        /// <summary>
        /// combobox open status
        /// </summary>
        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set { SetProperty(ref _isDropDownOpen, value); }
        }

        //show combobox or not
        public bool IsMutipleDevice
        {
            get { return _isMutipleDevice; }
            set { SetProperty(ref _isMutipleDevice, value); }
        }

        /// <summary>
        /// Enables the device list and combo box handling; OnNavigatedTo sets it to true for the
        /// WhatsApp and WhatsApp Business navigations.
        /// </summary>
        public bool AllowsMutiple { get; set; }
        #endregion

        #region Commands

        /// <summary>
        /// Bound to OnCommandNextClick, which performs the device check before the abstract
        /// OnCommandNext runs.
        /// </summary>
        public DelegateCommand CommandStart { get; }

        /// <summary>
        /// Right button logic
        /// </summary>
        public abstract void OnCommandNext();

        /// <summary>
        /// on device disconnect event
        /// </summary>
        /// <param name="device"></param>
        public abstract void OnDeviceDisconnect(AdbDevice device);
        #endregion



        #region Function
        /// <summary>
        /// construction func
        /// </summary>
        public DeviceConnectedViewModel()
        {
            //add commands
            CommandStart = new DelegateCommand(OnCommandNextClick);
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Undoes the subscriptions made in OnNavigatedTo, so the handlers do not run while the
            // page is inactive and are not added twice on the next visit.
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
            AndroidConnect.Instance.DeviceConnectedEvent -= Instance_DeviceConnectedEvent;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Sets a default device first; in multi-device mode the SelectedDevice assignment
            // below replaces it with the last listed device.
            _currentDevice = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber("");
            if (CurrentNavigationName == NavigationName.WhatsApp || CurrentNavigationName == NavigationName.WhatsAppBusiness)
            {
                AllowsMutiple = true;
            }
            if (AllowsMutiple)
            {
                Alldevice = AndroidDeviceTool.Instance.GetAllAdbDevice();
                SelectedDevice = Alldevice.LastOrDefault();
            }
            AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;
            AndroidConnect.Instance.DeviceConnectedEvent += Instance_DeviceConnectedEvent;
            ContentNext = GetResourceValue("Button_Start");
            // Runs again after any selection so the title and info also reflect the default device
            // in single-device mode.
            SetDeviceInfo();
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
        }

        private void Instance_DeviceConnectedEvent(AdbDevice obj)
        {
            if (AllowsMutiple)
            {
                // In multi-device mode a newly connected device only refreshes the list, and the
                // current selection is left alone.
                Alldevice = AndroidDeviceTool.Instance.GetAllAdbDevice();
            }
        }

        private void SetDeviceInfo()
        {
            // Only the storage entry whose kind is "SDCARD" is used; when there is none, the
            // method returns and the title and info keep their previous text.
            var storageData = _currentDevice.DeviceInfo.storageDataList?.FirstOrDefault(t => t.storageKind == "SDCARD");
            if (storageData == null)
            {
                return;
            }

            UnitType unitType = UnitType.GB;
            ConnectTitle = GetResourceValue("Guide_AndroidConnected_Title").Format(_currentDevice.DeviceInfo?.deviceName);
            // GetStorageStandard receives unitType by ref starting at GB and may change it, so the
            // unit printed after the number is the one it settles on.
            string totalSize = string.Format("{0} {1}", UnitTool.GetStorageStandard(storageData.totalSize, ref unitType), unitType);
            // This value is total minus available, i.e. the used amount; for example, total 64 and
            // available 20 in the same unit give 44.
            string availableSize = UnitTool.GetFileSizeString(storageData.totalSize - storageData.available);
            DeviceInfo = GetResourceValue("Guide_AndroidConnected_Info").Format(_currentDevice.DeviceInfo?.androidVersion, availableSize, totalSize);
        }

        private void Instance_DeviceDisconnectedEvent(AdbDevice obj)
        {
            // Serial numbers are compared ignoring case, and only a match with the current device
            // counts as losing it.
            if (obj != null && obj.SerialNumber?.EqualsIgnoreCase(_currentDevice.SerialNumber) == true)
            {
                if (AllowsMutiple)
                {
                    // The list is bound to the UI, so removing from it and reselecting are done on
                    // the main thread.
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        //remove current device, reset selecterd item, change title and info
                        Alldevice.Remove(_currentDevice);
                        // Selects the first remaining device, which updates _currentDevice and the
                        // text through the setter; if the list is now empty, the setter ignores
                        // the null.
                        SelectedDevice = Alldevice.FirstOrDefault();
                    });
                    return;
                }

                OnDeviceDisconnect(obj);
                return;
            }

            // Any other device leaving only refreshes the list, in both modes.
            Alldevice = AndroidDeviceTool.Instance.GetAllAdbDevice();
        }

        public void OnCommandNextClick()
        {
            if (_currentDevice != null)
            {
                // Disables the function buttons before the subclass action runs.
                this.GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(false);
                if (IsMutipleDevice)
                {
                    // The tracking label carries the number of listed devices when more than one
                    // is shown.
                    TracingUserAction.Instance.SubmitAction(EventCategory.UI, EventAction.Click, $"Quality: {Alldevice.Count}");
                }
                OnCommandNext();
            }
            else
            {
                WriteWarning($"device <{_currentDevice?.DeviceInfo.deviceName}> is not available while click next");
                // With no current device, the subclass disconnect handling runs with a null
                // device.
                OnDeviceDisconnect(_currentDevice);
            }
        }

        protected override bool CheckIsConnectedSignleAdbDevice()
        {
            bool ret = base.CheckIsConnectedSignleAdbDevice();
            if (ret)
            {
                // Refreshes the current device only when the base check confirms a single
                // connected device.
                _currentDevice = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber("");
            }

            return ret;
        }
        #endregion
    }
}
