/*
 * Drives a limit and activation dialog. On opening it reads a LimitPageMode parameter and fills
 * featureModel with either the paid and free items of one function or one item per function, and
 * each item's buy event opens a purchase page chosen from the page of origin and the item's
 * status. A second path takes an email and order ID, calls IRegisterService on a worker thread,
 * turns the returned OrderInfo list into ActivatedFeatureList rows, binds the chosen rows, syncs
 * registration data and closes the dialog. The fields orderInfo and productID carry state between
 * these steps, while isChecking and IsEnableSelect block the UI and repeat clicks while a request
 * runs. DialogOpened must run before any buy or activate command, because every one of them reads
 * _limitParameter.
 */
using CommonServiceLocator;
using Module.Base.Activity.Enum;
using Module.Base.Activity.Model;
using Module.Base.Activity.Utilities;
using Module.Base.Activity.View.FeatureDisplay;
using Module.Base.Utilities;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using Project.DB.Config.Model;
using Project.Enums.Control;
using Project.Events;
using Service.DllResSvrLibrary;
using Service.DllResSvrLibrary.Model;
using Service.DllResSvrLibrary.Resister;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utilities;
using Utilities.EncryptAndDecrypt;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Utilities.TWeb;
using Module.Base.ViewModel.DialogWindow;
using static Service.DllResSvrLibrary.TimeLimitService;
using static Utilities.ThreadInvoke.FunctionInvoke;
using Core.Tracing;
using Core.Tracing.Enum;

namespace Module.Base.ViewModel.Limit
{
    /// <summary>
    /// Dialog view model that holds both the feature list and the activation panel, and switches
    /// between them through IsShowReg and isVerify.
    /// </summary>
    public class MainLimitViewModel : DialogWindowBase
    {
        /// <summary>
        /// Resolved once in the constructor and used for activating, binding and syncing; its
        /// ErrorEvent gets HttpResquest_ErrorEvent attached before each request.
        /// </summary>
        private readonly IRegisterService httpResquest;
        /// <summary>
        /// Filled by ActivateFeature on the worker thread. ActivatSingleProduct reads it later, and
        /// UpdateFeatureStatus writes hasBindCode back into its entries.
        /// </summary>
        private List<OrderInfo> orderInfo;
        /// <summary>
        /// Set in DialogOpened. OnGoPro changes its FromPage for a single Buy call and then
        /// restores it.
        /// </summary>
        private LimitPageMode _limitParameter;
        private string _titleTip;

        public string TitleTip
        {
            get { return _titleTip; }
            set { SetProperty(ref _titleTip, value); }
        }

        private bool _isShowReg;

        /// <summary>
        /// Shows the registration panel. Acticate sets it, while outside clicks, cancelling and
        /// finished activations clear it.
        /// </summary>
        public bool IsShowReg
        {
            get { return _isShowReg; }
            set { SetProperty(ref _isShowReg, value); }
        }

        private bool _IsEnableSelect;

        /// <summary>
        /// Cleared whenever a verify or bind request starts, and set again in the completion
        /// callbacks.
        /// </summary>
        public bool IsEnableSelect
        {
            get { return _IsEnableSelect; }
            set { SetProperty(ref _IsEnableSelect, value); }
        }

        /// <summary>
        /// Items shown in ViewListContent. DialogOpened clears it, and then CeaateViewList or
        /// CreareAllLimitView fills it again.
        /// </summary>
        public ObservableCollection<FeatureModel> featureModel
        {
            get;
        } = new ObservableCollection<FeatureModel>();

        /// <summary>
        /// One row per returned order, built by CreateActivatedFeatureView and updated in place
        /// after binding.
        /// </summary>
        public ObservableCollection<FeatureModel> ActivatedFeatureList
        {
            get;
        } = new ObservableCollection<FeatureModel>();

        public DelegateCommand<MouseButtonEventArgs> MouseLeftDownCommand { get; }

        private Thickness _Thickness;

        /// <summary>
        /// The single-function view uses a bottom margin of 34 and the all-functions view uses 18.
        /// </summary>
        public Thickness BMargin
        {
            get { return _Thickness; }
            set { SetProperty(ref _Thickness, value); }
        }

        private Dictionary<string, List<string>> _FeatureDic;

        /// <summary>
        /// In the single-function view it holds one key, the localized function name, mapped to an
        /// empty list. The all-functions view leaves it empty.
        /// </summary>
        public Dictionary<string, List<string>> FeatureDic
        {
            get { return _FeatureDic; }
            set { SetProperty(ref _FeatureDic, value); }
        }

        private Control viewListContent;

        /// <summary>
        /// Holds the view built on opening: SingleFeatureView for a specific function,
        /// AllFeatureView when the function is None.
        /// </summary>
        public Control ViewListContent
        {
            get { return viewListContent; }
            set { SetProperty(ref viewListContent, value); }
        }

        private string _title;

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private string _Tip;

        public string Tip
        {
            get { return _Tip; }
            set { SetProperty(ref _Tip, value); }
        }

        private string _orderID;

