/*
 * Lists the firmware ROMs available for the connected phone, lets the user download or pick one,
 * and hands the chosen zip to the flash guide. Navigating here fills the header text from the
 * module parameter, then OnRefresh runs LoadRomList on a worker thread. LoadRomList reads the
 * current PDA and region from the parameter's deviceInfo or from a query to the connected device,
 * asks DowngradeService for candidate ROMs and builds one RomViewModel per ROM. Each item reports
 * downloads, deletes and selection back through events, which drive NextEnabled, NextText and the
 * shared _isDownloading flag. OnNext sets the chosen zip path on the parameter and navigates on.
 */
using CommonServiceLocator;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Core.Samsung.Interface;
using Core.Samsung.Model;
using Core.Samsung.Service;
using Core.Tracing.Enum;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel.Module;
using Module.Reinstall.Model;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Project.Events;
using Service.Android;
using Service.Android.Connection;
using Service.Android.Rom.Model;
using Service.DllResSvrLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using Utilities.Extensions;
using Utilities.FileFolderDialog;
using Utilities.ThreadInvoke;
using Utilities.TWeb;
using Utilities.UnitConversion;
using Utilities.WPF.UI;
using Service.Android.Rom;
using ConfirmWindow = Project.Enums.Control.ConfirmWindow;

namespace Module.Reinstall.ViewModel
{
    public class RomManagerViewModel : ModuleBase
    {
        /// <summary>
        /// Handed to every RomViewModel for downloading, and stopped here when the user leaves
        /// during a download.
        /// </summary>
        private ISamsungService _samsungService;

        /// <summary>
        /// Returns the ROM list for a region and PDA version; any exception it throws ends the
        /// load.
        /// </summary>
        private DowngradeService _downgradeService;

        /// <summary>
        /// Set by item download events and cleared when the user confirms a stop or leaves; items
        /// read it through IsDownloadingEvent, and OnGoBackEvent asks for confirmation while it is
        /// true.
        /// </summary>
        private bool _isDownloading;

        /// <summary>
        /// Device Android version from InitDeviceInfo, compared with each ROM version in
        /// JudgeInstallCategory.
        /// </summary>
        private string _androidVersion;

        /// <summary>
        /// Name of a zip picked in OnAdd; cleared on back and on delete.
        /// </summary>
        private string _romPath;

        /// <summary>
        /// Full path of the zip picked in OnAdd.
        /// </summary>
        private string _romFullPath;

        /// <summary>
        /// The adb device exactly as passed in the parameter, so it stays null when none was given.
        /// </summary>
        private AdbDevice _adbDevice;

        /// <summary>
        /// When null, the firmware link in CreateClickText uses the device model only; otherwise it
        /// adds region and PDA version.
        /// </summary>
        private SamRomModel _samRomModel;

        /// <summary>
        /// True when a load ended with no items; CreateClickText then builds the help links.
        /// </summary>
        private bool _isShowRefresh;

        /// <summary>
        /// True while LoadRomList is fetching.
        /// </summary>
        private bool _noDataAnimation;

        private bool _isShowProgress;

        private string _system;

        private string _model;

        private string _area;

        private string _availableStorage;

        private string _deviceName;

        /// <summary>
        /// Enabled only when a downloaded ROM is selected or present.
        /// </summary>
        private bool _nextEnabled;

        private string _nextText;

        /// <summary>
        /// Built on the main thread by CreateClickText because they are WPF elements.
        /// </summary>
        private TextBlock _samfwUrl;

        private TextBlock _samStep3;

        /// <summary>
        /// Filled only on the main thread, with PDA-matched ROMs first.
        /// </summary>
        public ObservableCollection<RomViewModel> RomViewModels { get; } = new ObservableCollection<RomViewModel>();

        public bool IsShowRefresh { get => _isShowRefresh; set => SetProperty(ref _isShowRefresh, value); }

        public bool NoDataAnimation { get => _noDataAnimation; set => SetProperty(ref _noDataAnimation, value); }

        public bool IsShowProgress { get => _isShowProgress; set => SetProperty(ref _isShowProgress, value); }

        public string System { get => _system; set => SetProperty(ref _system, value); }

        public string Model { get => _model; set => SetProperty(ref _model, value); }

        public string Area { get => _area; set => SetProperty(ref _area, value); }

