/*
 * Shows the iOS connection help dialog and checks for a driver condition in the background. On
 * open it records a view event, starts a WMI scan of plug-and-play devices without waiting for it,
 * and builds two link text blocks. One link opens a web page; the other closes this guide and
 * opens the transfer-install tips dialog. The scan sets IsNeedUninstallDriver when it finds a
 * working libusb-win32 device whose manufacturer contains "Apple", so a binding on that flag can
 * change after the dialog is already visible.
 */
using Project.Enums.Control;
using Prism.Commands;
using Prism.Services.Dialogs;
using System;
using System.Management;
using System.Threading.Tasks;
using System.Windows.Input;
using Utilities.TWeb;
using Utilities.ThreadInvoke;
using Utilities.WPF.UI;

namespace Module.Base.ViewModel.DialogWindow
{
    public class AppleGuideViewModel : DialogWindowBase
    {
        #region private

        private object _fourthContent;
        private object _fifthContent;
        /// <summary>
        /// Starts false and is only ever set to true, by CheckDriver. Nothing in this class resets
        /// it.
        /// </summary>
        private bool isNeedUninstallDriver = false;

        #endregion

        #region public properties

        public object FourthContent
        {
            get { return _fourthContent; }
            set
            {
                SetProperty(ref _fourthContent, value);
            }
        }

        public object FifthContent
        {
            get { return _fifthContent; }
            set
            {
                SetProperty(ref _fifthContent, value);
            }
        }

        public bool IsNeedUninstallDriver
        {
            get { return isNeedUninstallDriver; }
            set
            {
                SetProperty(ref isNeedUninstallDriver, value);
            }
        }


        #endregion

        #region Command

        public ICommand CommandOK { get; set; }

        #endregion

        public AppleGuideViewModel()
        {
            this.CommandOK = new DelegateCommand(OnOK);
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            Core.Tracing.TracingUserAction.Instance.SubmitAction(Core.Tracing.Enum.EventCategory.DialogView, Core.Tracing.Enum.EventAction.Overall, "OS: iOS");
            // CheckDriver is async void, so it runs fire-and-forget: the link texts below are
            // built without waiting for the device scan.
            this.CheckDriver();
            FourthContent = UITool.CreateClickTextBlock(GetResourceValue("iOSConnect_Alert_Tip4"), GetBrushValue(ResourceBrush.BrushForegroundExplian), "{0}", GetResourceValue("iOSConnect_Alert_Tip4_Link"),
                new DelegateCommand(() => { WebTool.OpenWebPage(GetResourceValue("iOSConnect_Alert_Tip4_Link_URL")); }));


            FifthContent = UITool.CreateClickTextBlock(GetResourceValue("iOSConnect_Alert_Tip5"), GetBrushValue(ResourceBrush.BrushForegroundExplian), "{0}", GetResourceValue("iOSConnect_Alert_Tip5_Link"),
                new DelegateCommand(() => { this.CloseDialog(); OpenDialogWindow(DialogWindowName.InstallTransferToDeviceTipsWindow, "", true); }));

        }

        /// <summary>
        /// Runs the WMI query in a thread-pool task. A device counts only if all three checks pass:
        /// Status is "OK", PNPClass is exactly "libusb-win32 devices", and Manufacturer contains
        /// "Apple". A null property fails its check through the null-conditional calls. The loop
        /// stops at the first match. Any exception from the query is caught and only logged as a
        /// warning, leaving the flag unchanged.
        /// </summary>
        private async void CheckDriver()
        {
            await Task.Run(() =>
            {
                try
                {
                    ManagementObjectSearcher q = new ManagementObjectSearcher("select * from win32_pnpentity");

                    foreach (ManagementBaseObject item in q.Get())
                    {
                        if (item["Status"]?.ToString() == "OK")
                        {
                            if (item["PNPClass"]?.ToString() == "libusb-win32 devices")
                            {
                                if (item["Manufacturer"]?.ToString().Contains("Apple") == true)
                                {
                                    IsNeedUninstallDriver = true;
                                    break;
                                }
                            }
                        }
                    }

                    // Logs the outcome either way, for example "has libusb driver: False" when no
                    // device matched.
                    WriteWarning($"has libusb driver: {IsNeedUninstallDriver}");
                }
                catch (Exception ex)
                {
                    WriteWarning($"check has libusb driver ex: " + ex.Message);
                }
            });
        }

        private void OnOK()
        {
            this.CloseDialog();
        }
    }
}
