using Core.Downloader.Business;
using Core.Tracing;
using Core.Tracing.Enum;
using Core.Tracing.GA4;
using Core.Tracing.GA4.Model;
using CommonServiceLocator;
using Module.Base;
using Module.Base.Activity.Control;
using Module.Base.Activity.Enum;
using Module.Base.Activity.Model;
using Module.Base.Model;
using Module.Base.Utilities;
using Module.Base.ViewModel.Module;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Services.Dialogs;
using Project.AndroidData.Connect;
using Project.AndroidData.Connect.Enums;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Project.Events;
using Project.Events.EnableChanged;
using Project.Shell.Controls;
using Project.Shell.Model;
using Project.Shell.Model.Update;
using Project.Shell.Utilities;
using Project.Shell.Utilities.UpdateConfig;
using Resource.Utilities;
using Service.Android.Connection;
using Service.DllResSvrLibrary;
using Service.DllResSvrLibrary.Model;
using Service.DllResSvrLibrary.Resister;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Utilities;
using Utilities.AppTool;
using Utilities.Exceptions;
using Utilities.ProcessOperation;
using Utilities.ThreadInvoke;
using Utilities.TWeb;
using GA4Service = Core.Tracing.GA4.GA4Service;


namespace Project.Shell;
internal class MainWindowViewModel : ModuleBase
{
    private Timer gcTimer;

    private Timer diskTimer;

    private bool isClosing;

    private bool isMainPage = true;
    public bool IsMainPage
    {
        get => isMainPage;
        set { SetProperty(ref isMainPage, value); }
    }

    public bool IsClosing
    {
        get => isClosing;
        set { SetProperty(ref isClosing, value); }
    }

    private bool _isActivatedHM = false;
    public bool isActivatedHM
    {
        get => _isActivatedHM;
        set { SetProperty(ref _isActivatedHM, value); }
    }
    private bool _isActivated = false;
    public bool isActivated
    {
        get => _isActivated;
        set { SetProperty(ref _isActivated, value); }
    }

    // Enabled from the start, as the activation preferences are; EnableChangedPublishEvent can turn either off.
    private bool isSwitchLanguageEnable = true;
    public bool IsSwitchLanguageEnable
    {
        get => isSwitchLanguageEnable;
        set { SetProperty(ref isSwitchLanguageEnable, value); }
    }


    private bool isActivationPreferenceEnabled = true;

    public bool IsActivationPreferenceEnabled
    {
        get => isActivationPreferenceEnabled;
        set { SetProperty(ref isActivationPreferenceEnabled, value); }
    }

    private bool isExcuteSupportAnimation;
    public bool IsExcuteSupportAnimation
    {
        get => isExcuteSupportAnimation;
        set { SetProperty(ref isExcuteSupportAnimation, value); }
    }

    private object? guideContent;
    public object? GuideContent
    {
        get => guideContent;
        set { SetProperty(ref guideContent, value); }
    }

    public DelegateCommand LoadedCommand { get; }

    public DelegateCommand BuyNowCommand { get; }

    public DelegateCommand ActivateCommand { get; }

    public DelegateCommand FeedBackCommand { get; }

    public DelegateCommand ClosingCommand { get; }

    public DelegateCommand CommandGuideGot { get; }

    public DelegateCommand<object> ItemsClickCommand { get; }

