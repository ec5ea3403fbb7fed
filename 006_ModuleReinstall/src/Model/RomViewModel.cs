/*
 * Backs one Samsung ROM entry in a firmware list. It shows the entry's version, size, region and
 * PDA match, and drives finding, downloading, opening, stopping and deleting the package on disk.
 * The injected ISamsungService does the file and network work. Decisions that involve the owning
 * list are raised as events for the owner to answer: confirming a stop, deleting, allowing one
 * download at a time, and reacting to selection and updates. ZipRomPath moves together with
 * IsShowDownload and IsDownloaded: an empty path goes with the download button shown, and a
 * verified path goes with it hidden. CheckRomExists reads Model, Region, PDACode and
 * SamsungRomModel, so these are set before it can find a stored package.
 */
using Core.Connection.Android.Model;
using Core.Samsung.Enums;
using Core.Samsung.Interface;
using Core.Samsung.Model;
using Core.Samsung.Service;
using Core.Tracing.Enum;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;

namespace Module.Reinstall.Model
{
    public class RomViewModel : Module.Base.ViewModel.Module.ModuleBase
    {
        /// <summary>
        /// Performs the path lookups, downloads, stops and completeness checks. StartDownload hooks
        /// its progress events only for the length of one download.
        /// </summary>
        ISamsungService _samsungService;

        /// <summary>
        /// Lets the owner delete the file and report whether that worked. The item returns to the
        /// downloadable state only when the answer is true.
        /// </summary>
        public event Func<RomViewModel, bool> DeleteRomEvent;
        public event Action<RomViewModel> UpdateItemEvent;
        public event Action<bool> DownloadEvent;
        public event Action<RomViewModel> SelectItemChangedEvent;
        public event Action MoreThanOneDownloadAlertEvent;
        /// <summary>
        /// IsConfirmStopEvent and IsDownloadingEvent are questions put to the owner. OnStop treats
        /// a missing confirm handler as a refusal. OnDownload invokes IsDownloadingEvent without a
        /// null check, so a handler must be attached before DownloadCommand runs.
        /// </summary>
        public event Func<bool> IsConfirmStopEvent;
        public event Func<bool> IsDownloadingEvent;
        /// <summary>
        /// Path of the verified ROM package. A null or empty value means there is no usable
        /// package.
        /// </summary>
        public string ZipRomPath { get; set; }
        public bool IsHasUrl { get; set; }
        public string Model { get; set; }

        string _version;
        public string Version
        {
            get => _version;
            set => SetProperty(ref _version, value);
        }

        string _name;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        string _size;
        public string Size
        {
            get => _size;
            set => SetProperty(ref _size, value);
        }

        bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            // The selection event fires on every set, even when the value is unchanged and
            // SetProperty raises no change notification.
            set
            {
                SetProperty(ref _isSelected, value);
                SelectItemChangedEvent?.Invoke(this);
            }
        }

        double _progress;
        public double Progress
        {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }

        string _progresstip;
        public string ProgressTip
        {
            get => _progresstip;
            set => SetProperty(ref _progresstip, value);
        }

        bool _isShowProgress;
        public bool IsShowProgress
        {
            get => _isShowProgress;
            set => SetProperty(ref _isShowProgress, value);
        }

        /// <summary>
        /// Starts true, so the download button shows until CheckRomExists finds a package or a
        /// download begins.
        /// </summary>
        private bool _isShowDownload = true;
        public bool IsShowDownload
        {
            get => _isShowDownload;
            set => SetProperty(ref _isShowDownload, value);
        }

        bool _isDownloaded = false;
        public bool IsDownloaded
        {
            get => _isDownloaded;
            set => SetProperty(ref _isDownloaded, value);
        }

        string _pdacode;
        public string PDACode
        {
            get => _pdacode;
            set => SetProperty(ref _pdacode, value);
        }

        bool _pdacodeMatched;
        public bool PdacodeMatched
        {
            get => _pdacodeMatched;
            set => SetProperty(ref _pdacodeMatched, value);
        }

