/*
 * Runs the ROM flash page. On each visit it resets its flags, locks the navigation bar,
 * initialises the flash service and attaches the progress, completion and disconnect handlers. It
 * then starts a worker thread that extracts the ROM named by romPath and flashes it. Progress
 * reports are mapped onto weighted bands of a 0 to 100 scale. The completion handler, or a
 * disconnect late in the flash, writes IsTransferSuccess and navigates to the complete page.
 * OnNavigatedFrom detaches every handler the visit attached.
 */
namespace Module.Repair.ViewModel
{
    using Base.Model.Parameter;
    using Base.View.Animation;
    using Base.ViewModel.Transmisstion;
    using Core.Samsung.Interface;
    using Core.Samsung.Model;
    using Core.Tracing.Enum;
    using Module.Repair.Model;
    using Project.AndroidData.Connect;
    using Project.Enums.Control;
    using Project.Events;
    using Service.Android.Connection;
    using System;
    using Utilities;
    using Utilities.Extensions;
    using Utilities.ThreadInvoke;

    public class FlashRomViewmodel : TransmissionBaseViewModel
    {
        private Prism.Events.IEventAggregator _iEvent;
        private IFlashRomService _flashRomService;
        /// <summary>
        /// Set after the completion handler has navigated, so that a later disconnect does not
        /// navigate again.
        /// </summary>
        private bool _alreayJump;
        /// <summary>
        /// Limits the disconnect message to one per visit. InitUI clears it.
        /// </summary>
        private bool _disconnectDialog;

        public FlashRomViewmodel(Prism.Events.IEventAggregator iEvent, IFlashRomService flashRomService)
        {
            this._iEvent = iEvent;
            this._flashRomService = flashRomService;
            // This handler is attached in the constructor, detached when the page is left and
            // attached again on each visit.
            AndroidConnect.Instance.DeviceDisconnectedEvent += new Action<AdbDevice>(this.Instance_DeviceDisconnectedEvent);
        }

        private void Instance_DeviceDisconnectedEvent(AdbDevice obj)
        {
            // Below 98 percent a disconnect gets the message once. At 98 percent or more the flash
            // counts as done and the disconnect is ignored.
            if ((base.TransmissionProgress < 98.0) && !this._disconnectDialog)
            {
                this._disconnectDialog = true;
                base.OpenConfirmationWindow(base.GetResourceValue("Samsung_Usb_Disconnect_Tip"), Project.Enums.Control.ConfirmWindow.ConfirmWindowButtonType.CWT_Left, "", "", "");
            }
            // Only between 60 and 98 percent, the last flash stage, does a disconnect also end the
            // run: the result is marked failed, the service is stopped and the complete page
            // opens. Below 60 only the message is shown.
            if (((base.TransmissionProgress > 60.0) && (base.TransmissionProgress < 98.0)) && !this._alreayJump)
            {
                base.ModuleParameter.IsTransferSuccess = false;
                this._flashRomService.Stop();
                base.RequestNavigate("Repair_MainView", NavigationName.RepairFlashAndroidRomComplete);
            }
        }

        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            this.InitUI();
            // Init runs before the handlers are attached and before the worker starts, so the
            // service is ready when StartTransfer calls it.
            this._flashRomService.Init();
            this._flashRomService.ProgressEvent += new Action<FlashStep, double, double>(this._flashRomService_ProgressEvent);
            this._flashRomService.CompleteEvent += new Action<bool>(this._flashRomService_CompleteEvent);
            // The constructor already attached this same handler. Removing it before adding leaves
            // exactly one subscription, because delegates with the same target and method compare
            // equal.
            AndroidConnect.Instance.DeviceDisconnectedEvent -= new Action<AdbDevice>(this.Instance_DeviceDisconnectedEvent);
            AndroidConnect.Instance.DeviceDisconnectedEvent += new Action<AdbDevice>(this.Instance_DeviceDisconnectedEvent);
            // The transfer runs on a worker thread because extraction and flashing block; errors
            // from it are reported as a failed flash.
            FunctionInvoke.InvokeByThread(() => this.StartTransfer(), "Flash_Rom_Thread", delegate (string error) { this._flashRomService_CompleteEvent(false); });
        }