    public MainWindowViewModel(IModuleCatalog module)
    {
        LoadedCommand = new DelegateCommand(OnLoaded);
        BuyNowCommand = new DelegateCommand(OnBuyNow);
        ActivateCommand = new DelegateCommand(OnActivate);
        FeedBackCommand = new DelegateCommand(OnFeedBack);
        ClosingCommand = new DelegateCommand(OnClosingCommand);
        CommandGuideGot = new DelegateCommand(OnGudieGot);
        ItemsClickCommand = new DelegateCommand<object>(OnItemsClickCommand);
        GetEvent<EnableChangedPublishEvent>().Subscribe(OnEnabledChangedEvent);
        GetEvent<Project.Events.Language.LanguageChanged>().Subscribe(OnLanguageChanged);
        GetEvent<EventSupportTwinkle>().Subscribe(OnSupportTwinkle);
        ActivityCheck.Instance.EventActivityOngoing += Instance_EventActivityOngoing;
        GA4Service.Instance.AdditionalParameterCallBack += Instance_AdditionalParameterCallBack;
        GetEvent<EventOpenSupportWindow>().Subscribe(OnOpenSupportWindow);

        // The first collection runs at once and then every 10,000 ms, on a thread-pool thread.
        gcTimer = new System.Threading.Timer(OnTimer);
        gcTimer.Change(0, 10000);
        diskTimer = new System.Threading.Timer(OnDiskTimer);
        // The first disk check runs 30 seconds after start, then every 2 minutes.
        diskTimer.Change(TimeSpan.FromSeconds(30), TimeSpan.FromMinutes(2));
    }

    /// <summary>
    /// Warns when the drive holding the Windows folder has less than 1 GiB (1,073,741,824 bytes)
    /// free.
    /// </summary>
    private void OnDiskTimer(object? state)
    {
        var winddir = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
        var drives = DriveInfo.GetDrives();
        foreach (var item in drives)
        {
            if (item.IsReady == false)
                continue;
            // Only the system drive counts: "C:\Windows" starts with the drive name "C:\", so
            // other drives are skipped.
            if (!winddir.StartsWith(item.Name))
                continue;
            // Enough space ends the scan with no prompt.
            if (item.AvailableFreeSpace >= 1 * 1024 * 1024 * 1024L)
                break;
            Task.Run(() =>
            {
                // A drive labelled "System" at "C:\" gives "System(C:)".
                var volumn = item.VolumeLabel + "(" + item.Name.Replace("\\", "") + ")";
                var size = global::Utilities.UnitConversion.UnitTool.GetFileSizeString(1 * 1024 * 1024 * 1024L).Replace(" ", "");
                var msg = string.Format(GetResourceValue("PromptWindow_NoEnoughDiskSpace"), volumn, size);
                // Closes any earlier "DiskCheck" prompt first, so repeated checks show one prompt,
                // not a stack of them.
                DialogWindowTool.Instance.CloseDialogWindow("DiskCheck");
                OpenConfirmationWindow(msg, ConfirmWindowButtonType.Yes_No, "", "", "DiskCheck");
            });
            // Returns after the first low-space match, so at most one prompt is queued per tick.
            return;
        }

    }

    private void OnOpenSupportWindow(OpenSupportWindowParameter obj)
    {
        // A null parameter is ignored rather than opening a default support window.
        if(obj == null) 
        { 
            return; 
        }
        OpenSupportDialogWindow(obj.checkType, obj.IsShowOlineSupport, obj.el);
    }

    private GA4AdditionalParameter Instance_AdditionalParameterCallBack()
    {
        GA4AdditionalParameter pp = new GA4AdditionalParameter();
        pp.Language = LanguageSwitchTool.GetServerAcceptLanguage();
        // Device fields are filled only while a device is connected. A missing DeviceInfo leaves
        // model and Android version null.
        if (AndroidConnect.Instance.IsHasDevice)
        {
            var pdInfo = AndroidConnect.Instance.GetDevice;
            pp.AndroidModel = pdInfo.DeviceInfo?.deviceModel;
            pp.DeviceBrand = pdInfo.Brand;
            pp.AndroidVersion = pdInfo.DeviceInfo?.androidVersion;
        }
        return pp;
    }


    private void OnGudieGot()
    {
        GuideContent = null;
    }

    private void OnSupportTwinkle(bool isOpen)
    {
        IsExcuteSupportAnimation = isOpen;
    }

    private void OnLanguageChanged()
    {
        ActivityCheck.Instance.ChangeLanguage(LanguageSwitchTool.Instance.Culture);
    }