        string _region;
        public string Region
        {
            get => _region;
            set => SetProperty(ref _region, value);
        }
        /// <summary>
        /// Set at the start of a download and cleared by the first progress report, so the view can
        /// show activity before any sizes are known.
        /// </summary>
        bool _isWaittingAnimation = false;
        public bool IsWaittingAnimation
        {
            get => _isWaittingAnimation;
            set => SetProperty(ref _isWaittingAnimation, value);
        }

        public DelegateCommand<RomViewModel> SelectCommand { get; set; }
        public RomViewModel(ISamsungService samsungService)
        {
            _samsungService = samsungService;
            DownloadCommand = new DelegateCommand(OnDownload);
            ShowBackupCommand = new DelegateCommand(OnShow);
            DeleteCommand = new DelegateCommand(OnDelete);
            // Passes the command parameter to UpdateItemEvent, and that parameter is not
            // necessarily this item.
            SelectCommand = new DelegateCommand<RomViewModel>((p) => { UpdateItemEvent?.Invoke(p); });
            StopDownloadCommand = new DelegateCommand(OnStop);
        }
        private void OnStop()
        {
            if (IsConfirmStopEvent == null || !IsConfirmStopEvent.Invoke())
            {
                return;
            }
            // Runs only after the owner confirms. It then clears the path and puts the item back
            // in its idle download state.
            _samsungService.Stop();
            ZipRomPath = "";
            IsShowDownload = true;
            IsDownloaded = false;
            IsShowProgress = false;
        }
        public void CheckRomExists()
        {
            // path
            var favFolder = System.IO.Path.Combine(Utilities.AppTool.ApplicationTool.GetFirmwarePath(), "Reinstall", "SamsungROM", (Model + Region + PDACode).GetHashCode().ToString());
            var existsRomFile = _samsungService.GetRomPath(favFolder, SamsungRomModel);
            Utilities.ZIP_7z.ZIP_7z ziper = new Utilities.ZIP_7z.ZIP_7z();

            // The package counts as present only when the path is non-empty, the file exists and
            // the 7z completeness check passes. In every other case the item's state is left as it
            // was.
            if (!string.IsNullOrEmpty(existsRomFile)
                && System.IO.File.Exists(existsRomFile) && ziper.Completeness(existsRomFile))
            {
                ZipRomPath = existsRomFile;
                IsShowDownload = false;
                IsDownloaded = true;
                UpdateItemEvent?.Invoke(this);
            }
        }