        public string OrderID
        {
            get { return _orderID; }
            // The setter callback clears Error, so an old validation message goes away as soon as
            // the user edits the order ID.
            set { SetProperty(ref _orderID, value, onInfochange); }
        }

        private string _Email;

        public string Email
        {
            get { return _Email; }
            // The setter callback clears Error here as well.
            set { SetProperty(ref _Email, value, onInfochange); }
        }

        /// <summary>
        /// Called by SetProperty only when the value really changes, so setting the same text again
        /// leaves Error as it is.
        /// </summary>
        private void onInfochange()
        {
            Error = "";
        }

        private bool _isChecing = false;

        /// <summary>
        /// While true, Onverirfy returns at once, so a second click cannot start a second request.
        /// </summary>
        public bool isChecking
        {
            get { return _isChecing; }
            set { SetProperty(ref _isChecing, value); }
        }

        private bool _isVerify = true;

        /// <summary>
        /// Starts true, is set false only when verification returns more than one order, and goes
        /// back to true on opening or cancelling.
        /// </summary>
        public bool isVerify
        {
            get { return _isVerify; }
            set { SetProperty(ref _isVerify, value); }
        }

        private bool _isPopupOpen = false;

        public bool isPopupOpen
        {
            get { return _isPopupOpen; }
            set { SetProperty(ref _isPopupOpen, value); }
        }

        private string _error;

        /// <summary>
        /// The single message line for validation, network and server errors. Verify clears it
        /// first, and the error handler may set it from another thread.
        /// </summary>
        public string Error
        {
            get { return _error; }
            set { SetProperty(ref _error, value); }
        }

        /// <summary>
        /// Only resolves the service and wires the commands. The dialog parameters are not read
        /// until DialogOpened.
        /// </summary>
        public MainLimitViewModel()
        {
            httpResquest = ServiceLocator.Current.GetInstance<IRegisterService>();
            ActicateCommand = new DelegateCommand(Acticate);
            MouseLeftDownCommand = new DelegateCommand<MouseButtonEventArgs>(OnLeftMouseDown);
            BuyNowCommand = new DelegateCommand(OnBuy);
            VerifyCommand = new DelegateCommand(Onverirfy);
            ActivatCommand = new DelegateCommand(OnActivat);
            CancelCommand = new DelegateCommand(OnCancel);
        }

        /// <summary>
        /// Resets the request flags before building anything, so a dialog reopened after an aborted
        /// request starts usable again.
        /// </summary>
        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            isVerify = true;
            IsEnableSelect = true;
            isChecking = false;
            // Every title, tip and list below branches on this parameter's FunctionModel, and Buy
            // reads its FromPage.
            _limitParameter = GetDialogParameterValue<LimitPageMode>(parameters, DialogWindowParameter.LimitParam);
            // Both list builders only add items, so without this clear a reopened dialog would
            // show every item twice.
            featureModel.Clear();
            CreateRevocerPanel();
            SetTracingDevice();
            TracingUserAction.Instance.SubmitAction(EventCategory.Sidebar, EventAction.View_Message, "", null, false);
        }

        public DelegateCommand ActicateCommand
        {
            get; set;
        }

        public DelegateCommand BuyNowCommand
        {
            get; set;
        }

        /// <summary>
        /// Only records the click and shows the registration panel. Verification starts from
        /// VerifyCommand.
        /// </summary>
        private void Acticate()
        {
            TracingUserAction.Instance.SubmitAction(EventCategory.Sidebar, EventAction.Activate, "By:Click", null, false);
            IsShowReg = true;
        }

        /// <summary>
        /// Passes no item, so isSubscribed stays null and the buy URL depends only on FromPage.
        /// </summary>
        private void OnBuy()
        {
            Buy(null);
        }

        /// <summary>
        /// Maps the item's status to the isSubscribed flag of the buy URL. OutOfPCLimit gives
        /// false, Expired gives true, and a null item or any other status gives null. For example,
        /// an Expired item opened from the Activate_Reinstall page requests
        /// GetBuyURL(Activate_Reinstall, true).
        /// </summary>
        private void Buy(FeatureModel featureModel)
        {
            SetTracingDevice();
            TracingUserAction.Instance.SubmitAction(EventCategory.Sidebar, EventAction.Buy, "By:Click", null, false);
            // Tracing is set from the same FromPage before the URL is built, so an OnGoPro
            // override reaches both.
            URLManager.SetTracing(_limitParameter.FromPage);
            bool? isSubscribed = null;
            if (featureModel != null)
            {
                if (featureModel.Status == FeatureStatus.OutOfPCLimit)
                {
                    isSubscribed = false;
                }
                else if (featureModel.Status == FeatureStatus.Expired)
                {
                    isSubscribed = true;
                }
            }
            WebTool.OpenWebPage(URLManager.Instance.GetBuyURL(_limitParameter.FromPage, isSubscribed));
        }

        /// <summary>
        /// Any left click closes the registration panel unless the element hit is itself the Border
        /// named b_Account or b_Activated.
        /// </summary>
        private void OnLeftMouseDown(MouseButtonEventArgs obj)
        {
            if (obj.OriginalSource is Border border)
            {
                if (border.Name == "b_Account" || border.Name == "b_Activated")
                {
                    return;
                }
            }
            IsShowReg = false;
        }