    private void Instance_EventActivityOngoing(ActivityModel obj)
    {
        Console.WriteLine($"受众群体：{obj.Group}");
        // A negative Group always shows the activity.
        var showActivity = true;
        if (obj.Group >= 0)
        {
            // Group 0 shows only when no product is unrestricted. Once any product has an empty
            // LimitStr, only Group > 0 shows. For example, Group 2 with one unrestricted product
            // is shown, and Group 0 is hidden.
            showActivity = obj.Group == 0;
            if (ServiceLocator.Current.GetInstance<IRegisterService>().GetAllProduct().FindAll(p => string.IsNullOrEmpty(p.LimitStr)).Count > 0)
            {
                showActivity = obj.Group > 0;
            }
        }
        Console.WriteLine($"显示活动：{showActivity}");
        if (showActivity)
        {
            AddDialogWindowParameter(DialogWindowParameter.ActivityContent, obj);
            OpenDialogWindow(DialogWindowName.ActivityView);
        }
    }

    private void OnTimer(object? state)
    {
        GC.Collect();
    }
    private void OnEnabledChangedEvent(EnableChangedModel obj)
    {
        switch (obj.ChangedType)
        {
            case EnableChangedType.SwitchLanguage:
                IsSwitchLanguageEnable = obj.IsEnable;
                break;
            case EnableChangedType.ActivationPreference:
                IsActivationPreferenceEnabled = obj.IsEnable;
                break;
            default:
                break;
        }
    }

    private void OnClosingCommand()
    {
        StringBuilder sb = new StringBuilder();
        // Builds: -log "<appdata>\ErrorLog" -d "<cache path>", with each path quoted so spaces
        // survive.
        sb.Append(" -log \"" + Path.Combine(ApplicationTool.GetAPPDATAPath(), "ErrorLog") + "\"");
        sb.Append(" -d \"" + ApplicationTool.GetApplicationCachePath() + "\"");
        string processPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resource", "processor.exe");

        // Starts the helper before the window state changes, with no console window.
        ProcessTool.RunProgress(new ProcessStartInfo
        {
            FileName = processPath,
            CreateNoWindow = true,
            Arguments = sb.ToString(),
        }, false);
        // Timeout.Infinite (-1) for both values stops further collections.
        gcTimer?.Change(-1, -1);
        IsClosing = true;
        TracingUserAction.Instance.SubmitAction(EventCategory.ToolClicked, EventAction.HomePageClose, "Page:" + GetEnumDescription(CurrentNavigationName), null);
    }

    private void OnBuyNow()
    {
        PageType pageType = PageType.BuyNow;
        // The default module keeps PageType.BuyNow and the "HP" tag.
        string buyNowPageNameTag = "HP";
        switch (CurrentModuleName)
        {
            case NavigationName.RecoverView:
                pageType = PageType.BuyNow_Recovery;
                buyNowPageNameTag = "HP-Recover";
                break;
            case NavigationName.ExtractView:
                pageType = PageType.BuyNow_Extract;
                buyNowPageNameTag = "HP-Extract";
                break;
            case NavigationName.FixView:
                pageType = PageType.BuyNow_Repair;
                buyNowPageNameTag = "HP-Repair";
                break;
            case NavigationName.ReinstallOSView:
                pageType = PageType.BuyNow_Reinstall;
                buyNowPageNameTag = "HP-Reinstall";
                break;
            case NavigationName.RemoveView:
                pageType = PageType.BuyNow_Unlock;
                buyNowPageNameTag = "HP-Unlock";
                break;
            case NavigationName.ByPassView:
                pageType = PageType.BuyNow_Bypass;
                buyNowPageNameTag = "HP-Bypass";
                break;
            case NavigationName.CleanSystemView:
                pageType = PageType.BuyNow_Clean;
                buyNowPageNameTag = "HP-Clean";
                break;
            case NavigationName.DeviceManageView:
                pageType = PageType.BuyNow_Manager;
                buyNowPageNameTag = "HP-Manage";
                break;
            default:
                break;
        }
        // The tag only labels the tracking event; the page opened depends on pageType alone.
        WebTool.OpenWebPage(URLManager.Instance.GetBuyURL(pageType));
        TracingUserAction.Instance.SubmitAction(EventCategory.Buy, EventAction.BuyNowClick, buyNowPageNameTag);
    }