        public string AvailableStorage { get => _availableStorage; set => SetProperty(ref _availableStorage, value); }

        public string DeviceName { get => _deviceName; set => SetProperty(ref _deviceName, value); }

        public bool NextEnabled { get => _nextEnabled; set => SetProperty(ref _nextEnabled, value); }

        public string NextText { get => _nextText; set => SetProperty(ref _nextText, value); }

        public DelegateCommand NextCommand { get; set; }

        public DelegateCommand RefreshCommand { get; set; }

        public DelegateCommand AddCommand { get; set; }

        public TextBlock SamfwUrl { get => _samfwUrl; set => SetProperty(ref _samfwUrl, value); }

        public TextBlock SamStep3 { get => _samStep3; set => SetProperty(ref _samStep3, value); }

        /// <summary>
        /// Fills the header lines; when no adb device is given it builds an AdbDevice from the
        /// parameter's deviceInfo, so that path needs deviceInfo to be set.
        /// </summary>
        private void InitDeviceInfo()
        {
            //load device info from adb
            var device = (ModuleParameter as ReinstallModuleParameter).adbDevice;
            //load deviceinfo from getInfo
            var deviceinfo = (ModuleParameter as ReinstallModuleParameter).deviceInfo;
            // Stored before the fallback below, so _adbDevice can stay null while device is not.
            _adbDevice = device;
            if (device == null)
            {
                device = new AdbDevice();
                device.DeviceInfo = new Project.AndroidData.Connect.DeviceInfo();
                device.DeviceInfo.deviceName = deviceinfo.DeviceName;
                device.DeviceInfo.androidVersion = deviceinfo.PDAVersion;
                device.DeviceInfo.deviceModel = deviceinfo.Model;
            }
            if (device != null)
            {
                DeviceName = device.DeviceInfo.deviceName;
                _androidVersion = device.DeviceInfo?.androidVersion;
                System = GetResourceValue("Reinstall_Device_System_Version").Format(device.DeviceInfo?.androidVersion);
                Model = GetResourceValue("Reinstall_Device_Model").Format(device.DeviceInfo?.deviceModel);
                // Area shows "--" until LoadRomList learns the region.
                Area = GetResourceValue("Reinstall_Device_Area").Format("--");
                // Storage text is only set when an SDCARD entry exists, formatted with two
                // decimals; otherwise it keeps its previous value.
                var sdcardInfo = device.DeviceInfo.storageDataList?.FirstOrDefault(p => p.storageKind == "SDCARD");
                if (sdcardInfo != null)
                {
                    AvailableStorage = GetResourceValue("Reinstall_Device_Available_Storage").Format(UnitTool.GetFileSizeString(sdcardInfo.available, 2));
                }
            }
        }

        /// <summary>
        /// Commands are bound once here; the services live as long as the view model.
        /// </summary>
        public RomManagerViewModel(ISamsungService samsungService)
        {
            this._downgradeService = new DowngradeService();
            this._samsungService = samsungService;
            this.NextCommand = new DelegateCommand(this.OnNext);
            this.RefreshCommand = new DelegateCommand(this.OnRefresh);
            this.AddCommand = new DelegateCommand(this.OnAdd);
        }

        /// <summary>
        /// Next is disabled and relabelled before the refresh, so only a downloaded selected ROM
        /// can enable it again.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            this.ModuleParameter.SubmitAction(EventAction.Stage_DataMigrationInstallRomView);
            this.ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            this.ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            this.ModuleParameter.SubmitAction(EventAction.MenuList_Click);
            NextText = GetResourceValue("Reinstall_RomList_Next");
            NextEnabled = false;
            this.InitDeviceInfo();
            this.OnRefresh();
        }