        private void InitUI()
        {
            base.TransmissionTitle = base.GetResourceValue("Repair_Flash_Rom_Title");
            base.TransmissionTip = base.GetResourceValue("Repair_Flash_Rom_Description");
            // The progress text reads 0 until the first progress report arrives.
            base.TransmissionProgressTip = base.GetResourceValue("Repair_Flash_Rom_Progress").Format(new object[] { 0 });
            base.TransmissionWarning = base.GetResourceValue("Pepair_Flash_Rom_Warning");
            // The navigation bar is locked while the transfer runs. The complete page enables Home
            // again.
            base.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = false;
            base.ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            base.ModuleParameter.NavigationBarVM.IsBackButtonEnabled = false;
            base.TransmissionAnimation = new AnimationRepairSystemView();
            this._alreayJump = false;
            this._disconnectDialog = false;
        }

        private void _flashRomService_CompleteEvent(bool obj)
        {
            // A completion report is trusted only once progress has reached 98. For example, true
            // arriving at 75.5 percent is still recorded as a failure.
            if (base.TransmissionProgress < 98.0)
            {
                base.ModuleParameter.IsTransferSuccess = false;
            }
            else
            {
                base.ModuleParameter.IsTransferSuccess = obj;
            }
            base.ModuleParameter.SubmitAction(EventAction.EA_Repair_FlashSuccessed, TrackingLableType.Result, new object[] { (base.ModuleParameter.IsTransferSuccess ? "Successfully" : "Failure") });
            this._flashRomService.Stop();
            base.RequestNavigate("Repair_MainView", NavigationName.RepairFlashAndroidRomComplete);
            // The flag is set after navigating, so the disconnect handler will not navigate a
            // second time.
            this._alreayJump = true;
        }

        private void _flashRomService_ProgressEvent(FlashStep step, double arg2, double arg3)
        {
            // The four stages fill the bands 0 to 20, 20 to 40, 40 to 60 and 60 to 100. The last
            // stage weighs 0.4, twice the others.
            switch (step)
            {
                case FlashStep.Downloading:
                    // Download reports are ignored until some progress is reported. The first such
                    // report also switches the waiting animation off.
                    if (arg3 > 0.0)
                    {
                        this.UpdateProgress(0, 0.2, arg2, arg3);
                        base.IsWaittingAnimation = false;
                    }
                    break;

                case FlashStep.FlashBegin:
                    this.UpdateProgress(20, 0.2, arg2, arg3);
                    break;

                case FlashStep.FlashCompleting:
                    this.UpdateProgress(40, 0.2, arg2, arg3);
                    break;

                case FlashStep.FlashTomato:
                    this.UpdateProgress(60, 0.4, arg2, arg3);
                    break;
            }
        }

        private void UpdateProgress(int step, double rate, double arg2, double arg3)
        {
            // arg2 acts as the total and arg3 as the amount done. A zero total is skipped, because
            // dividing by it would give infinity or NaN.
            if (arg2 != 0.0)
            {
                // Example for FlashBegin with arg2 = 200 and arg3 = 50: 50 * 100 / 200 = 25, times
                // 0.2 gives 5, plus 20 gives 25 percent.
                base.TransmissionProgress = step + (((arg3 * 100.0) / arg2) * rate);
                base.TransmissionProgressTip = base.GetResourceValue("Repair_Flash_Rom_Progress").Format(new object[] { base.TransmissionProgress.ToString("0.00") });
            }
        }

        public override void OnNavigatedFrom(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // The FlashEvent subscription made in StartTransfer is dropped here, together with the
            // service and disconnect handlers.
            this._iEvent.GetEvent<FlashEvent>().Unsubscribe(new Action<FlashEventData>(this.OnFlashMsg));
            this._flashRomService.ProgressEvent -= new Action<FlashStep, double, double>(this._flashRomService_ProgressEvent);
            this._flashRomService.CompleteEvent -= new Action<bool>(this._flashRomService_CompleteEvent);
            AndroidConnect.Instance.DeviceDisconnectedEvent -= new Action<AdbDevice>(this.Instance_DeviceDisconnectedEvent);
        }

        private void OnFlashMsg(FlashEventData args)
        {
        }

        public override void OnCommandStop()
        {
        }

        public override void StartTransfer()
        {
            base.IsWaittingAnimation = true;
            // The module parameter must be a RepairModuleParameter to supply romPath. The path
            // returned by ExtractRom, not romPath itself, is what gets flashed.
            string romPath = (base.ModuleParameter as RepairModuleParameter).romPath;
            string path = this._flashRomService.ExtractRom(romPath);
            // The FlashEvent subscription is made on the worker thread, and only after extraction
            // has returned.
            this._iEvent.GetEvent<FlashEvent>().Subscribe(new Action<FlashEventData>(this.OnFlashMsg));
            this._flashRomService.StartFlash(path, true, false);
        }
    }
}