    private void OnActivate()
    {
        // An unlisted module falls back to BuyNow with the Recover function.
        PageType pageType = PageType.BuyNow;
        FunctionModel functionModel = FunctionModel.Recover_Lost_Data;
        switch (CurrentModuleName)
        {
            case NavigationName.RecoverView:
                pageType = PageType.Activate_Recovery;
                functionModel = FunctionModel.Recover_Lost_Data;
                break;
            case NavigationName.ExtractView:
            case NavigationName.TransferVideo:
            case NavigationName.BackUp:
            case NavigationName.RestoreBackup:
                pageType = PageType.Activate_Extract;
                functionModel = FunctionModel.Extract_Importtant_Data;
                break;
            case NavigationName.FixView:
                pageType = PageType.Activate_Fix;
                functionModel = FunctionModel.Repair_System_Problem;
                break;
            case NavigationName.ReinstallOSView:
                pageType = PageType.Activate_Reinstall;
                functionModel = FunctionModel.Upgrade_OS;
                break;
            case NavigationName.RemoveView:
                pageType = PageType.Activate_Remove;
                functionModel = FunctionModel.Remove_FRP_Lock;
                break;
            case NavigationName.ByPassView:
                pageType = PageType.Activate_Bypass;
                functionModel = FunctionModel.Bypass_FRP_Lock;
                break;
            case NavigationName.CleanSystemView:
                pageType = PageType.Activate_Clean;
                functionModel = FunctionModel.Clear_System_Cache;
                break;
            case NavigationName.DeviceManageView:
                pageType = PageType.Activate_Manager;
                functionModel = FunctionModel.Manage_Device_Data;
                break;
            default:
                break;
        }
        AddDialogWindowParameter(DialogWindowParameter.LimitParam, new LimitPageMode { FromPage = pageType, OpenFrom = OpenFrom.MainActivate, FunctionModel = functionModel });
        // The buy URL is set before the dialog opens, so the dialog can use the URL for this page.
        URLManager.Instance.SetBuyURL(pageType);
        OpenDialogWindowNew(DialogWindowName.MainLimitView);
    }

    private void OnFeedBack()
    {
        // Any click stops the blinking support icon, whichever path follows.
        IsExcuteSupportAnimation = false;
        // On the Recover activation page the open request is published as an event instead of
        // opening the dialog.
        if (CurrentModuleName == NavigationName.RecoverView && CurrentNavigationName == NavigationName.Activation)
        {
            GetEvent<EventOpenSupport>().Publish(true);
            return;
        }
        OpenSupportDialogWindow(0, true);
    }

    private void OnLoaded()
    {
        // Assigns the field, not isActivated, so no change notification is raised here.
        _isActivated = false;
        RegisterTools.SoftwareVersion = GetResourceValue("Product_Version");
        // The parameter is added before navigating, so the main view can receive this view model.
        AddNavigateParameter(NavigationParameter.MainViewModel, this);
        RequestNavigate("Shell_MainView", NavigationName.Home);
        HandlingLoadedEvent();
        MonitorAndroidConnection();
        CheckRegister();
        // Subscribing must come before UpdateActivatedStutas publishes, or the first feature list
        // would be missed.
        UpdateBigActivateBtnStutas();
        UpdateActivatedStutas();
        // null shows the prompt with IsOver true, true shows it with IsOver false, and false shows
        // nothing.
        bool? isShow = Utilities.CustomUpdateHelper.Instance.CheckShowBlackFri();
        var dir = new Prism.Services.Dialogs.DialogParameters();
        if (isShow == null)
        {
            dir.Add("IsCloseTitle", true);
            dir.Add("IsOver", true);
            AddDialogWindowParameter(DialogWindowParameter.DownloadPromptWindow, dir);
            OpenDialogWindowNew(DialogWindowName.ActiveView);
        }
        else
        {
            if (isShow == true)
            {
                dir.Add("IsCloseTitle", true);
                dir.Add("IsOver", false);
                AddDialogWindowParameter(DialogWindowParameter.DownloadPromptWindow, dir);
                OpenDialogWindowNew(DialogWindowName.ActiveView);
            }
        }
        if (ApplicationTool.IsFristOpen)
        {
            GuideContent = new SupportGuide();
        }
    }

