/*
 * Flashes the downloaded firmware onto the phone and merges the service's per-step progress into
 * one 0–100 bar. OnNavigatedTo subscribes to the flash, disconnect and service events, then runs
 * StartTransfer on a worker thread. StartTransfer extracts the ROM at romPath and starts flashing.
 * Completion, whether it comes from the service or from a thread error, records IsTransferSuccess,
 * stops the service and goes to FlashRomComplete. OnNavigatedFrom detaches the same handlers.
 */
using Core.Samsung.Interface;
using Module.Base.Model.DataDisplayed;
using Module.Base.ViewModel.Transmisstion;
using Prism.Events;
using Prism.Regions;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Project.Events;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Core.Samsung.Enums;
using Core.Samsung.Model;
using Module.Base.View.Animation;
using Utilities;
using Module.Extract.Model;
using Service.Android.Connection;
using Project.AndroidData.Connect;

namespace Module.Extract.ViewModel.SystemBrokenPhone
{
    public class FlashRomViewmodel : TransmissionBaseViewModel
    {
        private IEventAggregator _iEvent;
        private IFlashRomService _flashRomService;
        /// <summary>
        /// Set after moving to the complete view, so a disconnect that comes later does not
        /// navigate a second time.
        /// </summary>
        private bool _alreayJump;

        public FlashRomViewmodel(IEventAggregator iEvent, IFlashRomService flashRomService)
        {
            _iEvent = iEvent;
            _flashRomService = flashRomService;
        }

        private void Instance_DeviceDisconnectedEvent(AdbDevice obj)
        {
            OpenConfirmationWindow(GetResourceValue("Samsung_Usb_Disconnect_Tip"), ConfirmWindowButtonType.OK);
            // Every disconnect shows the message. Only a disconnect while progress is strictly
            // between 60 and 98 counts as a failure and leaves the page; this range falls inside
            // the system step, which starts at 60.
            if (TransmissionProgress > 60 && TransmissionProgress < 98 && !_alreayJump)
            {
                ModuleParameter.IsTransferSuccess = false;
                _flashRomService.Stop();
                RequestNavigate("Extract_SwitchFunction", NavigationName.DownloadRomCompletedView);
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            _iEvent.GetEvent<FlashEvent>().Subscribe(OnFlashMsg);
            _flashRomService.Init();
            AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;
            InitUI();
            _flashRomService.ProgressEvent += _flashRomService_ProgressEvent;
            _flashRomService.CompleteEvent += _flashRomService_CompleteEvent;

            // No result callback is given here, so the next view is reached only through
            // CompleteEvent or through the error callback.
            FunctionInvoke.InvokeByThread(() =>
            {
                StartTransfer();
            }, "Flash_Rom_Thread", (error) =>
            {
                // An exception on the flash thread is handled as a failed completion.
                _flashRomService_CompleteEvent(false);
            });
        }

        private void InitUI()
        {
            TransmissionTitle = GetResourceValue("Repair_Flash_Rom_Title");
            TransmissionTip = GetResourceValue("Repair_Flash_Rom_Description");
            TransmissionProgressTip = GetResourceValue("Repair_Flash_Rom_Progress").Format(0);
            TransmissionWarning = GetResourceValue("Pepair_Flash_Rom_Warning");

            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = false;
            ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = false;
            TransmissionAnimation = new AnimationRepairSystemView();
            _alreayJump = false;
        }

        private void _flashRomService_CompleteEvent(bool obj)
        {
            ModuleParameter.IsTransferSuccess = obj;
            _flashRomService.Stop();
            RequestNavigate("Extract_SwitchFunction", NavigationName.FlashRomComplete);
            _alreayJump = true;
        }

        /// <summary>
        /// Weights per step: boot covers 0–20, PIT 20–40, modem 40–60, and system 60–100. Any other
        /// step leaves the bar unchanged.
        /// </summary>
        private void _flashRomService_ProgressEvent(FlashStep step, double arg2, double arg3)
        {
            switch (step)
            {
                case FlashStep.FlashUsBoot:
                    // For boot, the bar and the waiting animation change only once some progress
                    // has been reported.
                    if (arg3 > 0)
                    {
                        UpdateProgress(0, 0.2, arg2, arg3);
                        IsWaittingAnimation = false;
                    }
                    break;
                case FlashStep.FlashUsPit:
                    UpdateProgress(20, 0.2, arg2, arg3);
                    break;
                case FlashStep.FlashUsModem:
                    UpdateProgress(40, 0.2, arg2, arg3);
                    break;
                case FlashStep.FlashSystem:
                    UpdateProgress(60, 0.4, arg2, arg3);
                    break;
            }
        }

        /// <summary>
        /// arg2 is the total and arg3 the amount done, and the result is step + percent × rate. For
        /// example, the system step with 50 of 200 gives 60 + 25 × 0.4 = 70. A zero total is
        /// skipped, which avoids dividing by it.
        /// </summary>
        private void UpdateProgress(int step, double rate, double arg2, double arg3)
        {
            if (arg2 == 0)
            {
                return;
            }
            TransmissionProgress = step + arg3 * 100.0 / arg2 * rate;
            TransmissionProgressTip = GetResourceValue("Repair_Flash_Rom_Progress").Format(TransmissionProgress.ToString("0.00"));
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // The disconnect event is a shared singleton event, so it must be detached here or
            // this page would keep reacting after it is left.
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
            _iEvent.GetEvent<FlashEvent>().Unsubscribe(OnFlashMsg);
            _flashRomService.ProgressEvent -= _flashRomService_ProgressEvent;
            _flashRomService.CompleteEvent -= _flashRomService_CompleteEvent;
        }

        private void OnFlashMsg(FlashEventData args)
        {
        }

        public override void OnCommandStop()
        {
        }

        public override void StartTransfer()
        {
            IsWaittingAnimation = true;
            string firmwarePath = (ModuleParameter as ExtractModuleParameter).phoneParameter.romPath;
            string folder = _flashRomService.ExtractRom(firmwarePath);
            _flashRomService.StartFlash(folder, true);
        }
    }
}