        /// <summary>
        /// Returns the localized short name of the function, or an empty string for None and for
        /// any value not listed.
        /// </summary>
        private string GetFunctionName(FunctionModel functionModel)
        {
            string str = "";
            switch (functionModel)
            {
                case FunctionModel.Recover_Lost_Data:
                    str = GetResourceValue("Recover_Function");
                    break;

                case FunctionModel.Extract_Importtant_Data:
                    str = GetResourceValue("Extract_Function");
                    break;

                case FunctionModel.Repair_System_Problem:
                    str = GetResourceValue("Repair_Function");
                    break;

                case FunctionModel.Upgrade_OS:
                    str = GetResourceValue("Upgrade_Function");
                    break;

                case FunctionModel.Clear_System_Cache:
                    str = GetResourceValue("Clear_Function");
                    break;

                case FunctionModel.Remove_FRP_Lock:
                    str = GetResourceValue("Remove_Fcuntion");
                    break;

                case FunctionModel.Bypass_FRP_Lock:
                    str = GetResourceValue("ByPass_Function");
                    break;

                case FunctionModel.Manage_Device_Data:
                    str = GetResourceValue("ModuleEntry_DataManager_Title");
                    break;
            }
            return str;
        }

        /// <summary>
        /// Sets the title and subtitle first. None builds the list of all functions and returns
        /// before Tip is set. Any other value sets Tip with the count 1 and builds the list for
        /// that single function.
        /// </summary>
        private void CreateRevocerPanel()
        {
            CreateTitle();
            CreateTitleTip();
            if (_limitParameter.FunctionModel == FunctionModel.None)
            {
                CreareAllLimitView();
                return;
            }
            Tip = GetResourceValue("Activate_Title_Tip").Format(1);
            CeaateViewList(_limitParameter.FunctionModel);
        }
        #region 创建标题

        /// <summary>
        /// Only Manage_Device_Data picks between two keys, using IsOverCount. None falls through to
        /// the default title.
        /// </summary>
        private void CreateTitle()
        {
            switch (_limitParameter.FunctionModel)
            {
                case FunctionModel.Recover_Lost_Data:
                    Title = GetResourceValue("Harass_Recovery_Title");
                    break;

                case FunctionModel.Extract_Importtant_Data:
                    Title = GetResourceValue("Harass_Extract_Title");
                    break;

                case FunctionModel.Repair_System_Problem:
                    Title = GetResourceValue("Harass_Fix_Title");
                    break;

                case FunctionModel.Upgrade_OS:
                    Title = GetResourceValue("Harass_Reinstall_Title");
                    break;

                case FunctionModel.Clear_System_Cache:
                    Title = GetResourceValue("Harass_Clean_Title");
                    break;

                case FunctionModel.Remove_FRP_Lock:
                    Title = GetResourceValue("Harass_Unlock_Title");
                    break;

                case FunctionModel.Bypass_FRP_Lock:
                    Title = GetResourceValue("Harass_Bypass_Title");
                    break;

                case FunctionModel.Manage_Device_Data:
                    Title = GetResourceValue(_limitParameter.IsOverCount ? "Harass_Manager_PlusNumber_Title" : "Harass_Manager_Title");
                    break;

                default:
                    Title = GetResourceValue("DroidKit_Limit_Title");
                    break;
            }
        }

        #endregion 创建标题

        #region 创建副标题

        /// <summary>
        /// None and the default case use the same key. Manage_Device_Data again switches on
        /// IsOverCount.
        /// </summary>
        private void CreateTitleTip()
        {
            switch (_limitParameter.FunctionModel)
            {
                case FunctionModel.None:
                    TitleTip = GetResourceValue("DroidKit_Limit_Tip");
                    break;

                case FunctionModel.Recover_Lost_Data:
                    TitleTip = GetResourceValue("Harass_Recovery_Tip");
                    break;

                case FunctionModel.Extract_Importtant_Data:
                    TitleTip = GetResourceValue("Harass_Extract_Tip");
                    break;

                case FunctionModel.Repair_System_Problem:
                    TitleTip = GetResourceValue("Harass_Fix_Tip");
                    break;

                case FunctionModel.Upgrade_OS:
                    TitleTip = GetResourceValue("Harass_Reinstall_Tip");
                    break;

                case FunctionModel.Clear_System_Cache:
                    TitleTip = GetResourceValue("Harass_Clean_Tip");
                    break;

                case FunctionModel.Remove_FRP_Lock:
                    TitleTip = GetResourceValue("Harass_Unlock_Tip");
                    break;

                case FunctionModel.Bypass_FRP_Lock:
                    TitleTip = GetResourceValue("Harass_Bypass_Tip");
                    break;

                case FunctionModel.Manage_Device_Data:
                    TitleTip = GetResourceValue(_limitParameter.IsOverCount ? "Harass_Manager_PlusNumber_SubTitle" : "Harass_Manager_Tip");
                    break;

                default:
                    TitleTip = GetResourceValue("DroidKit_Limit_Tip");
                    break;
            }
        }

        #endregion 创建副标题