    /// <summary>
    /// Sets isActivated from each published feature list and the current module.
    /// </summary>
    private void UpdateBigActivateBtnStutas()
    {
        ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<FeatureActivatedEvent>()
            .Subscribe((FeatureActivatedInfo info) =>
            {
                // A list of exactly eight features sets isActivated false whatever module is open.
                if (info.Features.Count == 8)
                {
                    isActivated = false;
                    return;
                }
                isActivated = true;
                // Each module checks its own feature code. isActivated is true when that code is
                // absent, and an unlisted module leaves it true.
                switch (CurrentModuleName)
                {
                    case NavigationName.RecoverView:
                        isActivated = !info.Features.Contains("35-004");
                        break;
                    case NavigationName.ExtractView:
                        isActivated = !info.Features.Contains("35-005");
                        break;
                    case NavigationName.FixView:
                        isActivated = !info.Features.Contains("35-002");
                        break;
                    case NavigationName.ReinstallOSView:
                        isActivated = !info.Features.Contains("35-006");
                        break;
                    case NavigationName.RemoveView:
                        isActivated = !info.Features.Contains("35-001");
                        break;
                    case NavigationName.ByPassView:
                        isActivated = !info.Features.Contains("35-003");
                        break;
                    case NavigationName.CleanSystemView:
                        isActivated = !info.Features.Contains("35-007");
                        break;
                    case NavigationName.DeviceManageView:
                        isActivated = !info.Features.Contains("35-008");
                        break;
                    default:
                        break;
                }
            });
    }

    /// <summary>
    /// Publishes the feature names of every product with an empty LimitStr. A null product list
    /// publishes an empty set.
    /// </summary>
    private void UpdateActivatedStutas()
    {
        var ap = ServiceLocator.Current.GetInstance<IRegisterService>().GetAllProduct();
        var info = new FeatureActivatedInfo();
        if (ap != null)
        {
            ap.ForEach(p =>
            {
                if (string.IsNullOrEmpty(p.LimitStr))
                {
                    info.Features.Add(p.FeatureName);
                }
            });
        }
        ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<FeatureActivatedEvent>().Publish(info);
    }

    private void CheckRegister()
    {
        // Reads the instance on the calling thread, before either background job starts.
        var _ = RG.Instance;
        FunctionInvoke.InvokeByTaskFactory(() =>
        {
            CheckCommitData();
        });


        FunctionInvoke.InvokeByThread(() =>
        {
            ServiceLocator.Current.GetInstance<IRegisterService>()
                       .SyncRegisterInfo((expiredFeatures) =>
                       {
                           // The dialog opens only for a non-empty expired list. The status
                           // refresh below runs in both cases.
                           if (expiredFeatures != null && expiredFeatures.Any())
                           {
                               AddDialogWindowParameter(DialogWindowParameter.Parameter1, expiredFeatures);
                               OpenDialogWindow(DialogWindowName.ExpiredFeatureView);
                           }
                           UpdateActivatedStutas();
                           UpdateBigActivateBtnStutas();
                       });
            // The activity check runs on the same thread after the sync call.
            ActivityCheck.Instance.CheckAsync(ApplicationTool.GetAppConfigSaveFolderPath(),
                LanguageSwitchTool.Instance.Culture, 2);
        });


    }

