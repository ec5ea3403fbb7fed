/*
 * Runs the repair home page, whose Next command decides how a Samsung device is repaired from what
 * is connected. A Samsung device over ADB is stored and sent to the Android repair page. A Samsung
 * device seen only over USB gets its driver installed and its ROM model read over MTP on a worker
 * thread, then goes either to the Android repair page or to the recovery guide. A non-Samsung
 * device gets an error message. With nothing connected, a dialog opens and the flow continues to
 * the recovery guide. Visiting the page sets up the navigation bar and turns on Samsung driver
 * checking.
 */
namespace Module.Repair.ViewModel
{
    using Base.Model.Parameter;
    using Base.ViewModel.Module;
    using Core.AndroidConnect.New;
    using Core.Tracing.Enum;
    using Module.Repair.Model;
    using Prism.Commands;
    using Prism.Mvvm;
    using Prism.Regions;
    using Project.AndroidData.Connect;
    using Project.Enums.Control;
    using Service.Android.Connection;
    using Service.Android.Rom;
    using Service.Android.Rom.Model;
    using System;
    using Utilities;
    using Utilities.ThreadInvoke;

    public class RepairHomeViewModel : ModuleBase
    {
        /// <summary>
        /// Written on the worker thread and read on the main thread after the worker finishes.
        /// </summary>
        private SamRomModel samRomModel;
        private bool isLoading;

        public RepairHomeViewModel()
        {
            this.CommandNext = new DelegateCommand(new Action(this.OnCommandNext));
        }

        private void OnCommandNext()
        {
            RepairModuleParameter moduleParameter = base.ModuleParameter as RepairModuleParameter;
            // Cleared on every press so that a device from an earlier attempt is not left behind
            // when this attempt takes the USB or guide route.
            moduleParameter.adbDevice = null;
            moduleParameter.SubmitAction(EventAction.EA_Repair_StartRepairClick1, TrackingLableType.By, new object[] { "Click" });
            // The connection cases are tried in order: Samsung over ADB, Samsung over USB only, a
            // non-Samsung device, then no device at all.
            if (AndroidConnect.Instance.IsHasSamsungDevice)
            {
                // If the base check fails, the method stops without storing a device or
                // navigating.
                if (!base.CheckIsConnectedSignleAdbDevice())
                {
                    return;
                }
                moduleParameter.adbDevice = AndroidConnect.Instance.GetSamsungDevice;
                base.RequestNavigate("Repair_MainView", NavigationName.RepairAndroid);
            }
            else
            {
                if (AndroidConnect.Instance.IsHasUsbSamsungDevice)
                {
                    // The loading state is set on the main thread before the worker starts. It is
                    // cleared only in the completion callback.
                    this.IsLoading = true;
                    FunctionInvoke.InvokeByThread(delegate
                    {
                        UsbDevice samsungUsbDevice = AndroidConnect.Instance.GetSamsungUsbDevice;
                        // The driver is installed for the device's VID and PID before the ROM
                        // model is read.
                        DeviceConnection.Instance.InstallSamsungDriver(samsungUsbDevice.VID, samsungUsbDevice.PID);
                        this.samRomModel = new GetMTPRomInfo().GetSamsungRomModel();
                    }, "Get_MTP_RomInfo", delegate (string errorEvent)
                    {
                    }, delegate (bool result)
                    {
                        // The completion callback switches to the main thread because it changes a
                        // bound property and navigates.
                        FunctionInvoke.InvokeByMainThread(delegate
                        {
                            this.IsLoading = false;
                            // A null model means the ROM info could not be read, and the user is
                            // sent to the recovery-mode guide instead, to read the version there.
                            if (this.samRomModel != null)
                            {
                                // In this route the USB device, not an ADB device, is stored
                                // together with the ROM model read over MTP.
                                moduleParameter.usbDevice = Service.Android.Connection.AndroidConnect.Instance.GetSamsungUsbDevice;
                                moduleParameter.SamRomModel = this.samRomModel;
                                base.RequestNavigate("Repair_MainView", NavigationName.RepairAndroid);
                            }
                            else
                            {
                                GuideParameter navigationParameter = new GuideParameter
                                {
                                    PreRegionName = "Repair_MainView",
                                    PreViewName = NavigationName.RepairHome,
                                    BrandEnum = Base.Enums.BrandEnum.Samsung
                                };
                                base.AddNavigateParameter(NavigationParameter.GuideParameter, navigationParameter);
                                base.RequestNavigate("Repair_MainView", NavigationName.RepairRecoveryGuide);
                            }
                        });
                    });
                }
                else if (AndroidConnect.Instance.IsHasNotSamsungDevice)
                {
                    // A non-Samsung device stops the flow with an error message and no navigation.
                    base.OpenConfirmationWindow(base.GetResourceValue("Bypass_Error_Message_Device"), Project.Enums.Control.ConfirmWindow.ConfirmWindowButtonType.CWT_Left, "", "", "");
                }
                else
                {
                    // With no device connected, the dialog opens and the flow goes straight on to
                    // the recovery guide through OnNext.
                    base.OpenDialogWindow(DialogWindowName.NotUSBConnectView, "", true);

                    moduleParameter.SubmitAction(EventAction.EA_Repair_Method_CableConnection_Select1, TrackingLableType.By, new object[] { "Click" });
                    this.OnNext();
                }
            }
        }

        private void OnNext()
        {
            // The guide is told that RepairHome in Repair_MainView is the previous view and that
            // Samsung is the brand.
            GuideParameter navigationParameter = new GuideParameter
            {
                PreRegionName = "Repair_MainView",
                PreViewName = NavigationName.RepairHome,
                BrandEnum = Base.Enums.BrandEnum.Samsung
            };
            base.AddNavigateParameter(NavigationParameter.GuideParameter, navigationParameter);
            base.RequestNavigate("Repair_MainView", NavigationName.RepairRecoveryGuide);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Samsung driver status checking is switched on each time this page is shown.
            AndroidConnect.Instance.ChangeCheckSamsungDriverStatus(true);
            base.ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            base.ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            base.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            base.ModuleParameter.SubmitAction(EventAction.EA_Repair_StartRepairEnter1);
        }

        public DelegateCommand CommandNext { get; }

        public bool IsLoading
        {
            get
            {
                return this.isLoading;
            }
            set
            {
                // Prism's SetProperty raises PropertyChanged only when the value actually changes.
                base.SetProperty<bool>(ref this.isLoading, value, "IsLoading");
            }
        }
    }
}
