/*
 * Downloads Samsung firmware for a phone that does not boot, shows the download progress, and then
 * moves to either a completion view or a no-network view. OnNavigatedTo sets up the screen and
 * runs StartTransfer on a worker thread. StartTransfer calls DownloadRom, which subscribes to the
 * service's progress and error events only around the StartDownload call. The flags _isCancel,
 * _romGetError and _isDownloading are shared by the worker thread, the service event handlers and
 * the user's back and stop commands. The thread's completion callback reads these flags to set
 * IsTransferSuccess and pick the next view. A good run stores the file path in the phone
 * parameter's romPath.
 */
using Core.Samsung.Interface;
using Core.Samsung.Model;
using Module.Base.Model.Parameter.Navigate;
using Module.Base.View.Animation;
using Module.Base.ViewModel.Transmisstion;
using Prism.Regions;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Utilities.AppTool;
using Utilities.ThreadInvoke;
using Utilities.UnitConversion;
using System.IO;
using Utilities.FileOperation;
using Core.Samsung.Enums;
using Core.Tracing.Enum;
using Module.Base.Model.Parameter;
using Utilities;
using Utilities.Extensions;
using System.Diagnostics;
using Module.Extract.Model.Phone;
using Module.Extract.Model;

namespace Module.Extract.ViewModel.SystemBrokenPhone
{
    public class DownloadAndroidRomViewModel : TransmissionBaseViewModel
    {
        private ISamsungService _samsungService;
        /// <summary>
        /// Set by the error event and by every cancelled or failed download path; the completion
        /// callback reads it to send the user to PhoneNoNetworkView.
        /// </summary>
        private bool _romGetError;
        /// <summary>
        /// Set by the stop and back commands; StartTransfer checks it after each DownloadRom call,
        /// and the completion callback checks it first.
        /// </summary>
        private bool _isCancel;
        /// <summary>
        /// True only while StartDownload is running, so OnGoBackEvent asks for confirmation only
        /// during an active download.
        /// </summary>
        private bool _isDownloading;

