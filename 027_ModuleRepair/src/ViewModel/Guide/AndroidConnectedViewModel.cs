/*
 * Reads the PDA version of the attached phone, shows it, and on CommandStart asks ISamsungService
 * whether that version is available before moving to a download page. OnNavigatedTo fills
 * _samsungRomModel in one of two ways: it reads it from a connected adb device on a worker thread,
 * or it reuses the model already on RepairModuleParameter for a USB device. OnCommandNext then
 * reads that model and writes results back into RepairModuleParameter, which is how the next page
 * receives them. A USB-disconnect handler is attached on each arrival and detached on leaving, so
 * it only acts while this page is shown.
 */
using Core.Samsung.Interface;
using Core.Samsung.Model;
using Core.Tracing.Enum;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.View.CommonControl;
using Module.Base.View.CommonControl.Guide;
using Module.Base.ViewModel;
using Module.Base.ViewModel.Module;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.Repair.Model;
using Prism.Commands;
using Prism.Regions;
using Project.AndroidData;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Service.Android;
using Service.Android.Connection;
using Service.Android.Rom;
using Service.Android.Rom.Model;
using System;
using Utilities.AppTool;
using Utilities.ThreadInvoke;


namespace Module.Repair.ViewModel.Guide
{
    /// <summary>
    /// Holds the ROM model between navigation and the Next command, and the busy flag and version
    /// text that the view binds to.
    /// </summary>
    public class AndroidConnectedViewModel : ModuleBase
    {
        /// <summary>
        /// Backing field for the bound version text; it receives _samsungRomModel.PDAVersion and is
        /// read back as the PDA sent for checking.
        /// </summary>
        private string androidSystemVersion;
        public string AndroidSystemVersion
        {
            get { return androidSystemVersion; }
            set { SetProperty(ref androidSystemVersion, value); }
        }

        /// <summary>
        /// Null until OnNavigatedTo fills it; OnCommandNext does nothing past setting IsLoading
        /// while it is null.
        /// </summary>
        private SamRomModel _samsungRomModel;

        private Core.Samsung.Interface.ISamsungService _samsungService;

        public AndroidConnectedViewModel(Core.Samsung.Interface.ISamsungService samsungService)
        {
            _samsungService = samsungService;
            // The command has no CanExecute, so it can run before the ROM read finishes; the null
            // check in OnCommandNext covers that case.
            CommandStart = new DelegateCommand(OnCommandNext);
        }

        /// <summary>
        /// Runs on a worker thread. A RomInfo carrying only the PDA is passed by ref together with
        /// an empty webExistRomInfo, and the service fills them in. On success the service's values
        /// go to the regular download page; on failure the web download page gets either the web
        /// candidate or the device's own values.
        /// </summary>
        public void OnCommandNext()
        {
            FunctionInvoke.InvokeByThread(() =>
            {
                IsLoading = true;
                if (_samsungRomModel != null)
                {
                    Core.Samsung.Model.RomInfo romInfo = new Core.Samsung.Model.RomInfo();
                    romInfo.PDA = AndroidSystemVersion;
                    Core.Samsung.Model.RomInfo webExistRomInfo = new  Core.Samsung.Model.RomInfo();
                    // Both RomInfo objects are passed by ref, so any values the service sets or
                    // replaces are what the branches below read.
                    if (_samsungService.CheckVersionAvailable(_samsungRomModel.Region, ref romInfo, ref webExistRomInfo))
                    {
                            // Overwrites the device-read fields, Region included, with the
                            // service's answer, so the download page uses the checked values and
                            // not the raw device ones.
                            _samsungRomModel.Model = romInfo.Model;
                            _samsungRomModel.CSCVersion = romInfo.CSC;
                            _samsungRomModel.PDAVersion = romInfo.PDA;
                            _samsungRomModel.MODEMVersion = romInfo.ModemCP;
                            _samsungRomModel.Region = romInfo.Region;
                            (ModuleParameter as RepairModuleParameter).SamRomModel = _samsungRomModel;
                            (ModuleParameter as RepairModuleParameter).IsRetry = false;
                            RequestNavigate("Repair_MainView", NavigationName.RepairDownloadAndroidRom);
                    }
                    else
                    {
                        FunctionInvoke.InvokeByMainThread(()=> 
                        {
                            // An empty PDA on webExistRomInfo means the service found no web
                            // candidate, so the device's own model, region and version fill
                            // WebSamRomModel instead.
                            if (string.IsNullOrEmpty(webExistRomInfo.PDA))
                            {
                                IsLoading = false;
                                (ModuleParameter as RepairModuleParameter).WebSamRomModel = new SamRomModel();
                                (ModuleParameter as RepairModuleParameter).WebSamRomModel.PDAVersion = _samsungRomModel.PDAVersion;
                                (ModuleParameter as RepairModuleParameter).WebSamRomModel.CSCVersion = _samsungRomModel.CSCVersion;
                                (ModuleParameter as RepairModuleParameter).WebSamRomModel.MODEMVersion = _samsungRomModel.MODEMVersion;
                                (ModuleParameter as RepairModuleParameter).WebSamRomModel.Region = _samsungRomModel.Region;
                                (ModuleParameter as RepairModuleParameter).WebSamRomModel.Model = _samsungRomModel.Model;
                                RequestNavigate("Repair_MainView", NavigationName.RepairWebDownloadAndroidRom);
                            }
                            else
                            {
                                (ModuleParameter as RepairModuleParameter).WebSamRomModel = new SamRomModel();
                                (ModuleParameter as RepairModuleParameter).WebSamRomModel.PDAVersion = webExistRomInfo.PDA;
                                (ModuleParameter as RepairModuleParameter).WebSamRomModel.CSCVersion = webExistRomInfo.CSC;
                                (ModuleParameter as RepairModuleParameter).WebSamRomModel.MODEMVersion = webExistRomInfo.ModemCP;
                                (ModuleParameter as RepairModuleParameter).WebSamRomModel.Region = webExistRomInfo.Region;
                                (ModuleParameter as RepairModuleParameter).WebSamRomModel.Model = webExistRomInfo.Model;
                                RequestNavigate("Repair_MainView", NavigationName.RepairWebDownloadAndroidRom);
                            }
                        });
                    }
                }
            });

 

        }

