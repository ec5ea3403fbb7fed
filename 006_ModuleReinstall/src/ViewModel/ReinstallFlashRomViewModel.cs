/*
 * Runs the flash and mirrors its progress on screen. Arrival turns off automatic device handling,
 * subscribes to the flash service's progress and completion events, and starts extraction and
 * flashing on a worker thread. Progress callbacks map each flash stage onto one 0 to 100 scale.
 * Completion, or any thread error, stores the result in the shared parameter and moves to the
 * completion page. Leaving unsubscribes the handlers.
 */
using Module.Base.Utilities;
using Module.Base.View.Animation;
using Module.Base.ViewModel.Transmisstion;
using Core.Tracing.Enum;
using Module.Reinstall.Model;
using Project.Enums.Control;
using Prism.Events;
using Core.Samsung.Interface;
using Prism.Regions;
using System;
using Utilities.ThreadInvoke;
using Project.Events;
using Utilities.Extensions;
using Utilities.Config;
using Module.Base.Model.Parameter;

namespace Module.Reinstall.ViewModel
{
    public class ReinstallFlashRomViewModel : TransmissionBaseViewModel
    {
        private IEventAggregator _iEvent;
        IFlashRomService _flashRomService;

        public ReinstallFlashRomViewModel(IEventAggregator iEvent, IFlashRomService flashRomService)
        {
            _iEvent = iEvent;
            _flashRomService = flashRomService;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Device connection handling is switched off for the flash; the home page switches it
            // back on.
            ConfigTool.Instance.IsHandleAdbConnect = false;
            Core.AndroidConnect.New.DeviceConnection.Instance.ChangeConnectionEnabled(false);

            InitUI();
            _iEvent.GetEvent<FlashEvent>().Subscribe(OnFlashMsg);
            _flashRomService.Init();
            _flashRomService.ProgressEvent += _flashRomService_ProgressEvent;
            _flashRomService.CompleteEvent += _flashRomService_CompleteEvent;
            // The flash runs off the UI thread. If it throws, the error handler treats it as a
            // failed flash, so the user still reaches the result page.
            FunctionInvoke.InvokeByThread(() =>
            {
                StartTransfer();
            }, "Flash_Rom_Thread", (error) =>
            {
                //失败情况
                IsWaittingAnimation = false;
                _flashRomService_CompleteEvent(false);
            });
        }

        private void InitUI()
        {
            if ((ModuleParameter as ReinstallModuleParameter).op == Operation.Reinstall)
            {
                TransmissionTitle = GetResourceValue("Reinstall_Process_Install_Tile");
                TransmissionTip = GetResourceValue("Reinstall_Process_Install_Description");
            }
            else
            {
                TransmissionTitle = GetResourceValue("Reinstall_Process_Upgrade_Title");
                TransmissionTip = GetResourceValue("Reinstall_Process_Upgrade_Description");
            }
            TransmissionProgressTip = GetResourceValue("Reinstall_Process_ProcessTitle").Format(0);
            TransmissionWarning = GetResourceValue("Pepair_Flash_Rom_Warning");
            // Home and Back stay disabled until the completion page re-enables them, so this page
            // cannot be left through them.
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = false;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = false;
        }

        private void _flashRomService_CompleteEvent(bool obj)
        {
            // A success report counts only if progress reached 98; for example, success reported
            // at 97.5 is stored as failure.
            if (TransmissionProgress < 98)
            {
                ModuleParameter.IsTransferSuccess = false;
            }
            else
            {
                ModuleParameter.IsTransferSuccess = obj;
            }
            ModuleParameter.SubmitAction(EventAction.ProcessCompleted, TrackingLableType.Result,
                (ModuleParameter.IsTransferSuccess ? "Successfully" : "Failure") as object);
            RequestNavigate("Reinstall_MainView", NavigationName.Reinstall_FlashRomCompleteView);
        }

        /// <summary>
        /// The stages share the bar as Erase 0 to 20, CompatibleCheck 20 to 40, Pit 40 to 60 and
        /// Flash 60 to 100. arg2 serves as the stage total and arg3 as the amount done.
        /// </summary>
        private void _flashRomService_ProgressEvent(Core.Samsung.Model.FlashStep step, double arg2, double arg3)
        {
            switch (step)
            {
                case Core.Samsung.Model.FlashStep.Erase:
                    // Erase updates only once some work is done, and that first update hides the
                    // waiting animation.
                    if (arg3 > 0)
                    {
                        UpdateProgress(0, 0.2, arg2, arg3);
                        IsWaittingAnimation = false;
                    }
                    break;
                case Core.Samsung.Model.FlashStep.CompatibleCheck:
                    UpdateProgress(20, 0.2, arg2, arg3);
                    break;
                case Core.Samsung.Model.FlashStep.Pit:
                    UpdateProgress(40, 0.2, arg2, arg3);
                    break;
                case Core.Samsung.Model.FlashStep.Flash:
                    UpdateProgress(60, 0.4, arg2, arg3);
                    break;
            }
        }

        /// <summary>
        /// Adds the stage's share to its base: Flash with arg2 200 and arg3 50 gives 60 +
        /// 50*100/200*0.4 = 70. A zero total is skipped, so no division by zero reaches the bar.
        /// </summary>
        private void UpdateProgress(int step, double rate, double arg2, double arg3)
        {
            if (arg2 == 0)
            {
                return;
            }
            TransmissionProgress = step + arg3 * 100 / arg2 * rate;
            TransmissionProgressTip = GetResourceValue("Reinstall_Process_ProcessTitle").Format(TransmissionProgress.ToString("0.00"));
        }

        /// <summary>
        /// Detaching the handlers keeps a later visit from receiving events twice.
        /// </summary>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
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

        /// <summary>
        /// Shows the waiting animation while the ROM at the earlier chosen path is extracted, then
        /// starts flashing the extracted output.
        /// </summary>
        public override void StartTransfer()
        {
            IsWaittingAnimation = true;
            var path = (ModuleParameter as ReinstallModuleParameter).romPath;
            var outputRom = _flashRomService.ExtractRom(path);
            IsWaittingAnimation = false;

            _iEvent.GetEvent<FlashEvent>().Subscribe(OnFlashMsg);

            _flashRomService.StartFlash(outputRom, false, false);
        }
    }
}