        public DownloadAndroidRomViewModel(ISamsungService samsungService)
        {
            _samsungService = samsungService;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            InitUI();

            // If the worker throws, the error callback only marks the transfer as failed and does
            // not navigate.
            FunctionInvoke.InvokeByThread(() =>
            {
                StartTransfer();
            }, "Repair_Download_Rom", (error) =>
            {
                ModuleParameter.IsTransferSuccess = false;
            }, (result) =>
            {
                // The cancel paths already call OnBack, so this callback only records failure and
                // does not navigate.
                if (_isCancel)
                {
                    ModuleParameter.IsTransferSuccess = false;
                    return;
                }
                ModuleParameter.IsTransferSuccess = result;

                // The error event can set this flag even when StartTransfer found a file, and that
                // run is still routed to PhoneNoNetworkView as a failure.
                if (_romGetError)
                {
                    // Inside this branch !_romGetError is always false.
                    ModuleParameter.IsTransferSuccess = !_romGetError;
                    // Navigation is marshalled to the main thread because this callback runs off
                    // the UI thread.
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        RequestNavigate("Extract_SwitchFunction", NavigationName.PhoneNoNetworkView);
                    });
                }
                else
                {
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        RequestNavigate("Extract_SwitchFunction", NavigationName.DownloadRomCompletedView);
                    });
                }
            });
        }

        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            // With no download running, back leaves at once and needs no confirmation.
            if (!_isDownloading)
            {
                OnBack();
                return;
            }
            bool r = OpenConfirmationWindow(GetResourceValue("Reinstall_RomList_BackConfirm_When_Downloading"), ConfirmWindowButtonType.YesNo);
            if(r)
            {
                // The flag is set before Stop so that the worker, once DownloadRom returns, takes
                // the cancel path instead of the failure path.
                _isCancel = true;
                _samsungService?.Stop();
                _isDownloading = false;
                OnBack();
            }
        }

        private void InitUI()
        {
            TransmissionAnimation = new AnimationDownloadFirmwareView();
            TransmissionTitle = GetResourceValue("Repair_Download_Rom_Title");
            TransmissionTip = GetResourceValue("Repair_Download_Rom_Description");
            TransmissionProgressTip = GetResourceValue("Repair_Download_Rom_Progress").Format(0);
            TransmissionWarning = GetResourceValue("Download_Rom_Tip");

            ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = false;
        }

        public override void StartTransfer()
        {
            // The run starts as successful, and each failure path sets this back to false.
            ModuleParameter.IsTransferSuccess = true;
            // Reset clears the flags and progress left by an earlier run on this instance.
            Reset();
            // The download target is the firmware path plus Repair\SamsungROM.
            string romPathParent = Path.Combine(ApplicationTool.GetFirmwarePath(), "Repair", "SamsungROM");
            string filePath = DownloadRom(romPathParent);
            // Cancel is checked before the file checks, so a stopped download is tracked as "Stop"
            // and not as "Failure".
            if (_isCancel)
            {
                _romGetError = true;
                ModuleParameter.SubmitAction(EventAction.DownloadRom, TrackingLableType.FunResult,
                    (ModuleParameter as ExtractModuleParameter).SelectedTypeString,
                    "Stop");
                ModuleParameter.IsTransferSuccess = false;
                return;
            }
            if (filePath == null || !File.Exists(filePath))
            {
                _romGetError = true;
                ModuleParameter.SubmitAction(EventAction.DownloadRom, TrackingLableType.FunResult,
                    (ModuleParameter as ExtractModuleParameter).SelectedTypeString,
                    "Failure");
                ModuleParameter.IsTransferSuccess = false;
                return;
            }
            // If progress ended below 99 and the firmware fails the completeness check, the folder
            // is deleted and the download runs once more. The second result is not checked for
            // completeness again; only a missing file counts as failure.
            if (TransmissionProgress < 99 && !_samsungService.CheckRomCompleteness(filePath))
            {
                ModuleParameter.SubmitAction(EventAction.DownloadRom, TrackingLableType.FunResult,
                        (ModuleParameter as ExtractModuleParameter).SelectedTypeString,
                        "Partial Success");
                // The whole folder that holds the incomplete file is deleted before the second
                // attempt.
                DirectoryTool.DeleteFolder((new FileInfo(filePath)).DirectoryName);
                filePath = DownloadRom(romPathParent);
                // Failures on the retry are not sent to tracking; they only set the error flag.
                if (_isCancel)
                {
                    _romGetError = true;
                    ModuleParameter.IsTransferSuccess = false;
                    return;
                }
                if (filePath == null || !File.Exists(filePath))
                {
                    _romGetError = true;
                    ModuleParameter.IsTransferSuccess = false;
                    return;
                }
            }
            ((ModuleParameter as ExtractModuleParameter).phoneParameter as PhoneParameter).romPath = filePath;
            // Success is tracked only after romPath has been stored for the flashing step.
            ModuleParameter.SubmitAction(EventAction.DownloadRom, TrackingLableType.FunResult,
                                (ModuleParameter as ExtractModuleParameter).SelectedTypeString,
                                "Successfully");
        }

        /// <summary>
        /// Builds a RomInfo from SamRomModel when it is set, and otherwise from WebSamRomModel,
        /// which must then be non-null. The CSC, modem, region and model are copied only when
        /// CSCVersion is non-null, and this also sets CurrentRom. Without a CSC only the PDA is
        /// filled in, and the PDA-only StartDownload overload is used.
        /// </summary>
        private string DownloadRom(string romPath)
        {
            // Handlers are attached on each call and detached after it, so the second download in
            // StartTransfer does not subscribe them twice.
            _samsungService.ProgressEvent += _samsungService_ProgressEvent;
            _samsungService.ErrorEvent += _samsungService_ErrorEvent;
            PhoneParameter phoneParameter = (ModuleParameter as ExtractModuleParameter).phoneParameter;
            RomInfo romInfo = new RomInfo();
            if (phoneParameter.SamRomModel != null)
            {
                romInfo.PDA = phoneParameter.SamRomModel.PDAVersion;
                if (phoneParameter.SamRomModel.CSCVersion != null)
                {
                    romInfo.CSC = (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel.CSCVersion;
                    romInfo.ModemCP = (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel.MODEMVersion;
                    romInfo.Region = (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel.Region;
                    romInfo.Model = (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel.Model;
                    romInfo.CurrentRom = true;
                }
            }
            else
            {
                romInfo.PDA = phoneParameter.WebSamRomModel.PDAVersion;
                if (phoneParameter.WebSamRomModel.CSCVersion != null)
                {
                    romInfo.CSC = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.CSCVersion;
                    romInfo.ModemCP = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.MODEMVersion;
                    romInfo.Region = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Region;
                    romInfo.Model = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Model;
                    romInfo.CurrentRom = true;
                }
            }

            string path = null;
            _isDownloading = true;
            if (romInfo.CurrentRom)
            {
                path = _samsungService.StartDownload(ModuleParameter.TrackingEventCategory, romInfo, romPath);
            }
            else
            {
                path = _samsungService.StartDownload(ModuleParameter.TrackingEventCategory, romInfo.PDA, romPath);
            }
            _isDownloading = false;
            _samsungService.ProgressEvent -= _samsungService_ProgressEvent;
            _samsungService.ErrorEvent -= _samsungService_ErrorEvent;
            return path;
        }

        /// <summary>
        /// Shows the Stop button and the waiting animation; the first progress event turns the
        /// animation off.
        /// </summary>
        private void Reset()
        {
            IsShowStopButton = true;
            _isCancel = false;
            IsWaittingAnimation = true;
            _romGetError = false;
            TransmissionProgress = 0;
            TransmissionProgressTip = GetResourceValue("Repair_Download_Rom_Progress").Format(TransmissionProgress.ToString("0.00"));
        }

        /// <summary>
        /// Every error marks the run as failed. Only RomGetError.Nomal also shows the
        /// Repair_Flash_Input_PDA message.
        /// </summary>
        private void _samsungService_ErrorEvent(RomGetError obj)
        {
            Trace.TraceWarning($"Get rom error:{obj}");
            _romGetError = true;
            if (obj != RomGetError.Nomal)
            {
                return;
            }
            OpenConfirmationWindow(GetResourceValue("Repair_Flash_Input_PDA"), ConfirmWindowButtonType.OK);
        }

        /// <summary>
        /// The DownLoadRom step maps arg1/arg2 onto 0–100, and any other step maps onto 90–100. For
        /// example, DownLoadRom with 250 of 1000 gives 25.00, and another step with 500 of 1000
        /// gives 95.00.
        /// </summary>
        private void _samsungService_ProgressEvent(PrepareRomStep step, long arg1, long arg2)
        {
            IsWaittingAnimation = false;
            TransmissionProgress = step == PrepareRomStep.DownLoadRom ? arg1 * 100.0 / arg2 : 90 + arg1 * 10.0 / arg2;
            string totalSize = UnitTool.GetFileSizeString(arg2);
            // The current size is derived from the percentage, not from arg1. In a non-download
            // step at 95% of 1000 bytes it shows 950 bytes, even though arg1 is 500.
            string currentSize = UnitTool.GetFileSizeString((long)(arg2 * TransmissionProgress / 100.0));
            TransmissionProgressTip = GetResourceValue("Download_Rom_Progress").Format(currentSize, totalSize, TransmissionProgress.ToString("0.00"));
        }

        /// <summary>
        /// After confirmation this sets the cancel flag, stops the service, detaches the handlers
        /// early so no late progress updates the screen, and leaves.
        /// </summary>
        public override void OnCommandStop()
        {
            bool result = OpenConfirmationWindow(GetResourceValue("Repair_Download_Cancel"), ConfirmWindowButtonType.YesNo);
            if (!result)
                return;
            _isCancel = true;
            if (_samsungService != null)
            {
                _samsungService.Stop();
                _samsungService.ProgressEvent -= _samsungService_ProgressEvent;
                _samsungService.ErrorEvent -= _samsungService_ErrorEvent;
            }
            OnBack();
        }
    }
}