        /// <summary>
        /// ReadUsedTimes returns a pair. Clear_System_Cache reads Item2, and every other function,
        /// Upgrade_OS included, reads Item1.
        /// </summary>
        private int GetFreeUsedTimes(FunctionModel functionModel)
        {
            var times = ServiceLocator.Current.GetInstance<IRegisterService>().ReadUsedTimes();
            if (functionModel == FunctionModel.Clear_System_Cache)
            {
                return times.Item2;
            }
            return times.Item1;
        }

        #region 创建单个模块功能列表

        /// <summary>
        /// Fills featureModel with a fixed set of localized rows for one function, each marked free
        /// or paid. Upgrade_OS, Clear_System_Cache and Manage_Device_Data also show remaining-use
        /// text on their limited rows.
        /// </summary>
        private void CeaateViewList(FunctionModel _functionModel)
        {
            BMargin = new Thickness(0, 0, 0, 34);
            ViewListContent = new SingleFeatureView();
            FeatureDic = new Dictionary<string, List<string>>();
            List<string> stringsTip = new List<string>();
            var functionName = GetFunctionName(_functionModel);
            switch (_functionModel)
            {
                case FunctionModel.Recover_Lost_Data:
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Recover_Function1"), isFree = true });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Recover_Function2"), isFree = true });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Recover_Function3"), isFree = false });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Recover_Function4"), isFree = false });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Recover_Function5"), isFree = false });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Recover_Function6"), isFree = false });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Recover_Function7"), isFree = false });
                    // The same key is written again after the switch, so this assignment only
                    // matters until then.
                    FeatureDic[functionName] = stringsTip;
                    break;

                case FunctionModel.Extract_Importtant_Data:
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Extract_Function1"), isFree = true });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Extract_Function2"), isFree = true });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Extract_Function3"), isFree = false });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Extract_Function4"), isFree = false });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Extract_Function5"), isFree = false });
                    break;

                case FunctionModel.Repair_System_Problem:
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Repair_Function1"), isFree = true });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Repair_Function2"), isFree = false });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Repair_Function3"), isFree = false });
                    break;

                case FunctionModel.Upgrade_OS:
                    // Item1 of the used-times pair becomes the remaining-times text on the third
                    // row.
                    var usedTime = GetFreeUsedTimes(FunctionModel.Upgrade_OS);
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Upgrade_Function1"), isFree = true });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Upgrade_Function2"), isFree = true });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Upgrade_Function3"), isFree = false, isFreeTimeVisibility = true, FreeTimes = FeatureNameTool.GetReminTimes(usedTime) });
                    break;

                case FunctionModel.Clear_System_Cache:
                    // Item2 of the pair feeds this function's remaining-times text.
                    var usedTime2 = GetFreeUsedTimes(FunctionModel.Clear_System_Cache);
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Clear_Function1"), isFree = true });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Clear_Function2"), isFree = true });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Clear_Function3"), isFree = false, isFreeTimeVisibility = true, FreeTimes = FeatureNameTool.GetReminTimes(usedTime2) });
                    break;

                case FunctionModel.Remove_FRP_Lock:
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Remove_Fcuntion1"), isFree = true });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Remove_Fcuntion2"), isFree = false });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Remove_Fcuntion3"), isFree = false });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("Remove_Fcuntion4"), isFree = false });
                    break;

                case FunctionModel.Bypass_FRP_Lock:
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("ByPass_Function1"), isFree = true });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("ByPass_Function2"), isFree = false });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("ByPass_Function3"), isFree = false });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("ByPass_Function4"), isFree = false });
                    break;

                case FunctionModel.Manage_Device_Data:
                    var usedTime3 = GetFreeUsedTimes(FunctionModel.Manage_Device_Data);
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip1"), isFree = true });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip2"), isFree = true });
                    // Reads the import count twice, once to pick the remaining-count text and once
                    // as the first format argument, with 50 as the second argument. The export row
                    // below follows the same pattern.
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip3"), isFree = false, isFreeTimeVisibility = true, FreeTimes = FeatureNameTool.GetReminCounts(TimeLimitService.Instance.GetFreeCount(LimitType.FreeImportCount)).Format(TimeLimitService.Instance.GetFreeCount(LimitType.FreeImportCount), 50) });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip4"), isFree = false, isFreeTimeVisibility = true, FreeTimes = FeatureNameTool.GetReminCounts(TimeLimitService.Instance.GetFreeCount(LimitType.FreeExportCount)).Format(TimeLimitService.Instance.GetFreeCount(LimitType.FreeExportCount), 50) });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip5"), isFree = true });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip6"), isFree = false });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip7"), isFree = false });
                    featureModel.Add(new FeatureModel { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip8"), isFree = false });
                    break;
            }
            // Iterates over a copy. Each item's buy event goes to Buy with the item itself, so the
            // item's status decides isSubscribed.
            featureModel.ToList().ForEach(p => p.OnBuyEvent += Buy);
            // Uses the indexer rather than Add, so the key already written by the
            // Recover_Lost_Data case is replaced instead of throwing a duplicate-key exception.
            FeatureDic[functionName] = stringsTip;
        }
        #endregion 创建单个模块功能列表

        #region 创建所有模块功能列表

        /// <summary>
        /// Adds one item per function, eight in the order shown, sends their buy events through
        /// OnGoPro, and then marks the ones already licensed.
        /// </summary>
        private void CreareAllLimitView()
        {
            BMargin = new Thickness(0, 0, 0, 18);
            ViewListContent = new AllFeatureView();
            FeatureDic = new Dictionary<string, List<string>>();
            featureModel.Add(new FeatureModel(FunctionModel.Remove_FRP_Lock));
            featureModel.Add(new FeatureModel(FunctionModel.Bypass_FRP_Lock));
            featureModel.Add(new FeatureModel(FunctionModel.Recover_Lost_Data));
            featureModel.Add(new FeatureModel(FunctionModel.Repair_System_Problem));
            featureModel.Add(new FeatureModel(FunctionModel.Extract_Importtant_Data));
            featureModel.Add(new FeatureModel(FunctionModel.Manage_Device_Data));
            featureModel.Add(new FeatureModel(FunctionModel.Upgrade_OS));
            featureModel.Add(new FeatureModel(FunctionModel.Clear_System_Cache));
            featureModel.ToList().ForEach(p => p.OnBuyEvent += OnGoPro);
            UpdateActivateStatus();
        }

        /// <summary>
        /// For items whose status is anything but Available, FromPage is swapped to that function's
        /// activate page for the one Buy call and restored afterwards. For example, an expired
        /// Bypass_FRP_Lock item buys with Activate_Bypass and isSubscribed true, and the original
        /// page is put back.
        /// </summary>
        private void OnGoPro(FeatureModel obj)
        {
            var fromPage = _limitParameter.FromPage;
            if (obj.Status != FeatureStatus.Available)
            {
                switch (obj.FunctionModel)
                {
                    case FunctionModel.Recover_Lost_Data:
                        _limitParameter.FromPage = PageType.Activate_Recovery;
                        break;

                    case FunctionModel.Extract_Importtant_Data:
                        _limitParameter.FromPage = PageType.Activate_Extract;
                        break;

                    case FunctionModel.Repair_System_Problem:
                        _limitParameter.FromPage = PageType.Activate_Fix;
                        break;

                    case FunctionModel.Upgrade_OS:
                        _limitParameter.FromPage = PageType.Activate_Reinstall;
                        break;

                    case FunctionModel.Clear_System_Cache:
                        _limitParameter.FromPage = PageType.Activate_Clean;
                        break;

                    case FunctionModel.Remove_FRP_Lock:
                        _limitParameter.FromPage = PageType.Activate_Remove;
                        break;

                    case FunctionModel.Bypass_FRP_Lock:
                        _limitParameter.FromPage = PageType.Activate_Bypass;
                        break;

                    case FunctionModel.Manage_Device_Data:
                        _limitParameter.FromPage = PageType.Activate_Manager;
                        break;
                }
            }
            Buy(obj);
            // Restoring here keeps later buys from the dialog's own button on the page the dialog
            // was opened from.
            _limitParameter.FromPage = fromPage;
        }

        /// <summary>
        /// Products from GetAllProduct with an empty LimitStr count as activated. A matching
        /// featureModel item, compared by Feature and FeatureName, gets isActivity set. A null
        /// product list skips both loops but still publishes an empty FeatureActivatedInfo.
        /// </summary>
        private void UpdateActivateStatus()
        {
            var value = ServiceLocator.Current.GetInstance<IRegisterService>().GetAllProduct();
            value?.ForEach(p =>
            {
                var features = featureModel.FirstOrDefault(j => j.Feature == p.FeatureName);
                if (features != null)
                {
                    if (string.IsNullOrEmpty(p.LimitStr))
                    {
                        features.isActivity = true;
                    }
                }
            });

            FeatureActivatedInfo info = new FeatureActivatedInfo();
            // Collects every unlimited product name, including names that match no item in
            // featureModel.
            value?.ForEach(p =>
            {
                if (string.IsNullOrEmpty(p.LimitStr))
                {
                    info.Features.Add(p.FeatureName);
                }
            });

            // Publishes on the aggregator so other subscribers can refresh their own activated
            // state.
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<FeatureActivatedEvent>().Publish(info);
        }
        #endregion 创建所有模块功能列表

        public DelegateCommand VerifyCommand
        {
            get; set;
        }

        public DelegateCommand ActivatCommand
        {
            get; set;
        }

        public DelegateCommand CancelCommand
        {
            get; set;
        }

        /// <summary>
        /// Validates on the UI thread in the order email, order ID, internet. The first failure
        /// sets Error and returns before the busy flags change.
        /// </summary>
        private void Onverirfy()
        {
            Error = "";
            if (isChecking)
            {
                return;
            }

            TracingUserAction.Instance.SubmitAction(EventCategory.Sidebar, EventAction.Verify_Click, "By:Click", null, false);
            if (string.IsNullOrEmpty(Email))
            {
                Error = GetResourceValue("Active_PlaceHolder_Account");
                return;
            }

            if (string.IsNullOrEmpty(OrderID))
            {
                Error = GetResourceValue("Active_PlaceHolder_Code");
                return;
            }

            if (!RegisterTools.GetInstence().VerifyInternetConnected())
            {
                Error = GetResourceValue("activate_error_disinternet");
                return;
            }
            // Set before the worker starts, so further clicks hit the isChecking guard above.
            isChecking = true;
            IsEnableSelect = false;
            SetTracingDevice();
            InvokeByThread(() =>
            {
                // Attached on the worker thread just before the request. It is detached in the
                // completion callback or by the handler itself.
                httpResquest.ErrorEvent += HttpResquest_ErrorEvent;
                // Both inputs are trimmed, so stray spaces from pasting do not fail the lookup.
                orderInfo = httpResquest.ActivateFeature(Email.Trim(), OrderID.Trim());
                SetTracingDevice();
                // The result is traced as True whenever at least one order came back, even if that
                // order carries an error.
                TracingUserAction.Instance.SubmitAction(EventCategory.Sidebar, EventAction.Activate_Result, $"Email:{Email},Result:{(orderInfo.Count>0?"True":"False")}", null, false);
                InvokeByMainThread(() =>
                {
                    // Exactly one order: an "expire" or "bind" error shows a message, and
                    // otherwise the order is activated directly and the dialog closes. Several
                    // orders: the selection list is shown so the user can choose. None: a generic
                    // message, unless the error handler already set one.
                    if (orderInfo.Count == 1)
                    {
                        if ("expire".Equals(orderInfo.FirstOrDefault().error))
                        {
                            Error = GetResourceValue("Activate_Expired");
                        }
                        else if ("bind".Equals(orderInfo.FirstOrDefault().error))
                        {
                            Error = GetResourceValue("Activate_Morethan");
                        }
                        else
                        {
                            IsShowReg = false;
                            CreateActivatedFeatureView(orderInfo);
                            // The only row's PrimaryID becomes productID, unless the row is
                            // already active.
                            ActivatSingleProduct(ActivatedFeatureList.ToList());
                            CloseDialog(true, null);
                        }
                    }
                    else if (orderInfo.Count > 1)
                    {
                        isVerify = false;
                        IsShowReg = true;
                        // The list is built but not bound. Binding waits for the user to press
                        // ActivatCommand.
                        CreateActivatedFeatureView(orderInfo);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(Error))
                        {
                            Error = GetResourceValue("feature_error").Format("DroidKit");
                        }
                    }
                });
            }, "Activate_Thread", null, new Action<bool>(final =>
            {
                // In the callback passed last, the order is synced on a task with the trimmed
                // inputs. The handler is then detached and the busy flags cleared, so the UI is
                // unlocked even when nothing was found.
                InvokeByTaskFactory(() =>
                {
                    httpResquest.SyncSingleOrder(orderInfo, Email.Trim(), OrderID.Trim());
                });
                httpResquest.ErrorEvent -= HttpResquest_ErrorEvent;
                isChecking = false;
                IsEnableSelect = true;
            }));
        }

        /// <summary>
        /// Detaches itself first, so one failure is handled once. An empty Result is treated as no
        /// connection. Otherwise the message is copied onto every row whose PrimaryID is in
        /// productID and is also shown in Error.
        /// </summary>
        private void HttpResquest_ErrorEvent(Service.DllResSvrLibrary.Resister.VerifyResult obj)
        {
            SetTracingDevice();
            TracingUserAction.Instance.SubmitAction(EventCategory.Sidebar, EventAction.Activate_Result, $"Email:{Email},Result: False", null, false);
            httpResquest.ErrorEvent -= HttpResquest_ErrorEvent;
            if (string.IsNullOrEmpty(obj.Result))
            {
                Error = GetResourceValue("activate_error_disinternet");
                return;
            }
            // productID stays null until ActivatSingleProduct first runs, so errors during plain
            // verification only set Error.
            if (productID != null)
            {
                ActivatedFeatureList.ToList().ForEach(i =>
                {
                    if (productID.Contains(i.PrimaryID))
                    {
                        i.isRequesError = true;
                        i.RequestErrorStr = obj.Result;
                    }
                });
            }
            Error = obj.Result;
        }

        /// <summary>
        /// Hides the panel and returns to the email and order entry state without clearing the
        /// entered values.
        /// </summary>
        private void OnCancel()
        {
            IsShowReg = false;
            isVerify = true;
        }

        /// <summary>
        /// Binds rows the user checked plus rows already active. If neither exists, it returns
        /// without starting a request.
        /// </summary>
        private void OnActivat()
        {
            TracingUserAction.Instance.SubmitAction(EventCategory.Sidebar, EventAction.Activate_Click, "By:Click", null, false);
            IsEnableSelect = false;
            var SelectProduct = ActivatedFeatureList.Where(j => j.IsSelected == true || j.isActivity == true).ToList();
            if (SelectProduct.Count == 0)
            {
                return;
            }
            ActivatSingleProduct(SelectProduct);
        }

        /// <summary>
        /// Primary IDs of the chosen rows that are not yet active. It is passed by ref to
        /// BindFeature, and the error handler and UpdateFeatureStatus read it afterwards.
        /// </summary>
        List<int> productID;

        /// <summary>
        /// Binds the rows in the background, then syncs register info, resets usage counters for
        /// certain feature codes in orderInfo, refreshes activation status on the main thread and
        /// closes the dialog.
        /// </summary>
        private void ActivatSingleProduct(List<FeatureModel> SelectProduct)
        {
            // Already active rows are left out. For example, rows with IDs 5 (active) and 7
            // (inactive) give productID [7].
            productID = SelectProduct.Where(J => J.isActivity == false).Select(j => j.PrimaryID).ToList();
            isChecking = true;
            IsEnableSelect = false;
            InvokeByThread(() =>
            {
                // Runs the bind on the worker thread. If productID is empty it returns at once,
                // and the callback still syncs and closes.
                UpdateFeatureStatus();
            }, "", null, new Action<bool>(result =>
            {
                InvokeByTaskFactory(() =>
                {
                    httpResquest.SyncRegisterInfo();
                    IsEnableSelect = true;

                    // Any order whose feature list has one of the codes below resets the matching
                    // counters with the fixed arguments shown.
                    if (orderInfo.Count > 0)
                    {
                        foreach (var item in orderInfo)
                        {
                            if (item.feature.Contains("35-008"))
                            {
                                TimeLimitService.Instance.SetUsedCount(LimitType.FreeImportCount, TimeLimitService.Instance.DefaultLimitCount, false);
                                TimeLimitService.Instance.SetUsedCount(LimitType.FreeExportCount, TimeLimitService.Instance.DefaultLimitCount, true);
                            }
                            var iRegisterService = ServiceLocator.Current.GetInstance<IRegisterService>();

                            if (item.feature.Contains("35-006"))
                            {
                                iRegisterService.UpdateUsedTimes("upgradeos", 3);
                            }
                            if (item.feature.Contains("35-007"))
                            {
                                iRegisterService.UpdateUsedTimes("clean", 3);
                            }
                        }
                    }
                    IsShowReg = false;
                    InvokeByMainThread(() =>
                    {
                        // The activation refresh and event publishing are posted to the main
                        // thread, while the dialog is closed from the task.
                        UpdateActivateStatus();
                    });
                    CloseDialog(true, null);
                });
            }));
        }

        /// <summary>
        /// Builds one row per order. A feature code is taken only when limitFeature is "feature",
        /// and then only its first entry. The enum defaults to feature and switches on
        /// "fullToolkit" or "Toolkit". ProductID is the AES encryption of Email, OrderID and the
        /// order id joined together.
        /// </summary>
        private void CreateActivatedFeatureView(List<OrderInfo> orderInfo)
        {
            ActivatedFeatureList.Clear();
            orderInfo.ForEach(i =>
            {
                FeatureModel FModel = new FeatureModel();
                string feature = "";
                if (i.limitFeature == "feature")
                {
                    feature = i.feature[0];
                }
                var isToolkit = false;
                FModel.PrimaryID = i.id;
                FModel.ProductID = AESManage.AESEncrypt(Email + OrderID + i.id.ToString(), false);
                FeatureEnun enun = FeatureEnun.feature;
                if (i.limitFeature == "fullToolkit")
                {
                    enun = FeatureEnun.fullToolkit;
                }
                if (i.limitFeature == "Toolkit")
                {
                    enun = FeatureEnun.Toolkit;
                }
                // GetName reports through the ref argument whether the code names a toolkit, and
                // that decides whether a sub-list or a FunctionModel is filled below.
                FModel.FeatureName = FeatureNameTool.GetName(feature, enun, ref isToolkit);
                FModel.StateStr = GetResourceValue("Activate_CanActicate");
                FModel.isToolKit = isToolkit;
                if (isToolkit)
                {
                    FModel.FeatureList.Clear();
                    i.feature.ForEach(p =>
                    {
                        // The ref flag may change here, but FModel.isToolKit was already assigned,
                        // so the row's toolkit state does not change.
                        var name = FeatureNameTool.GetName(p, FeatureEnun.feature, ref isToolkit);
                        FModel.FeatureList.Add(name);
                    });
                }
                else
                {
                    FModel.FunctionModel = FeatureNameTool.GetModelFromCode(feature);
                }
                // Only the exact string "true" marks the order as already bound. The row is then
                // active and Available.
                if (i.hasBindCode == "true")
                {
                    FModel.isActivity = true;
                    FModel.Status = FeatureStatus.Available;
                    FModel.StateStr = GetResourceValue("Activate_Actvited");
                }
                else
                {
                    FModel.isActivity = false;
                }
                if (string.IsNullOrEmpty(i.error))
                {
                    FModel.isError = false;
                }
                else
                {
                    FModel.isError = true;
                }

                // Substring match with "expire" checked first, so an error text containing both
                // words counts as Expired.
                if (i.error.Contains("expire"))
                {
                    FModel.Status = FeatureStatus.Expired;
                    FModel.StateStr = GetResourceValue("Activate_Expired");
                }
                else if (i.error.Contains("bind"))
                {
                    FModel.Status = FeatureStatus.OutOfPCLimit;
                    FModel.StateStr = GetResourceValue("Activate_Morethan");
                }
                ActivatedFeatureList.Add(FModel);
            });
            // Rows without errors are counted and preselected. Rows with errors get a buy action
            // through OnGoPro, so they route to the purchase page of their own function.
            var availableCount = 0;
            ActivatedFeatureList.ToList().ForEach(i =>
            {
                if (!i.isError)
                {
                    availableCount++;
                    i.IsSelected = true;
                }
                else
                {
                    i.OnBuyEvent += (e) =>
                    {
                        OnGoPro(e);
                    };
                }
            });
            // The tip shows how many rows can be activated. For example, three orders with one
            // error give 2.
            Tip = GetResourceValue("Activate_Title_Tips").Format(availableCount);
            ActivatedFeatureList.Desc(j => j.isError);
            // The groups are captured before any move. Each move below removes a row and inserts
            // it at index 0, so the group moved last ends up on top.
            var NotActivityList = ActivatedFeatureList.Where(j => j.isActivity == false && j.isError == false).ToList();
            // These two groups match StateStr against the literal texts shown, not the Status
            // field.
            var overdueList = ActivatedFeatureList.Where(j => j.StateStr == "Expired").ToList();
            var overcountList = ActivatedFeatureList.Where(j => j.StateStr == "Computer limit exceeded.").ToList();
            ActivatedFeatureList.Where(j => j.isError == false && j.isActivity == true).ToList()
            .ForEach(i =>
            {
                ActivatedFeatureList.Remove(i);
                ActivatedFeatureList.Insert(0, i);
            });
            overcountList.ForEach(i =>
            {
                ActivatedFeatureList.Remove(i);
                ActivatedFeatureList.Insert(0, i);
            });
            overdueList.ForEach(i =>
            {
                ActivatedFeatureList.Remove(i);
                ActivatedFeatureList.Insert(0, i);
            });
            // After these moves the order from the top is: inactive rows without errors, then the
            // Expired text group, then the limit-exceeded text group, then active rows, then the
            // rest. Inside each group the order is reversed.
            NotActivityList.ForEach(i =>
            {
                ActivatedFeatureList.Remove(i);
                ActivatedFeatureList.Insert(0, i);
            });
        }

        /// <summary>
        /// Binds the selected product IDs and applies the per-product result to the matching rows
        /// on the main thread. It does nothing when productID is empty.
        /// </summary>
        private void UpdateFeatureStatus()
        {
            if (productID.Any() == false)
            {
                return;
            }
            httpResquest.ErrorEvent += HttpResquest_ErrorEvent;
            // BindFeature gets productID by ref and may replace it, so the marking loop below sees
            // the updated IDs.
            var result = httpResquest.BindFeature(Email, OrderID, ref productID);
            // Cleared here as soon as the bind returns, before the rows are updated on the main
            // thread.
            isChecking = false;
            InvokeByMainThread(() =>
            {
                bool isToolKit = false;
                // Only ProductConifginfo results are used. For each one, an empty Limit means the
                // row is active, and any Limit means an error whose text depends on whether it is
                // "expire", "bind" or something else.
                result.ForEach(i =>
                {
                    if (i is ProductConifginfo)
                    {
                        var features = ActivatedFeatureList.FirstOrDefault(j => j.PrimaryID == i.productID);
                        features.isActivity = string.IsNullOrEmpty(i.Limit);
                        features.isError = !string.IsNullOrEmpty(i.Limit);
                        var feature = FeatureNameTool.GetName(i.CurrentFeatrue, FeatureEnun.feature, ref isToolKit);
                        // Set for every result. Failed rows show their problem through
                        // RequestErrorStr and isRequesError instead.
                        features.StateStr = GetResourceValue("Activate_Actvited");
                        if ("expire".Equals(i.Limit))
                        {
                            features.RequestErrorStr = GetResourceValue("feature_expire").Format(feature);
                            features.isRequesError = true;
                        }
                        else if ("bind".Equals(i.Limit))
                        {
                            features.RequestErrorStr = GetResourceValue("feature_bind").Format(feature);
                            features.isRequesError = true;
                        }
                        else if (!string.IsNullOrEmpty(i.Limit))
                        {
                            features.isRequesError = true;
                            features.RequestErrorStr = GetResourceValue("feature_error").Format(feature);
                        }

                        if (string.IsNullOrEmpty(i.Limit))
                        {
                            // Writing hasBindCode back into orderInfo keeps later rebuilds of the
                            // list showing this order as bound.
                            orderInfo.Where(j => j.id == i.productID).FirstOrDefault().hasBindCode = "true";
                        }
                    }
                });
                // Every ID still in productID is marked active. Then every active row without an
                // error is selected, and the list is sorted by isActivity.
                ActivatedFeatureList.ToList().ForEach(i =>
                {
                    if (productID.Any(p => p == i.PrimaryID))
                    {
                        i.isActivity = true;
                    }
                    if (i.isError == false && i.isActivity == true)
                    {
                        i.IsSelected = true;
                    }
                });
                ActivatedFeatureList.Desc(j => j.isActivity);
            });
        }
    }
}