        /// <summary>
        /// Not downloading: leave at once. Downloading: ask first; on yes stop the service and
        /// clear the flag, on no stay on this view.
        /// </summary>
        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            this._romPath = "";
            if (!this._isDownloading)
            {
                OnBack(NavigationName.Reinstall_HomeView.ToString());
                this.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
                return;
            }
            if (OpenConfirmationWindow(GetResourceValue("Reinstall_RomList_BackConfirm_When_Downloading"), ConfirmWindow.ConfirmWindowButtonType.YesNo, ""))
            {
                this._samsungService?.Stop();
                this._isDownloading = false;
                this.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
                OnBack(NavigationName.Reinstall_HomeView.ToString());
            }
        }

        /// <summary>
        /// The list is cleared on the calling thread before the worker starts, so old items never
        /// mix with new ones.
        /// </summary>
        private void OnRefresh()
        {
            RomViewModels.Clear();
            FunctionInvoke.InvokeByThread(() =>
            {
                LoadRomList();
            }, "Load_Rom_Data", (error) =>
            {
                // Exceptions from LoadRomList are only logged; the final callback still runs.
                WriteInfo("load rom exception: " + error);
            }, (final) =>
            {
                // Runs after success or failure and re-enables the Home and Back buttons that
                // LoadRomList disabled at its start.
                IsShowRefresh = RomViewModels.Count == 0;
                if (IsShowRefresh)
                {
                    // TextBlocks must be created on the UI thread.
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        CreateClickText();
                    });
                }
                NoDataAnimation = false;
                ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
                ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            });
        }

        /// <summary>
        /// Runs on the worker thread; the items it builds reach RomViewModels through
        /// InvokeByMainThread.
        /// </summary>
        private void LoadRomList()
        {
            this.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = false;
            this.ModuleParameter.NavigationBarVM.IsBackButtonEnabled = false;
            this.NoDataAnimation = true;
            this.IsShowRefresh = false;
            SamRomModel samsungRomModel = null;
            // With a device connected, its current ROM is queried first; a null result ends the
            // load with no items.
            if (AndroidConnect.Instance.IsHasDevice == true)
            {
                samsungRomModel = new GetRomInfo((this.ModuleParameter as ReinstallModuleParameter).SerialNumber).GetSamsungRomModel();
                if (samsungRomModel == null)
                {
                    return;
                }
            }
            List<RomInfo> romInfos = null;
            var deviceInfo = (this.ModuleParameter as ReinstallModuleParameter).deviceInfo;

            // Passed by ref for the service to fill; it is not read afterwards here.
            var curRom = new RomInfo();
            // The parameter's deviceInfo takes priority over the queried model as the source of
            // region and PDA version.
            if ((this.ModuleParameter as ReinstallModuleParameter).deviceInfo != null)
            {
                //IDE can not judge if TargetModel, TargetSales rom is exists , so use downgrad rom json to get it and then judge
                try
                {
                    romInfos = this._downgradeService.GetRomInfos(deviceInfo.Region, deviceInfo.PDAVersion, ref curRom);
                }
                catch (Exception)
                {
                    WriteInfo("rom infomation is null:Not Found!");
                    return;
                }
            }
            else if (samsungRomModel != null)
            {
                try
                {
                    romInfos = this._downgradeService.GetRomInfos(samsungRomModel.Region, samsungRomModel.PDAVersion, ref curRom);
                }
                catch (Exception)
                {
                    WriteInfo("rom infomation is null:Not Found!");
                    return;
                }
            }
            else
            {
                WriteInfo("rom infomation is null");
                return;
            }
            this.NoDataAnimation = false;
            // A null or empty list leaves RomViewModels empty, so the refresh panel appears.
            if (romInfos == null || !romInfos.Any())
            {
                return;
            }
            // Without a connected device the current ROM is rebuilt from deviceInfo so the
            // matching below has PDA and region to compare.
            if (samsungRomModel == null && deviceInfo != null)
            {
                samsungRomModel = new SamRomModel();
                samsungRomModel.Region = deviceInfo.Region;
                samsungRomModel.CSCVersion = deviceInfo.CSCVersion;
                samsungRomModel.Model = deviceInfo.Model;
                samsungRomModel.MODEMVersion = deviceInfo.MODEMVersion;
                samsungRomModel.PDAVersion = deviceInfo.PDAVersion;
            }
            // If the region is unknown, the first ROM's region is used for display and matching.
            if (string.IsNullOrEmpty(samsungRomModel.Region))
            {
                samsungRomModel.Region = romInfos.First().Region;
            }
            Area = GetResourceValue("Reinstall_Device_Area").Format(samsungRomModel.Region);
            List<RomViewModel> roms = new List<RomViewModel>();
            foreach (var item in romInfos)
            {
                // Size starts as "--". PdacodeMatched needs both PDA and region equal to the
                // device's, ignoring case, so an item with the same PDA but a different region is
                // not matched.
                var romModel = new RomViewModel(_samsungService)
                {
                    Model = item.Model,
                    Version = item.OSVersion.ToString(),
                    Name = item.PhoneName,
                    Region = item.Region,
                    Size = "--",
                    PDACode = item.PDA,
                    PdacodeMatched = item.PDA.EqualsIgnoreCase(samsungRomModel.PDAVersion) && item.Region.EqualsIgnoreCase(samsungRomModel.Region),
                    SamsungRomModel = item,
                };
                // Items are rebuilt on every refresh, so each new item gets its own handlers.
                romModel.DeleteRomEvent += Model_DeleteRomEvent;
                romModel.UpdateItemEvent += Model_UpdateItemEvent;
                romModel.DownloadEvent += Model_DownloadEvent;
                romModel.SelectItemChangedEvent += Model_SelectItemChangedEvent;
                romModel.MoreThanOneDownloadAlertEvent += Model_MoreThanOneDownloadAlertEvent;
                romModel.IsConfirmStopEvent += Model_IsConfirmStopEvent;
                romModel.IsDownloadingEvent += () => { return _isDownloading; };
                // Checked before adding, so IsDownloaded is known when Next is enabled below.
                romModel.CheckRomExists();
                roms.Add(romModel);
            }
            FunctionInvoke.InvokeByMainThread(() =>
            {
                // OrderByDescending on a bool puts matched items first and keeps the service order
                // within each group.
                this.RomViewModels.AddRange(roms.OrderByDescending(p => p.PdacodeMatched));
                var selectedModel = RomViewModels.FirstOrDefault();
                if (selectedModel == null)
                {
                    return;
                }
                selectedModel.IsSelected = true;
                // Next follows the auto-selected first item: enabled only if that ROM is already
                // downloaded.
                this.NextEnabled = selectedModel.IsDownloaded;
            });
        }

        /// <summary>
        /// Keeps ROMs of the device's region whose OSVersion is at least the device's, newest
        /// first; for device 12.0 and ROMs 11, 12 and 13 it returns 13 then 12. Version's &lt;=
        /// treats a null left side as smaller, so if the device version fails to parse every ROM
        /// with a version passes. It reads adbDevice, so that must be set.
        /// </summary>
        private List<RomInfo> FitleLowerVersionRom(SamRomModel samRomModel, List<RomInfo> list)
        {
            List<RomInfo> tmpList = new List<RomInfo>();
            list = list.Where(i => i.Region == samRomModel.Region).ToList();
            string curAndroidVerison = (this.ModuleParameter as ReinstallModuleParameter).adbDevice.DeviceInfo.androidVersion;
            Version deviceVersion;
            if (!Version.TryParse(curAndroidVerison, out deviceVersion))
            {
                Trace.TraceInformation("Android device version invalid:" + curAndroidVerison);
            }
            list.ForEach(i =>
            {
                var ros = i.OSVersion;
                if (ros != null && deviceVersion <= ros)
                {
                    tmpList.Add(i);
                }
            });
            return tmpList.OrderByDescending(p => p.OSVersion).ToList();
        }

        /// <summary>
        /// A value without a dot gets ".0.0" appended: "13" becomes 13.0.0 with Revision -1, while
        /// "12.1" parses as is with Build and Revision -1. Returns null when parsing fails; callers
        /// reject empty strings first.
        /// </summary>
        private Version GetRomVersion(string versionStr)
        {
            Version version;
            if (versionStr.Contains("."))
            {
                if (!Version.TryParse(versionStr, out version))
                {
                    Trace.TraceInformation("Fireware device version invalid:" + versionStr);
                    return null;
                }
            }
            else
            {
                if (!Version.TryParse(versionStr + ".0.0", out version))
                {
                    Trace.TraceInformation("Fireware version invalid:" + versionStr);
                    return null;
                }
            }
            return version;
        }

        /// <summary>
        /// Returns the user's OK or Cancel to the item, which decides whether to stop; OK also
        /// clears the shared flag.
        /// </summary>
        private bool Model_IsConfirmStopEvent()
        {
            var obj = OpenConfirmationWindow(GetResourceValue("Repair_Download_Cancel"), ConfirmWindow.ConfirmWindowButtonType.OKCancel);
            if (obj)
            {
                _isDownloading = false;
            }

            return obj;
        }

        private void Model_MoreThanOneDownloadAlertEvent()
        {
            OpenConfirmationWindow(GetResourceValue("Reinstall_RomList_DownloadMore_Alert"));
        }

        /// <summary>
        /// The label is recomputed on every selection change, but NextEnabled only changes for
        /// downloaded items, so selecting one not yet downloaded leaves it as it was.
        /// </summary>
        private void Model_SelectItemChangedEvent(RomViewModel obj)
        {
            UpdateNextBtnText(obj);
            if (obj.IsDownloaded)
            {
                this.NextEnabled = obj.IsSelected;
            }
        }

        /// <summary>
        /// Every download event is tracked as a click; Home stays disabled while a download runs.
        /// </summary>
        private void Model_DownloadEvent(bool obj)
        {
            this.ModuleParameter.SubmitAction(EventAction.Stage_DataMigrationInstallRomView_Action, TrackingLableType.By, new object[]
            {
                "Click"
            });
            _isDownloading = obj;
            this.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = !_isDownloading;
        }

        /// <summary>
        /// A lone item is selected automatically; Next is enabled if any item is downloaded,
        /// whatever the selection.
        /// </summary>
        private void Model_UpdateItemEvent(RomViewModel obj)
        {
            if (RomViewModels.Count == 1)
            {
                obj.IsSelected = true;
            }
            this.NextEnabled = this.RomViewModels.FirstOrDefault(p => p.IsDownloaded) != null;
        }

        /// <summary>
        /// JudgeInstallCategory writes op first; the switch then reads it, and other op values
        /// leave the text unchanged.
        /// </summary>
        private void UpdateNextBtnText(RomViewModel obj)
        {
            JudgeInstallCategory(obj);
            var op = (this.ModuleParameter as ReinstallModuleParameter).op;
            switch (op)
            {
                case Operation.Upgrade:
                    {
                        NextText = GetResourceValue("Reinstall_RomList_Upgrade");
                        break;
                    }
                case Operation.Reinstall:
                    {
                        NextText = GetResourceValue("Reinstall_RomList_Next");
                        break;
                    }
            }
        }

        /// <summary>
        /// A delete rebuilds the whole list so each item's state is reloaded.
        /// </summary>
        private bool Model_DeleteRomEvent(RomViewModel obj)
        {
            _romPath = "";
            this.OnRefresh();
            return true;
        }

        /// <summary>
        /// Once the use count in Item1 reaches 3, a failed registration check stops here; otherwise
        /// the selected zip must exist on disk before navigating to the flash guide, which points
        /// back to this view and on to the flash view.
        /// </summary>
        private void OnNext()
        {
            var activeReach = CommonServiceLocator.ServiceLocator.Current.GetInstance<IRegisterService>();
            var regTimes = activeReach.ReadUsedTimes();
            if (regTimes.Item1 >= 3)
            {
                var reachNum = (this.ModuleParameter as ReinstallModuleParameter).SerialNumber;
                if (!base.CheckIsRegisted(
                    (ModuleParameter as ReinstallModuleParameter).op == Operation.Reinstall ? PageType.ReinstallOS_Reinstall : PageType.ReinstallOS_Upgrade, reachNum))
                {
                    return;
                }
            }
            this.ModuleParameter.SubmitAction(EventAction.Stage_DataMigrationInstallRomView_Next, TrackingLableType.Type, new object[]
            {
                "Reinstall"
            });
            var item = RomViewModels.FirstOrDefault(p => p.IsSelected);
            if (item == null || !File.Exists(item.ZipRomPath))
            {
                Trace.TraceWarning("Rom not exist when click next!");
                return;
            }
            (this.ModuleParameter as ReinstallModuleParameter).romPath = item.ZipRomPath;
            GuideParameter guideParameter = new GuideParameter
            {
                PreRegionName = "Reinstall_MainView",
                PreViewName = NavigationName.Reinstall_RomManagerView,
                NextRegionName = "Reinstall_MainView",
                NextViewName = NavigationName.Reinstall_FlashRomView
            };
            this.AddNavigateParameter(NavigationParameter.GuideParameter, guideParameter);
            this.RequestNavigate("Reinstall_MainView", NavigationName.FlashGuideView);
        }

        /// <summary>
        /// 判断安装类型是：升级还是重装
        /// </summary>
        /// <param name="model"></param>
        private void JudgeInstallCategory(RomViewModel model)
        {
            // A missing device or ROM version is treated as a reinstall.
            if (string.IsNullOrEmpty(_androidVersion) || string.IsNullOrEmpty(model.Version))
            {
                Trace.TraceWarning($"version is null. device version:{_androidVersion},rom version:{model.Version}");
                (ModuleParameter as ReinstallModuleParameter).op = Operation.Reinstall;
                return;
            }
            try
            {
                Version deviceVersion = GetRomVersion(_androidVersion);
                var romVersion = GetRomVersion(model.Version);
                // Math.Max maps an absent part (-1) to 0, so device "12" (12.0.0) and ROM "12.0"
                // (Build and Revision -1) compare equal and give Reinstall; any difference, older
                // or newer, gives Upgrade, e.g. device 12 with ROM 13.
                if (deviceVersion == null || romVersion == null)
                {
                    ((ReinstallModuleParameter)ModuleParameter).op = Operation.Reinstall;
                }
                else if (deviceVersion.Major == romVersion.Major && deviceVersion.Minor == romVersion.Minor && Math.Max(deviceVersion.Build, 0) == Math.Max(romVersion.Build, 0) && Math.Max(deviceVersion.Revision, 0) == Math.Max(romVersion.Revision, 0))
                {
                    (ModuleParameter as ReinstallModuleParameter).op = Operation.Reinstall;
                }
                else
                {
                    (ModuleParameter as ReinstallModuleParameter).op = Operation.Upgrade;
                }
            }
            catch (Exception ex)
            {
                // Any comparison error also falls back to a reinstall.
                Trace.TraceError($"Compare devie version with rom version error:{ex.Message}. device version:{_androidVersion},rom version:{model.Version}");
                (ModuleParameter as ReinstallModuleParameter).op = Operation.Reinstall;
            }

        }
        /// <summary>
        /// Builds the two help links shown when no ROM is found: the first opens a firmware page
        /// built from the model, plus region and PDA version when _samRomModel is set, and tracks
        /// that URL; the second opens a URL read from resources.
        /// </summary>
        public void CreateClickText()
        {
            var brush = GetResourceObject("Brush_Foreground_Explian") as System.Windows.Media.Brush;
            SamfwUrl = UITool.CreateClickTextBlock(GetResourceValue("Pepair_Search_Rom_Error_Step1"), brush, "https://samfw.com/", "https://samfw.com/", new DelegateCommand(() =>
            {
                string url = null;
                if (_samRomModel == null)
                {
                    url = $"https://samfw.com/firmware/{_adbDevice?.DeviceInfo?.deviceModel}";

                }
                else
                {
                    string model = _samRomModel.Model;
                    string region = _samRomModel.Region;
                    string pdaVersion = _samRomModel.PDAVersion;
                    url = $"https://samfw.com/firmware/{model}/{region}/{pdaVersion}";
                }
                this.ModuleParameter.SubmitAction(EventAction.Stage_DataMigrationInstallRomView_Samfw, TrackingLableType.ByUrl, new object[]
                {
                    "Click",
                    url
                });
                WebTool.OpenWebPage(url);
            }));
            SamfwUrl.FontSize = 14;
            SamStep3 = UITool.CreateClickTextBlock(GetResourceValue("Pepair_Search_Rom_Error_Step3"), brush, "{0}", GetResourceValue("Pepair_Search_Rom_Error_Step3_BtnText"), new DelegateCommand(() =>
            {
                WebTool.OpenWebPage(GetResourceValue("Pepair_Search_Rom_Error_Step3_url"));
            }));
            SamStep3.FontSize = 14;
        }

        /// <summary>
        /// Only the first picked file is used, and its name must end with ".zip" and contain
        /// "SAMFW" (case-sensitive); any other file shows an error message. The refresh runs in
        /// every case, including when the dialog is cancelled.
        /// </summary>
        private void OnAdd()
        {
            List<string> files = ChooseDialogTool.OpenSelectFileDialog("(*.zip)|*.zip", false);
            if (files.Count > 0)
            {
                FileInfo fileInfo = new FileInfo(files[0]);
                if (fileInfo.Name.EndsWith(".zip") && fileInfo.Name.Contains("SAMFW"))
                {
                    _romFullPath = fileInfo.FullName;
                    _romPath = fileInfo.Name;
                }
                else
                {
                    OpenConfirmationWindow(GetResourceValue("Pepair_Search_Rom_Error_Step1"));
                }
            }
            OnRefresh();
        }
    }
}