        /// <summary>
        /// Resets the busy state and enables back and home. It picks the ROM source in order: a
        /// connected adb device, then a USB device with a stored model, otherwise a return home. It
        /// then arms disconnect handling.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            IsLoading = false;
            base.OnNavigatedTo(navigationContext);
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            AdbDevice currentDevice = (ModuleParameter as RepairModuleParameter).adbDevice;
            // Only an adb device whose Status is Connected is read; a listed but unconnected
            // device falls through to the USB check.
            if (currentDevice != null && currentDevice.Status == DeviceStatus.Connected)
            {
                IsLoading = true;
                FunctionInvoke.InvokeByThread(() =>
                {
                    // The read uses the adb serial number and runs off the UI thread; the lambdas
                    // after it are the error and completion callbacks.
                    GetRomInfo getRomInfo = new GetRomInfo(currentDevice.SerialNumber);
                    _samsungRomModel = getRomInfo.GetSamsungRomModel();
                }, "Get_MTP_RomInfo", (errorEvent) => { }, (result) =>
                {
                    // Bound properties are updated on the main thread, because the completion
                    // callback may arrive on the worker.
                    Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
                    {
                     IsLoading = false;
                     AndroidSystemVersion = _samsungRomModel.PDAVersion;

                        // An empty PDA means the read gave nothing usable, so the page returns
                        // home instead of offering Next.
                        if(string.IsNullOrEmpty(_samsungRomModel.PDAVersion))
                    {
                        OnGoBackEvent();
                    }
                    });
                });

            }
            else if((ModuleParameter as RepairModuleParameter).usbDevice!=null)
            {
                // Reuses the SamRomModel already on RepairModuleParameter instead of reading the
                // device again.
                _samsungRomModel = (ModuleParameter as RepairModuleParameter).SamRomModel;
                AndroidSystemVersion = _samsungRomModel.PDAVersion;
            }
            else
            {
                OnGoBackEvent();
            }
           
            // Cleared on every arrival so the disconnect handler can send the user home once per
            // visit.
            jumpBack = false;
            // This is paired with the removal in OnNavigatedFrom; without that removal, repeated
            // visits would stack handlers and each disconnect would run several of them.
            AndroidConnect.Instance.UsbDeviceDisconnectedEvent += Instance_UsbDeviceDisconnectedEvent;
        }
        private bool jumpBack;
        /// <summary>
        /// Reacts only to devices whose brand, upper-cased, equals the literal, so matching ignores
        /// case and an empty brand is skipped. The first match sets jumpBack and goes home, and
        /// later disconnects during the same visit are ignored.
        /// </summary>
        private void Instance_UsbDeviceDisconnectedEvent(UsbDevice usbDevice)
        {
            if (!string.IsNullOrEmpty(usbDevice.Brand) && usbDevice.Brand.ToUpper() == "SAMSUNG" && !jumpBack)
            {
                jumpBack = true;
                OnGoBackEvent();
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Detaches the handler so a page that is no longer shown stops navigating on
            // disconnects.
            AndroidConnect.Instance.UsbDeviceDisconnectedEvent -= Instance_UsbDeviceDisconnectedEvent;
        }
        public override void OnGoBackEvent()
        {
            RequestNavigate("Repair_MainView", NavigationName.RepairHome);
        }
        /// <summary>
        /// Backing field of the busy flag; it is true while the device is read or the version is
        /// checked.
        /// </summary>
        private bool isLoading;

        public bool IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }
        public DelegateCommand CommandStart { get; }
    }
}