    private void CheckCommitData()
    {
        var httpResquest = ServiceLocator.Current.GetInstance<IRegisterService>();
        // A null list is skipped, and null entries are skipped.
        httpResquest.GetCommitDeviceList()?.ForEach(i =>
        {
            if (i != null)
            {
                // Only a result of 1 deletes the stored entry. Any other result keeps it.
                if (httpResquest.ConsumLocalRecoredDevice(i.Email, i.OrderID, i.deviceNumber, i.registerID, i.deviceName) == 1)
                {
                    httpResquest.DeleteCommitData(i);
                }
            }
        });
    }

    private void HandlingLoadedEvent()
    {
        CheckUpdate();
        CheckConfig();
    }

    private void CheckJavaRuntime()
    {
        FunctionInvoke.InvokeByThread(() =>
        {
            var javaRuntimeDownload = new JavaRuntimeDownload();
            javaRuntimeDownload.Download();
        });
    }

    private void CheckConfig()
    {
        FunctionInvoke.InvokeByThread(() =>
        {
            AutoUpdate.Instance.UpdateCommonSoftApk();
        });
    }

    private void CheckUpdate()
    {
        FunctionInvoke.InvokeByTaskFactory(() =>
        {
            // An automatic check: a special version set in the config may also skip the update.
            // The dialog below opens only when an update exists.
            UpdateInfo updateInfo = AutoUpdate.Instance.QuerySoftwareUpate(isAutoCheck: true);
            if (updateInfo.IsHasUpdate)
            {
                AddDialogWindowParameter(DialogWindowParameter.UpdateInfo, updateInfo);
                OpenDialogWindow(DialogWindowName.UpdateView);
            }
        });
    }

    private void OnItemsClickCommand(object obj)
    {
        // Strings with no matching case, and "CancelActivate", do nothing.
        switch (obj.ToString())
        {
            case "AboutWindow":
                OpenDialogWindow(DialogWindowName.AboutView);
                break;
            case "Language":
                OpenDialogWindow(DialogWindowName.SwitchLanguageView);
                break;
            case "CheckUpdate":
                OpenDialogWindow(DialogWindowName.UpdateView);
                break;
            case "Preferences":
                var parameters = new DialogParameters();
                // The flag is passed as the string "true", not a bool.
                parameters.Add("IsMenuConfig", "true");
                OpenDialogWindow(DialogWindowName.ExportFomatView, parameters);

                break;
            case "CancelActivate":
                break;
            case "Exist":
                // Shuts down the whole application, not just this window.
                Application.Current?.Shutdown();
                break;
            case "FAQ":
                WebTool.OpenWebPage(GetResourceValue("URL_FAQ"));
                break;
            case "Forum":
                WebTool.OpenWebPage(GetResourceValue("URL_Forum"));
                break;
            case "Online_Guide":
                WebTool.OpenWebPage(GetResourceValue("URL_OnlineGuide"));
                break;
            case "CancelActivation_PreferencesActivate":
                OpenDialogWindow(DialogWindowName.PrefernecesView);
                break;
            case "Facebook":
                WebTool.OpenWebPage(GetResourceValue("URL_Facebook"));
                break;
            case "Twitter":
                WebTool.OpenWebPage(GetResourceValue("URL_Twitter"));
                break;
            case "YouTube":
                WebTool.OpenWebPage(GetResourceValue("URL_YouTube"));
                break;
        }
    }

    private void MonitorAndroidConnection()
    {
        // The handler is attached before monitoring starts, so errors raised at startup reach it.
        AndroidConnect.Instance.MonitorErrorEvent += Connect_MonitorErrorEvent;
        AndroidConnect.Instance.MonitorConnection();
    }

    private bool Connect_MonitorErrorEvent(MonitorErrorType arg)
    {
        // Returns true for every error type.
        return true;
    }
}