        public RomInfo SamsungRomModel { get; set; }
        private void OnShow()
        {
            if (string.IsNullOrEmpty(ZipRomPath) || !System.IO.File.Exists(ZipRomPath))
            {
                System.Diagnostics.Trace.TraceWarning("Rom not exists!");
                return;
            }
            Utilities.Win32.WindowsTool.OpenInFolder(System.IO.Path.GetDirectoryName(ZipRomPath), "");
        }
        private void OnDelete()
        {
            // A package that is already gone resets the item without asking the owner to delete
            // anything.
            if (string.IsNullOrEmpty(ZipRomPath) || !System.IO.File.Exists(ZipRomPath))
            {
                System.Diagnostics.Trace.TraceWarning("Rom not exists!");
                IsShowDownload = true;
                IsDownloaded = false;
                UpdateItemEvent?.Invoke(this);
                return;
            }
            // The owner does the actual deletion. With no handler attached, or with a false
            // answer, the item keeps its downloaded state.
            if (DeleteRomEvent != null && DeleteRomEvent.Invoke(this))
            {
                IsShowDownload = true;
                IsDownloaded = false;
                UpdateItemEvent?.Invoke(this);
            }
            
        }
        private void OnDownload()
        {
            // Allows one download at a time. If the owner reports one already running, the alert
            // is raised and this item goes back to its idle download state.
            if (IsDownloadingEvent.Invoke())
            {
                MoreThanOneDownloadAlertEvent?.Invoke();
                IsShowDownload = true;
                IsDownloaded = false;
                IsShowProgress = false;
                return;
            }
            // DownloadEvent brackets the work. It reports true before the thread starts and false
            // from the callback passed as InvokeByThread's last argument.
            DownloadEvent?.Invoke(true);
            Utilities.ThreadInvoke.FunctionInvoke.InvokeByThread(() => {
                StartDownload(); 
            }, "Reinstall_Download_Rom", (Action<string>)null,
            (final) => { DownloadEvent?.Invoke(false); });
        }
        /// <summary>
        /// Runs on the background thread and blocks inside the service call until that call returns
        /// a path or nothing.
        /// </summary>
        private void StartDownload()
        {
            Progress = 0;
            ProgressTip = "";
            IsWaittingAnimation = true;

            IsShowDownload = false;
            IsShowProgress = true;
            IsHasUrl = true;

            // The service saves the package in the folder under SamsungROM named by the hash of
            // model, region and PDA, the one CheckRomExists searches.
            var favFolder = System.IO.Path.Combine(Utilities.AppTool.ApplicationTool.GetFirmwarePath(), "Reinstall", "SamsungROM");

            // The handlers are attached for this call only and removed after it. This keeps later
            // downloads through the same service instance from reporting into this item or
            // stacking duplicate handlers.
            _samsungService.ProgressEvent += _samsungService_ProgressEvent;
            _samsungService.ErrorEvent += _samsungService_ErrorEvent;

            ZipRomPath = _samsungService.StartDownload(EventCategory.Work, SamsungRomModel, favFolder);

            _samsungService.ProgressEvent -= _samsungService_ProgressEvent;
            _samsungService.ErrorEvent -= _samsungService_ErrorEvent;

            if (string.IsNullOrEmpty(ZipRomPath)) { IsHasUrl = false; }
            else { IsHasUrl = true; }

            // A returned path must still point to an existing file that passes the service's
            // completeness check. On failure the path is cleared, the download button comes back
            // and no UpdateItemEvent is raised.
            if (string.IsNullOrEmpty(ZipRomPath) || !System.IO.File.Exists(ZipRomPath) || !_samsungService.CheckRomCompleteness(ZipRomPath))
            {
                System.Diagnostics.Trace.TraceError("Download rom error.");
                ZipRomPath = "";
                IsShowDownload = true;
                IsDownloaded = false;
            }
            else
            {
                IsShowDownload = false;
                IsDownloaded = true;
                UpdateItemEvent?.Invoke(this);
            }
            // The progress bar is hidden after both success and failure.
            IsShowProgress = false;
        }
        private void _samsungService_ErrorEvent(RomGetError obj)
        {
            
        }
        private void _samsungService_ProgressEvent(PrepareRomStep step, long arg1, long arg2)
        {
            IsWaittingAnimation = false;
            // ReadInfo maps arg1/arg2 onto 0–100, and any other step maps onto 90–100. For
            // example, ReadInfo with 50 of 200 gives 25, while another step with 1 of 2 gives 95.
            Progress = step == PrepareRomStep.ReadInfo ? (double)arg1 * 100 / (double)arg2 : 90 + (double)arg1 * 10 / (double)arg2;

            string totalSizeString = Utilities.UnitConversion.UnitTool.GetFileSizeString(arg2, 2);
            // The downloaded size is worked back from Progress rather than taken from arg1. So a
            // non-ReadInfo step reporting 0 of 1000 shows 900 of 1000, since Progress is already
            // 90.
            var downloadSize = (long)((double)arg2 * Progress / 100.0);
            string downloadSizeString = Utilities.UnitConversion.UnitTool.GetFileSizeString(downloadSize, 2);
            ProgressTip = $"{downloadSizeString} / {totalSizeString}, {Progress.ToString("0.00")}%";
        }

        public DelegateCommand ShowBackupCommand { get; }
        public DelegateCommand DeleteCommand { get; }
        public DelegateCommand DownloadCommand { get; }
        public DelegateCommand StopDownloadCommand { get; }
    }
}
