/*
 * Downloads the Samsung ROM chosen earlier in the repair flow and shows its progress. On
 * navigation, it runs StartTransfer on a worker thread. StartTransfer downloads through the shared
 * ISamsungService and checks the file. If the check fails, it clears the folder, downloads once
 * more, and then stores the path in RepairModuleParameter.romPath. Service events update the
 * progress text and the _romGetError flag. The completion callback reads that flag to choose
 * between the web download page and the completion page.
 */
using Core.Connection;
using Core.Connection.Android;
using Core.Samsung.Interface;
using Core.Samsung.Service;
using Module.Base;
using Module.Base.ViewModel.Transmisstion;
using Module.Repair.ViewModel.Guide;
using Project.AndroidData.Connect;
using Project.Enums.Control.ConfirmWindow;
using System.Diagnostics;
using System.IO;
using Utilities;
using Utilities.Extensions;
using Prism.Regions;
using Utilities.AppTool;
using Project.Enums.Control;
using Module.Base.Model.Parameter;
using Core.Tracing.Enum;
using Module.Repair.Model;
using System.Runtime.ExceptionServices;
using Core.Samsung.Model;
using Core.Samsung.Enums;
using Newtonsoft.Json.Linq;
using ThreadInvoke = Utilities.ThreadInvoke;
using UnitConversion = Utilities.UnitConversion;

namespace Module.Repair.ViewModel
{
    public class DownloadAndroidRomViewModel : TransmissionBaseViewModel
    {
        private ISamsungService _samsungService;
        public DownloadAndroidRomViewModel(ISamsungService samsungService)
        {
            _samsungService = samsungService;
        }

