/*
 * Downloads an update archive as soon as the dialog opens and hands it to an external updater.
 * Download7z resets the UI state and then works on a background thread. It resolves the URL
 * (falling back to a fixed one), prepares a folder (falling back to the application folder) and
 * downloads the archive while progress callbacks update the bound text. Install copies Update.exe
 * to a temp folder, launches it with the archive path and application details, and shuts the
 * application down. _tempPath is shared: the download sets it to the archive path and Install
 * reads it, so Install depends on a finished download. Closing mid-download asks for confirmation,
 * and DialogClosed stops the transfer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using Core.Downloader;
using Core.Downloader.Business;
using Core.Tracing;
using Core.Tracing.Enum;
using Core.Tracing.GA4;
using Module.Base.ViewModel.DialogWindow;
using Project.Enums.Control;
using Project.Shell.Utilities;
using Prism.Commands;
using Prism.Services.Dialogs;
using Utilities;
using Utilities.ThreadInvoke;
using Utilities.AppTool;
using Utilities.Config;
using Utilities.Exceptions;
using Utilities.FileFolderDialog;
using Utilities.ProcessOperation;
using Utilities.TWeb;
using Resource.Utilities;

namespace Project.Shell.ViewModel.Window
{
    class UpdateViewModel : DialogWindowBase
    {
        #region 字段
        /// <summary>
        /// Appended to the download folder to form the final archive path.
        /// </summary>
        private string _fileName = "droidkit.7z";
        private string _7zUrl = "http://dl.example/droidkit.7z";
        private Core.Downloader.Business.Downloader _downloder;
        private Project.Shell.Utilities.ConfigManager configManager;
        private string _tempPath;
        #endregion


        #region 属性       
        public DelegateCommand CommandStart { get; }

        public DelegateCommand CommandRetry { get; }

        public DelegateCommand CommandUpdateFromWebsite { get; }

        private double updateProgress;
        public double UpdateProgress
        {
            get { return updateProgress; }
            set
            {
                // These setters raise change notification on every assignment, with no equality
                // check, so each progress callback refreshes the view.
                updateProgress = value;
                RaisePropertyChanged("UpdateProgress");
            }
        }

        private string downloadText;
        public string DownloadText
        {
            get { return downloadText; }
            set
            {
                downloadText = value;
                RaisePropertyChanged("DownloadText");
            }
        }

        private bool isDownloading;
        public bool IsDownloading
        {
            get { return isDownloading; }
            set
            {
                isDownloading = value;
                RaisePropertyChanged("IsDownloading");
            }
        }
        private bool isShowDownloadFailedPanel;
        public bool IsShowDownloadFailedPanel
        {
            get { return isShowDownloadFailedPanel; }
            set
            {
                isShowDownloadFailedPanel = value;
                RaisePropertyChanged("IsShowDownloadFailedPanel");
            }
        }
        #endregion



        public UpdateViewModel()
        {
            CommandStart = new DelegateCommand(InstallExcute);
            CommandRetry = new DelegateCommand(RestyExcute);
            CommandUpdateFromWebsite = new DelegateCommand(UpdateFromWebsiteExcute);
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);          
            Download7z();
        }

        private void UpdateFromWebsiteExcute()
        {
            WebTool.OpenWebPage(GetResourceValue("URL_Product"));
        }

        private void RestyExcute()
        {
            Download7z();
        }

        private void InstallExcute()
        {
            try
            {
                SubmitAction("Install Start", "Start");

                string localUpdatePath = System.IO.Path.Combine(Path.GetTempPath(), "calriVio", GetResourceValue("Software_Name"));

                // Copies the updater from the application's base directory into the temp folder,
                // so that it runs from outside that directory. If the source is missing, only a
                // warning is traced.
                CopyFile("Update.exe", "Update.exe", localUpdatePath);                              

                System.Text.StringBuilder args = new System.Text.StringBuilder();

                // Builds one quoted argument of four semicolon-separated fields: archive path,
                // executable name, base directory and error-log folder. For example:
                // "<temp>\calriVio\Update\droidkit.7z;App.exe;<base>\;<appdata>\ErrorLog". The
                // quotes stop spaces in the paths from splitting it.
                args.Append("\"") ;

                args.Append(_tempPath + ";");

                args.Append(AppDomain.CurrentDomain.FriendlyName + ";");

                args.Append(AppDomain.CurrentDomain.BaseDirectory + ";");

                args.Append(System.IO.Path.Combine(ApplicationTool.GetAPPDATAPath(), "ErrorLog") + "\"");

                string errorMessage = "";

                // The callback only records the failure message. It is reported below after
                // shutdown has been requested.
                ProcessTool.RunProgress(Path.Combine(localUpdatePath, "Update.exe"), args.ToString(), true, (ProcessException error) =>
                {
                    errorMessage = error.Message;
                });

                Application.Current.Shutdown();

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    SubmitAction("Install Errort", errorMessage);
                }                
            }
            catch(Exception ex)
            {
                // A failure before Shutdown (during copy or launch) is only traced, and the
                // application keeps running.
                Trace.TraceError("Start update exe fialed: " + ex.Message);
            }            
        }


        private void CopyFile(string fileName, string tarName, string targetFolder)
        {
            Directory.CreateDirectory(targetFolder);

            string currentFIle = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

            string targetFile = Path.Combine(targetFolder, tarName);

            if (File.Exists(currentFIle))
            {
                File.Copy(currentFIle, targetFile, true);
            }
            else
            {
                Trace.TraceWarning("Update: file noe exists, " + currentFIle);
            }
        }


        private void Download7z()
        {
            // The UI state is reset first, so a retry starts at zero with the failure panel
            // hidden.
            IsShowDownloadFailedPanel = false;
            IsDownloading = true;
            UpdateProgress = 0;
            DownloadText = string.Format(GetResourceValue("MSG_App_Downloading"), "0");
            FunctionInvoke.InvokeByThread(() =>
            {
                configManager = new ConfigManager();
                string downloadUrl = configManager.DownLoadURL();
                Trace.TraceInformation("downloadUrl : " + downloadUrl);
                     // Rebuilt from the temp folder on each attempt, so a retry does not append
                     // the file name a second time.
                     _tempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "calriVio", "Update");               
                if (string.IsNullOrEmpty(downloadUrl))
                {
                    downloadUrl = "https://resources.example/product/droidkit.7z";
                }
                try
                {
                    System.IO.Directory.CreateDirectory(_tempPath);
                }
                catch (Exception ex)
                {
                    // If the temp folder cannot be created, an Update folder under the
                    // application's base directory is used instead.
                    _tempPath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Update");
                    System.IO.Directory.CreateDirectory(_tempPath);
                }
                
                _tempPath = System.IO.Path.Combine(_tempPath, _fileName);

                bool result = configManager.DownloadFile(downloadUrl, _tempPath, DownloadProgress);

                // Success requires both a true result and the file actually existing at the target
                // path.
                if (result && File.Exists(_tempPath))
                {
                    DownloadSuccess();
                }
                else
                {
                    DownloadFailed();
                }
            }, "Install", true, e => DownloadFailed());
        }

        private void DownloadProgress(double arg1, long arg2, double arg3, string arg4)
        {
            // The first callback value is rounded to two places and shown with two decimals; for
            // example, 37.456 becomes 37.46 and displays as "37.46". The other arguments are
            // ignored.
            arg1 = Math.Round(arg1, 2);
            UpdateProgress = arg1;
            DownloadText = string.Format(ResourceManager.GetResourceValue("MSG_App_Downloading"), arg1.ToString("0.00"));
        }

        private void _downloder_DownloadingCallback(object sender, DownloadingInfoEventArgs e)
        {
            // Same rounding as the progress callback, but formatted without a fixed decimal
            // pattern.
            double p = Math.Round((double)e.CurrentProgressInPercent, 2);
            UpdateProgress = p;
            DownloadText = string.Format(GetResourceValue("MSG_App_Downloading"), p);
        }

        private void DownloadFailed()
        {
            IsShowDownloadFailedPanel = true;
            IsDownloading = false;
        }

        private void DownloadSuccess()
        {
            IsShowDownloadFailedPanel = false;
            IsDownloading = false;
            DownloadText = GetResourceValue("MSG_App_DownloadComplete");
        }

        private void SubmitAction(string actionName, string actionParams)
        {
            TracingUserAction.Instance.SubmitAction(EventCategory.SoftwareUpdate, actionName, actionParams);
        }

        /// <summary>
        /// Null-conditional calls, because configManager exists only after a download thread has
        /// started.
        /// </summary>
        public override void DialogClosed()
        {
            configManager?.StopDownload();
            _downloder?.Stop();
        }

        public override bool CanClose()
        {
            // While a download is running, the close is refused only when the confirmation returns
            // false.
            if (IsDownloading)
            {
                if (OpenConfirmationWindow(GetResourceValue("MSG_App_ExitConfirm"), "") == false)
                {
                    return false;
                }
            }
            return true;
        }

    }
}
