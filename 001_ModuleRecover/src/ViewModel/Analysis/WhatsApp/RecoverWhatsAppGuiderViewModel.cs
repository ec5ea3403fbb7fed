/*
 * Runs a guide page shown before WhatsApp recovery on a connected Android device. On navigation it
 * stores the module parameter, reads the current device, resets the step counters and fills the
 * title, description, warning and image from resource keys. Next marks that device data must be
 * read and moves to the recovery view; for two specific brands a debug dialog must first be
 * confirmed. The constructor subscribes to device disconnection, and each navigation away (Next,
 * back or disconnection) unsubscribes first. Helper methods query the device through BuildAndroid,
 * move whatsAppStep to a next or fallback stage, and show confirmation windows on the main thread
 * when a check fails.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using Module.Base.ViewModel.Module;
using Prism.Commands;
using Prism.Regions;
using Resource.Utilities;
using Service.Android.Connection;
using Utilities.ThreadInvoke;
using Utilities.WPF.UI;
using Prism.Services.Dialogs;
using Module.Recover.Model;
using Project.AndroidData.Connect;
using calriVio.Service.WhatsAppTransfer.BuildData;
using Module.Base.Enums;
using Project.Enums.Control.ConfirmWindow;
using Project.Enums.Control;
using Utilities.TWeb;

namespace Module.Recover.ViewModel.Analysis.WhatsApp
{
    public class RecoverWhatsAppGuiderViewModel : ModuleBase
    {

        #region Fields

        /// <summary>
        /// Reset to 1 each time the page is entered, with the total set to 4 at the same point.
        /// </summary>
        private int CurrentGuiderStep = 1;
        private int AllGuiderStep = 1;
        /// <summary>
        /// Stage of the guide: set to GotoWhatsApp on navigation, then advanced by a check helper
        /// on success or set to a fallback stage on failure.
        /// </summary>
        public WhatsAppStepMode whatsAppStep;
        protected String TargetDevieID;
        protected String CurrentDeviceName;
        protected String TargetDeviceName;
        protected Boolean ChecktargetWhatsapp;
        protected bool checkfinish;
        /// <summary>
        /// Set after the custom build is uninstalled; CheckRestore reads it once to choose
        /// GotoWhatsApp and the install prompts, then clears it.
        /// </summary>
        bool clickBackAndReInstall;
        bool installWhatsapp;

        #endregion

        #region Properties

        /// <summary>
        /// Captured in OnNavigatedTo; OnNext and InitionPanel dereference it, so navigation must
        /// have happened with a device connected.
        /// </summary>
        AdbDevice _CurrentDevice;

        private string title;

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value, "Title"); }
        }

        String _nextTip;

        public String NextTip
        {
            get { return _nextTip; }
            set { SetProperty(ref _nextTip, value, "NextTip"); }
        }

        string description;

        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value, "Description"); }
        }

        string warning;

        public string Warning
        {
            get { return warning; }
            set {
                SetProperty(ref warning, value, "Warning");
                // Keeps the warning panel in step with its text: null or empty hides it, any other
                // text shows it.
                WarningVisibility = !String.IsNullOrEmpty(value);
            }
        }

        bool warningVisibility;

        public bool WarningVisibility
        {
            get { return warningVisibility; }
            set { SetProperty(ref warningVisibility, value, "WarningVisibility"); }
        }

        bool flag;

        ImageSource _StepImage;
        public ImageSource StepImage
        {
            get { return _StepImage; }
            set { SetProperty(ref _StepImage, value, "StepImage"); }
        }

        bool _IsChecking;

        public bool IsChecking
        {
            get { return _IsChecking; }
            set { SetProperty(ref _IsChecking, value, "IsChecking"); }
        }
        #endregion
        /// <summary>
        /// Cast from ModuleParameter in OnNavigatedTo; OnNext writes through it, so navigation must
        /// have run first.
        /// </summary>
        private RecoverModuleParameter recoverModuleParameter { set; get; }
        #region Events

        /// <summary>
        /// Starts as an empty lambda so it can be raised without a null check.
        /// </summary>
        public event Action<Boolean> GuiderResultEvent = (e) => { };

        #endregion

        #region Lifetime
        public DelegateCommand NextWStepCommand { get; }
        public DelegateCommand HelpCommand { get; }
        public DelegateCommand<BuildAndroid> BackAndReInstallCommand { get; }
        public RecoverWhatsAppGuiderViewModel()
        {
            NextWStepCommand = new DelegateCommand(OnNext);
            HelpCommand = new DelegateCommand(OnHelp);
            BackAndReInstallCommand = new DelegateCommand<BuildAndroid>(OnBackAndReInstall);
            // Paired with UnregistEvent before every navigation away, so the handler is not left
            // attached to a page that is gone.
            RegistEvent();
        }

        private void OnHelp()
        {
            OpenSupportDialogWindow(0, false, "");
        }

        public void OnNext()
        {
            // Set before the brand check so the recovery view reads data whichever path leads
            // there.
            recoverModuleParameter.whatsAppRecoveryParameter.IsNeedReadData = true;
            // Upper-casing makes the match case-insensitive: a brand reported in mixed case still
            // equals its all-capitals form.
            if ("XIAOMI".Equals(_CurrentDevice.Brand.ToUpper())
                || "HUAWEI".Equals(_CurrentDevice.Brand.ToUpper()))
            {
                DialogParameters parameters = new DialogParameters();
                parameters.Add("WhatsApp_Debug_BrandType", _CurrentDevice.Brand);
                // Navigates only if the dialog returns true; otherwise the page stays open and
                // subscribed, and the return skips the general path.
                if (this.OpenDialogWindow(Project.Enums.Control.DialogWindowName.WhatsApp_Restore_Debug, parameters, ""))
                {
                    UnregistEvent();
                    RequestNavigate("Recover_SwitchFunction", Project.Enums.Control.NavigationName.RecoverWhatsApp);
                }
                return;
                
            }
            // Unsubscribing first keeps a later disconnection from triggering this page's redirect
            // to the main view.
            UnregistEvent();
            RequestNavigate("Recover_SwitchFunction", Project.Enums.Control.NavigationName.RecoverWhatsApp);


        }

        /// <summary>
        /// Returns true when the device reports the restore done or the no-restore dialog returns
        /// true. Otherwise it sets the stage: GotoWhatsApp with install prompts if the user chose
        /// back-and-reinstall, else WhatsAppRestore. The flag is then cleared so the choice affects
        /// only one check.
        /// </summary>
        private bool CheckRestore(BuildAndroid buildAndroid)
        {
            if (buildAndroid.CheckRestore())
            {
                return true;
            }
            else if (CreateNoRestoreDialog())
            {
                return true;
            }
            else
            {
                whatsAppStep = clickBackAndReInstall ? WhatsAppStepMode.GotoWhatsApp : WhatsAppStepMode.WhatsAppRestore; ;
                if (clickBackAndReInstall)
                {
                    Title = string.Format(GetResourceValue("AndroidWhatspp_install_alertTitle"), TargetDeviceName);
                    Description = GetResourceValue("AndroidWhatspp_install_alertSubTitle");
                    StepImage = GetImageSourceValue("IMG_Ex_wts_step2");
                }
                clickBackAndReInstall = false;
                return false;
            }
        }

        private bool CreateNoRestoreDialog()
        {
            bool res = false;
            var title = GetResourceValue("AndroidWhatspp_Restore_alertTitle");
            // The TextBlock is a WPF control, so it is built and shown on the UI thread.
            FunctionInvoke.InvokeByMainThread(() =>
            {
                TextBlock txt = new TextBlock()
                {
                    Foreground = GetBrushValue("Brush_Foreground_Normal"),
                    TextWrapping = System.Windows.TextWrapping.Wrap,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                };
                txt.Text = GetResourceValue("AndroidWhatspp_Restore_alertSubTitle1");
                res = OpenConfirmationWindow(txt, title, ConfirmWindowButtonType.Middle, "", "", "");
            });
            return false;
        }


        /// <summary>
        /// Uninstalls the custom build and records the choice, which changes the next CheckRestore
        /// outcome.
        /// </summary>
        private void OnBackAndReInstall(BuildAndroid buildAndroid)
        {
            buildAndroid.UninstallCustomWhatsapp();
            clickBackAndReInstall = true;
        }

        /// <summary>
        /// With storage permission granted, the stage moves to WhatsAppRestore. Without it, the
        /// app's info screen opens on the device and an explanation is shown. The stage stays
        /// OpenPermission so the check repeats.
        /// </summary>
        private bool OpenPermission(BuildAndroid buildAndroid)
        {
            if (buildAndroid.CheckOpenStoragePermission())
            {
                whatsAppStep = WhatsAppStepMode.WhatsAppRestore;
                return true;
            }
            else
            {
                buildAndroid.OpenWhatsAppInfo();

                var title = GetResourceValue("AndroidWhatspp_Permisson_alertTitle");
                var txt = GetResourceValue("AndroidWhatspp_Permisson_alertSubTitle");
                OpenConfirmationWindow(txt, title, ConfirmWindowButtonType.Left, "", "", "");
                whatsAppStep = WhatsAppStepMode.OpenPermission;
                return false;

            }
        }

        /// <summary>
        /// Three outcomes. App present with a backup: stage WhatsAppBackup, returns true. App
        /// present without a backup: alert shown, stage unchanged, false. App missing: alert shown,
        /// stage set to GotoWhatsApp inside the main-thread callback, false.
        /// </summary>
        private bool Backup(BuildAndroid buildAndroid)
        {
            if (buildAndroid.CheckAndroidWhatsappExist())
            {
                if (buildAndroid.CheckBackup())
                {
                    whatsAppStep = WhatsAppStepMode.WhatsAppBackup;
                    return true;
                }
                else
                {
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        string title = string.Format(GetResourceValue("AndroidWhatspp_NoBackup_AlertTitle"), TargetDeviceName);
                        var message = GetResourceValue("AndroidWhatspp_NoBackup_AlertSubTitle");

                        OpenConfirmationWindow(message, title, ConfirmWindowButtonType.Left, "", "", "");

                    });
                    return false;
                }
            }
            else
            {
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    string message = string.Format(GetResourceValue("whatsapp_notInstall_alert"));
                    OpenConfirmationWindow(message, ConfirmWindowButtonType.Left, "", "", "");
                    whatsAppStep = WhatsAppStepMode.GotoWhatsApp;
                });
                return false;
            }


        }

        /// <summary>
        /// Tries the specific build only when the type check returns 0 or 1; a successful install
        /// moves the stage to WhatsAppRestore. Any other status, or a failed install, returns false
        /// and leaves the stage unchanged.
        /// </summary>
        private bool installEnhancedWhatsapp(BuildAndroid buildAndroid)
        {

            var status = buildAndroid.CheckAndroidWhatsappType();
            if (status == 0 || status == 1)
            {
                if (buildAndroid.InstallSpecificWhatsApp())
                {
                    whatsAppStep = WhatsAppStepMode.WhatsAppRestore;
                    return true;
                }
            }


            return false;

        }

        /// <summary>
        /// Attached in the constructor, detached in UnregistEvent.
        /// </summary>
        private void RegistEvent()
        {
            AndroidConnect.Instance.DeviceDisconnectedEvent += Connection_DeviceDisConnectingEvent;
        }
        private void UnregistEvent()
        {
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Connection_DeviceDisConnectingEvent;
        }

        /// <summary>
        /// Detaches itself before redirecting, so the redirect runs at most once for this page.
        /// </summary>
        void Connection_DeviceDisConnectingEvent(AdbDevice obj)
        {
            UnregistEvent();
            RequestNavigate("Recover_SwitchFunction", Project.Enums.Control.NavigationName.RecoverMain);

        }

        /// <summary>
        /// Runs the base back handling, then the same cleanup and redirect as on disconnection.
        /// </summary>
        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            UnregistEvent();
            RequestNavigate("Recover_SwitchFunction", Project.Enums.Control.NavigationName.RecoverMain);

        }

        /// <summary>
        /// Status 2 or 3 needs no install and goes straight to OpenPermission. Any other status
        /// uninstalls the official app, then installs the specific build. If either step fails, the
        /// uninstall help text is shown and the stage falls back to WhatsAppBackup. Example: status
        /// 0 with a failed uninstall gives the dialog, WhatsAppBackup and false.
        /// </summary>
        private bool InstallEnhanced(BuildAndroid buildAndroid)
        {
            var status = buildAndroid.CheckAndroidWhatsappType();

            if (status == 2 || status == 3)
            {
                whatsAppStep = WhatsAppStepMode.OpenPermission;
                return true;
            }
            else if (buildAndroid.UninstallOfficalWhatsapp())
            {
                if (buildAndroid.InstallSpecificWhatsApp())
                {
                    whatsAppStep = WhatsAppStepMode.OpenPermission;
                    return true;
                }
            }

            FunctionInvoke.InvokeByMainThread(() =>
            {
                OpenConfirmationWindow(CreateUninstallApkText(), ConfirmWindowButtonType.Left, "", "", "");
            });
            whatsAppStep = WhatsAppStepMode.WhatsAppBackup;
            return false;
        }

        /// <summary>
        /// Builds clickable help text whose link runs OnClick; the brush and style come from
        /// application resources.
        /// </summary>
        private TextBlock CreateUninstallApkText()
        {
            return UITool.CreateClickTextBlock(GetResourceValue("AndroidWhatspp_uninstall_alertTitle"),
                      GetBrushValue("Brush_Foreground_Normal"),
                      "XXXX",
                      GetResourceValue("iTunes_fullDiskAccess_help"),
                      new DelegateCommand(OnClick),
                      "StyleFontButton",
                      default(System.Windows.Thickness));
        }

        /// <summary>
        /// Hands a support FAQ address to WebTool.
        /// </summary>
        private void OnClick()
        {
            WebTool.OpenWebPage("https://support.example/faq/transfer-faqs.htm#quescate13");
        }

        /// <summary>
        /// Order matters: the stage and parameter are set, and the device is read, before
        /// InitionPanel uses _CurrentDevice.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            whatsAppStep = WhatsAppStepMode.GotoWhatsApp;
            recoverModuleParameter = (RecoverModuleParameter)ModuleParameter;
            _CurrentDevice = AndroidConnect.Instance.GetDevice;
            InitionPanel();
        }
        private void InitionPanel()
        {
            initionIMage();

            CurrentGuiderStep = 1;
            ChecktargetWhatsapp = false;
            AllGuiderStep = 4;
            // Read from the connected device's info; the title below inserts it into its format
            // string.
            TargetDeviceName = _CurrentDevice.DeviceInfo.deviceName;

            // The inner Format puts the device name into the resource's placeholder, and the outer
            // call formats that result again.
            Title = string.Format(string.Format(GetResourceValue("WhatsAppGuider_Step1_Tilte"), TargetDeviceName));
            Description = GetResourceValue("WhatsAppGuider_Step1_Tip");
            Warning = GetResourceValue("WhatsAppGuider_Step1_Warning");
            NextTip = GetResourceValue("Button_Next");
        }
        string _cultureName;
        /// <summary>
        /// Picks a culture name from the UI language. The eight listed languages keep their enum
        /// name, for example ja gives "ja". tw, en, es and any unlisted value stay "en".
        /// </summary>
        private void initionIMage()
        {
            _cultureName = "en";
            var _selectedlan = LanguageSwitchTool.Instance.GetLanguageType();
            switch (_selectedlan)
            {
                case LanguageType.ar:
                case LanguageType.pt:
                case LanguageType.zh:
                case LanguageType.fr:
                case LanguageType.de:
                case LanguageType.it:
                case LanguageType.ja:
                case LanguageType.kr:
                    _cultureName = _selectedlan.ToString();
                    break;
                case LanguageType.tw:
                case LanguageType.en:
                    case LanguageType.es:
                    break;
            }
            // The image key is the same for every language.
            StepImage = GetImageSourceValue($"WhatsApp_Backup_GuideIMG");

        }
        #endregion
    }
}