        /// <summary>
        /// Set by the error event, by a cancel or by a missing file, and cleared in Reset.
        /// </summary>
        private bool _romGetError = false;
        /// <summary>
        /// Set by Stop or by back after confirmation. It makes StartTransfer give up after the
        /// current download and makes the completion callback skip tracking and navigation.
        /// </summary>
        private bool _isCancel = false;
        /// <summary>
        /// True only while DownloadRom waits on the service, and back asks for confirmation only
        /// during that time.
        /// </summary>
        private bool _isDownloading = false;

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            InitUI();
            ThreadInvoke.FunctionInvoke.InvokeByThread(() =>
            {
                StartTransfer();
                return;
            }, "Repair_Download_Rom", (errorEvent) =>
            {
                ModuleParameter.IsTransferSuccess = false;
                return;
            }, (result) =>
            {
                // A cancelled download needs no navigation here, because Stop and back have
                // already called OnBack.
                if (_isCancel)
                {
                    return;
                }
                // The result passed in is overwritten, so success is judged only by _romGetError.
                result = !_romGetError;
                ModuleParameter.SubmitAction(EventAction.DownloadRom, TrackingLableType.Result, result ? "Successfully" : "Failure");
                ModuleParameter.IsTransferSuccess = result;
                if (_romGetError)
                {
                    ModuleParameter.IsTransferSuccess = !_romGetError;
                    ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
                     {
                        RequestNavigate("Repair_MainView", NavigationName.RepairWebDownloadAndroidRom);
                         return;
                     });
                    return;
                }
                ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
                {
                    RequestNavigate("Repair_MainView", NavigationName.RepairDownloadAndroidRomComplete);
                    return;
                });
            });
        }

        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            // Back asks for confirmation only while a download is in progress; otherwise it leaves
            // at once.
            if (_isDownloading)
            {
                if (!OpenConfirmationWindow(GetResourceValue("Reinstall_RomList_BackConfirm_When_Downloading"), ConfirmWindowButtonType.OkCancel, "", "", ""))
                {
                    return;
                }
                // Cancel is flagged before stopping, so StartTransfer treats the returned file as
                // an error and skips the second download.
                _isCancel = true;
                _samsungService?.Stop();
                _isDownloading = false;
            }

            OnBack();
        }

        private void InitUI()
        {
            TransmissionAnimation = new Base.View.Animation.AnimationDownloadFirmwareView();
            TransmissionTitle = GetResourceValue("Repair_Download_Rom_Title");
            TransmissionTip = GetResourceValue("Repair_Download_Rom_Description");
            TransmissionProgressTip = GetResourceValue("Repair_Download_Rom_Progress").Format(0);
            TransmissionWarning = GetResourceValue("Download_Rom_Tip");
            IsWaittingAnimation = false;

            // While the download runs, Back is hidden and Home disabled, which leaves the stop
            // button as the way out.
            ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = false;
        }

        public override void StartTransfer()
        {
            Reset();
            string romPath = Path.Combine(ApplicationTool.GetFirmwarePath(), "Repair", "SamsungROM");
            string romFile = DownloadRom(romPath);
            if (_isCancel)
            {
                _romGetError = true;
                return;
            }
            if (string.IsNullOrEmpty(romFile) || !File.Exists(romFile))
            {
                _romGetError = true;
                return;
            }
            // The completeness check runs only when progress ended below 99. For example, a
            // download that reached 100 is taken as finished, while one that stopped at 95 is
            // checked and, if incomplete, downloaded once more.
            if (TransmissionProgress < 99)
            {
                if (!_samsungService.CheckRomCompleteness(romFile))
                {
                    _samsungService.Stop();
                    //文件提取校验不通过，删除文件夹下所有文件。
                    var fileInfo = new FileInfo(romFile);
                    DirectoryInfo directoryInfo = fileInfo.Directory;
                    foreach (FileInfo fi in directoryInfo.GetFiles())
                    {
                        fi.Delete();
                    }
                    // The second download is not checked for completeness again; only a missing
                    // file counts as an error.
                    romFile = DownloadRom(romPath);
                    if (_isCancel)
                    {
                        _romGetError = true;
                        return;
                    }
                    if (string.IsNullOrEmpty(romFile) || !File.Exists(romFile))
                    {
                        _romGetError = true;
                        return;
                    }
                }

                (ModuleParameter as RepairModuleParameter).romPath = romFile;
            }
            else
            {
                (ModuleParameter as RepairModuleParameter).romPath = romFile;
            }
        }

        /// <summary>
        /// Runs one blocking download and returns the path the service reports. Handlers are
        /// attached only for this call, so the second call from StartTransfer does not subscribe
        /// them twice.
        /// </summary>
        private string DownloadRom(string romPath)
        {
            RepairModuleParameter moduleParameter = ModuleParameter as RepairModuleParameter;
            _samsungService.ProgressEvent += _samsungService_ProgressEvent;
            _samsungService.ErrorEvent += _samsungService_ErrorEvent; ;
            RomInfo romInfo = new RomInfo();
            romInfo.PDA = moduleParameter.SamRomModel.PDAVersion;
            string romFile = null;
            _isDownloading = true;
            // With a CSC version, the full RomInfo is sent unless IsRetry is set. With IsRetry
            // set, or with no CSC version, only the PDA version is sent.
            if (moduleParameter.SamRomModel.CSCVersion != null)
            {
                romInfo.CSC = moduleParameter.SamRomModel.CSCVersion;
                romInfo.ModemCP = moduleParameter.SamRomModel.MODEMVersion;
                romInfo.Region = moduleParameter.SamRomModel.Region;
                romInfo.Model = moduleParameter.SamRomModel.Model;
                romInfo.CurrentRom = true;
                romFile = moduleParameter.IsRetry ? _samsungService.StartDownload(ModuleParameter.TrackingEventCategory, romInfo.PDA, romPath) : _samsungService.StartDownload(ModuleParameter.TrackingEventCategory, romInfo, romPath);
            }
            else
            {
                romFile = _samsungService.StartDownload(ModuleParameter.TrackingEventCategory, romInfo.PDA, romPath);
            }

            _isDownloading = false;
            _samsungService.ProgressEvent -= _samsungService_ProgressEvent;
            _samsungService.ErrorEvent -= _samsungService_ErrorEvent; ;
            return romFile;
        }

        private void Reset()
        {
            IsShowStopButton = true;
            _isCancel = false;
            // The waiting animation shows until the first progress event turns it off.
            IsWaittingAnimation = true;
            _romGetError = false;
            TransmissionProgress = 0;
            TransmissionProgressTip = GetResourceValue("Repair_Download_Rom_Progress").Format(TransmissionProgress.ToString("0.00"));
        }

        /// <summary>
        /// Any error marks the download as failed. Only NoFound also shows a close-only message
        /// about the PDA.
        /// </summary>
        private void _samsungService_ErrorEvent(RomGetError obj)
        {
            Trace.TraceWarning(string.Format("Get rom error:{0}", obj));
            _romGetError = true;

            if (obj != RomGetError.NoFound)
            {
                return;
            }
            OpenConfirmationWindow(GetResourceValue("Repair_Flash_Input_PDA"), ConfirmWindowButtonType.Close, "", "", "");
        }

        private void _samsungService_ProgressEvent(PrepareRomStep step, long arg1, long arg2)
        {
            IsWaittingAnimation = false;
            // Step1 maps onto 0 to 100 and any other step onto 90 to 100. For example, 50 of 200
            // gives 25 in Step1 and 92.5 in a later step.
            TransmissionProgress = step == PrepareRomStep.Step1 ? arg1 * 100f / arg2 : 90 + arg1 * 10f / arg2;
            var totalSize = UnitConversion.UnitTool.GetFileSizeString(arg2, 2);
            // The current size is derived back from the percentage. In later steps it therefore
            // reads as at least 90% of arg2; for example, 92.5 of 200 shows 185.
            var currentSize = UnitConversion.UnitTool.GetFileSizeString((long)(arg2 * TransmissionProgress / 100.0), 2);
            TransmissionProgressTip = GetResourceValue("Download_Rom_Progress").Format(currentSize, totalSize, TransmissionProgress.ToString("0.00"));
        }

        public override void OnCommandStop()
        {
            // Declining the confirmation leaves the download running.
            if (!OpenConfirmationWindow(GetResourceValue("Repair_Download_Cancel"),ConfirmWindowButtonType.OkCancel,"","","")) 
            {
                return;
            }
            _isCancel = true;
            if (_samsungService != null)
            {
                _samsungService.Stop();
                _samsungService.ProgressEvent -= _samsungService_ProgressEvent;
                _samsungService.ErrorEvent -= _samsungService_ErrorEvent; ;
            }
            // A stop is tracked as its own result, because the completion callback skips tracking
            // once _isCancel is set.
            ModuleParameter.SubmitAction(EventAction.DownloadRom, TrackingLableType.Result, "Stop");
            OnBack();
        }
    }
}
