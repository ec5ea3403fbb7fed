/*
 * Base view model for Prism modules that tracks where navigation came from and goes, and gates
 * features behind an activation check. OnNavigatedTo captures the journal and parameters and
 * connects a shared parameter object's go-home and go-back callbacks to overridable hooks;
 * OnNavigatedFrom disconnects them. RequestNavigate records the target region, updates the static
 * module and page names shared by all instances, and sends the request on the main thread.
 * CheckIsRegisted publishes a verify model through the event aggregator and turns the subscriber's
 * answer into a yes/no result, showing activation, expiry or device-limit prompts when asked.
 * GetLimitItemCount and SetLimitItemCount combine that check with free-use counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using System.IO;

using Prism.Events;
using Prism.Regions;

using Utilities.AppTool;
using Utilities.TWeb;
using Utilities.ThreadInvoke;

using Service.Android.Connection;

using Project.AndroidData.Connect;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;

using Utilities.Extensions;
using Module.Base.Model.Parameter;

using Module.Base.Activity.Model;

using Service.DllResSvrLibrary;
using Module.Base.Utilities;
using Core.Tracing;
using Core.Tracing.Enum;
using Project.Events;
using Module.Base.Activity.Enum;

namespace Module.Base.ViewModel.Module
{
    public abstract class ModuleBase : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// Static, so every module view model shares it. SetTracingParameter overwrites it with
        /// every navigation target, including sub-views.
        /// </summary>
        public static NavigationName CurrentNavigationName;
        /// <summary>
        /// Changes only when the target is one of the top-level views listed in
        /// SetTracingParameter, so it keeps the last module while the user moves between that
        /// module's sub-views. OpenSupportDialogWindow switches on it.
        /// </summary>
        public static NavigationName CurrentModuleName;
        /// <summary>
        /// Region used by RequestNavigateFromLastRegion. It starts as "Shell_MainView" and is
        /// replaced by the region of the page being left in OnNavigatedFrom and by the region
        /// passed to every RequestNavigate call.
        /// </summary>
        protected string _lastRegionName;

        /// <summary>
        /// Time of day in seconds at the last read of IsCurrentMethodCallInvalid.
        /// </summary>
        private double _lastCkickSecond = 0;

        /// <summary>
        /// A new GUID string in "N" format (32 hex digits, no dashes) is made on each OnNavigatedTo
        /// and cleared on OnNavigatedFrom, so each visit to a page gets its own value.
        /// </summary>
        public string ModulePageGuide { get; set; }
        /// <summary>
        /// Replaced on every CheckIsRegisted call, so it holds only the most recent request sent to
        /// the checker.
        /// </summary>
        protected VerifyModel verifyModel { get; private set; }
        protected IRegionManager RegionManager { get; }
        protected IEventAggregator EventAggregator { get; }
        /// <summary>
        /// Set only in OnNavigatedTo. Until then OnBack returns without doing anything.
        /// </summary>
        protected IRegionNavigationJournal Journal { get; private set; }
        protected NavigationParameters NavigateParameters { get; set; }
        protected ModuleParameterBase ModuleParameter { get; set; }

        /// <summary>
        /// Debounce guard: returns true when one second or less has passed since the previous read,
        /// and every read resets the timestamp. Example: reads at 100.0 s and 100.8 s give false,
        /// then true; a third read at 102.0 s gives false, since 102.0 - 100.8 = 1.2. Because each
        /// read has a side effect, read it once per call.
        /// </summary>
        protected bool IsCurrentMethodCallInvalid
        {
            get
            {
                // Seconds since midnight on the local clock.
                double sec = DateTime.Now.TimeOfDay.TotalSeconds;
                bool ret = (sec - this._lastCkickSecond) <= 1;
                _lastCkickSecond = sec;

                return ret;
            }
        }

        public ModuleBase()
        {
            // Both services are resolved from the container when the object is built, and the
            // getter-only properties never change after that.
            RegionManager = this.GetInstance<IRegionManager>();
            EventAggregator = this.GetInstance<IEventAggregator>();
            _lastRegionName = "Shell_MainView";
        }

        /// <summary>
        /// Removes this instance's handlers so a parameter object that outlives the page no longer
        /// calls back into it.
        /// </summary>
        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
            _lastRegionName = navigationContext.NavigationService.Region.Name;
            if (ModuleParameter != null)
            {
                ModuleParameter.RequestCanGoHomeEvent -= Par_RequestCanGoHomeEvent;
                ModuleParameter.GoBackEvent = null;
            }
            ModulePageGuide = null;
        }

        /// <summary>
        /// Takes the journal and parameters of the incoming navigation. ModuleParameter is read
        /// from them under the NavigationParameter.Param key.
        /// </summary>
        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
            Journal = navigationContext.NavigationService.Journal;
            NavigateParameters = navigationContext.Parameters;
            ModuleParameter = this.GetNavigateParameterValue<ModuleParameterBase>(NavigationParameter.Param);
            if (ModuleParameter != null)
            {
                // Removing before adding keeps repeated navigations to the same reused instance
                // from subscribing the handler twice. GoBackEvent is assigned rather than added,
                // so it points to only one target at a time.
                ModuleParameter.RequestCanGoHomeEvent -= Par_RequestCanGoHomeEvent;
                ModuleParameter.GoBackEvent = null;
                ModuleParameter.RequestCanGoHomeEvent += Par_RequestCanGoHomeEvent;
                ModuleParameter.GoBackEvent = Par_GoBackEvent;
            }
            ModulePageGuide = Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Returning true makes Prism reuse an existing instance of this view for every navigation
        /// to it, which is why OnNavigatedTo must cope with running more than once.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Shows the support dialog when the current module's feature is activated, and the
        /// activation window otherwise. checkType and el are passed through as dialog parameters;
        /// an empty el falls back to the module's tracking label.
        /// </summary>
        public void OpenSupportDialogWindow(int checkType = 0, bool IsShowOnlineSupport = true, string el = "")
        {
            PageType pageType = PageType.Activate;
            string pageName = "";
            // The entry view opens the activation window without any licence check. Modules not

            // listed keep PageType.Activate and an empty tracking label.
            switch (ModuleBase.CurrentModuleName)
            {
                case NavigationName.ModuleEntryView:
                    TracingUserAction.Instance.SubmitAction(EventCategory.HomePage, EventAction.Login_Click, "From:HP", null, false);
                    this.OpenActivateWindow(pageType, new LimitPageMode());
                    return;
                case NavigationName.RecoverView:
                    pageName = "From:Recover";
                    pageType = PageType.Recovery_Activate;
                    break;
                case NavigationName.ExtractView:
                    pageName = "From:Extract";
                    pageType = PageType.Extract_Activate;
                    break;
                case NavigationName.FixView:
                    pageName = "From:Repair";
                    pageType = PageType.Fix_Activate;
                    break;
                case NavigationName.ReinstallOSView:
                    pageName = "From:Reinstall";
                    pageType = PageType.ReinstallOS_Activate;
                    break;
                case NavigationName.RemoveView:
                    pageName = "From:Unlock";
                    pageType = PageType.Remove_Activate;
                    break;
                case NavigationName.ByPassView:
                    pageName = "From:Bypass";
                    pageType = PageType.ByPass_Activate;
                    break;
                case NavigationName.CleanSystemView:
                    pageName = "From:Clean";
                    pageType = PageType.CleanSystem_Activate;
                    break;
                case NavigationName.DeviceManageView:
                    pageName = "From:Manage";
                    pageType = PageType.DeviceManage_Activate;
                    break;

            }
            // This check runs silently and opens no window itself; an inactive feature goes to the
            // else branch.
            if (this.CheckIsRegisted(pageType, "", false, false))
            {
                // Online support stays on only when webview_x86.exe exists in the web-view folder
                // and the live-chat flag is set. Otherwise it is turned off, whatever the caller
                // passed.
                if (!File.Exists($"{ApplicationTool.GetWebViewFolderPath()}\\webview_x86.exe") || !ApplicationTool.showLiveChat)
                {
                    IsShowOnlineSupport = false;
                }
                if (string.IsNullOrEmpty(el))
                {
                    el = pageName;
                }
                AddDialogWindowParameter(DialogWindowParameter.SupportIsShow, IsShowOnlineSupport);
                AddDialogWindowParameter(DialogWindowParameter.SupportType, checkType);
                AddDialogWindowParameter(DialogWindowParameter.SupportEl, el);
                TracingUserAction.Instance.SubmitAction(EventCategory.HomePage, EventAction.Support_Click, pageName, null, false);
                this.OpenDialogWindow(DialogWindowName.SupportDialogWindow, "", true);
            }
            else
            {
                TracingUserAction.Instance.SubmitAction(EventCategory.HomePage, EventAction.Login_Click, pageName, null, false);
                this.OpenActivateWindow(pageType, new LimitPageMode());

            }

        }


        /// <summary>
        /// Adapters connected to ModuleParameter in OnNavigatedTo. They forward to the virtual
        /// hooks so subclasses override the hooks rather than handle the events.
        /// </summary>
        private bool Par_RequestCanGoHomeEvent()
        {
            return this.OnRequestCanGoHomeEvent();
        }

        private void Par_GoBackEvent()
        {
            this.OnGoBackEvent();
        }

        /// <summary>
        /// By default, navigating home is always allowed. Override to block it, for example while
        /// an operation is running.
        /// </summary>
        public virtual bool OnRequestCanGoHomeEvent()
        {
            return true;
        }

        /// <summary>
        /// 如果backRegionName不为空，则回退到指定的backRegionName
        // 如果为空，则回退一次
        /// </summary>
        /// <param name="backRegionName"></param>
        public virtual void OnBack(string backRegionName = "")
        {
            // No journal means OnNavigatedTo has not run yet, so there is nothing to go back
            // through.
            if (Journal == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(backRegionName))
            {
                Journal.GoBack();
                return;
            }

            #region 指定回退
            
            // Reads Prism's private backStack field by reflection, so this depends on that field's
            // name. Entries are matched by Uri.OriginalString, which is the navigation name string
            // that RequestNavigate passed to Prism.
            Stack<IRegionNavigationJournalEntry> backStack = typeof(RegionNavigationJournal).GetField("backStack", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(Journal) as Stack<IRegionNavigationJournalEntry>;
            // Runs only when the target is somewhere on the stack; otherwise nothing happens.
            // Entries above the target are popped so that GoBack lands on it. Example: with a
            // stack of C, B, A (top first) and backRegionName "A", C and B are popped, then GoBack
            // navigates to A.
            if (backStack.Any() && backStack.FirstOrDefault(t => t.Uri.OriginalString == backRegionName) != null)
            {
                while (backStack.Peek().Uri.OriginalString != backRegionName)
                {
                    backStack.Pop();
                }
                Journal.GoBack();
            }
            #endregion
        }

        public virtual void OnGoBackEvent()
        {
            // Default only logs a warning. Modules that need the go-back callback must override
            // this.
            this.WriteWarning($"go back event is not override");
        }

        #region Navigate Parameters

        /// <summary>
        /// Add navigate parameter 
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void AddNavigateParameter(NavigationParameter key, object value)
        {
            // Created on demand so parameters can be added before any navigation has arrived.
            if (NavigateParameters == null)
            {
                NavigateParameters = new NavigationParameters();
            }

            // A new key is added to the existing collection.
            if (!NavigateParameters.ContainsKey(key.ToString()))
            {
                NavigateParameters.Add(key.ToString(), value);
            }
            else
            {
                // For an existing key, a new collection is built with the new value first. The
                // other entries are copied in, and the old value for that key is skipped, so the
                // key's value is replaced.
                NavigationParameters temp = new NavigationParameters();
                temp.Add(key.ToString(), value);
                foreach (var item in NavigateParameters)
                {
                    if (!temp.ContainsKey(item.Key))
                    {
                        temp.Add(item.Key, item.Value);
                    }
                }

                NavigateParameters = temp;
            }
        }

        /// <summary>
        /// These overloads without a parameters argument send NavigateParameters. That holds
        /// whatever arrived in OnNavigatedTo plus any values added since.
        /// </summary>
        public void RequestNavigateFromLastRegion(NavigationName navigationName)
        {
            RequestNavigateFromLastRegion(navigationName, NavigateParameters);
        }

        public void RequestNavigateFromLastRegion(NavigationName navigationName, NavigationParameters parameter)
        {
            RequestNavigate(_lastRegionName, navigationName, parameter);
        }

        public void RequestNavigate(string regionName, NavigationName navigationName)
        {
            RequestNavigate(regionName, navigationName, NavigateParameters);
        }

        public void RequestNavigate(string regionName, NavigationName navigationName, NavigationParameters parameter)
        {
            // Updates the static module and page names first, so the log lines below show the new
            // values.
            this.SetTracingParameter(navigationName);

            // Saved so that a later RequestNavigateFromLastRegion reuses this region.
            _lastRegionName = regionName;

            WriteDebugInfo($"navigate to: RegionName: <{regionName}>, NavigateName: <{navigationName}>");
            WriteDebugInfo($"current module name: {ModuleBase.CurrentModuleName}");
            WriteDebugInfo($"current navigation name: {ModuleBase.CurrentNavigationName}");
            // The navigation is sent to the main thread, so this method can be called from
            // background tasks.
            FunctionInvoke.InvokeByMainThread(() =>
            {
                RegionManager.RequestNavigate(regionName, navigationName.ToString(), parameter);
            });
        }
        #endregion

        /// <summary>
        /// True when the request needs more uses than are free. Example: needCount 3 with 2 free
        /// gives true.
        /// </summary>
        protected bool IsOverLimitCount(LimitType limitType, int needCount)
        {
            return needCount > TimeLimitService.Instance.GetFreeCount(limitType);
        }

        /// <summary>
        /// Returns how many items may be processed: all of needCount when activated, otherwise at
        /// most the free count. Example, not activated and not first use: 5 free and 3 needed gives
        /// 3 with no prompt. 5 free and 8 needed re-runs the check, which may open the buy window;
        /// if the user still isn't activated, it returns 5. 0 free gives 0 and a warning.
        /// </summary>
        protected int GetLimitItemCount(PageType pageType, LimitType limitType, int needCount, string deviceID, bool isOpenBuyWindow = true, bool isOverCountLimit = false)
        {

            //激活,不需要计算使用次数
            bool isActivate = this.CheckIsRegisted(pageType, deviceID, false, false);
            if (isActivate)
            {
                return needCount;
            }

            int freeCount = TimeLimitService.Instance.GetFreeCount(limitType);
            // The second check, which may show a window, runs only on first use, on a shortage or
            // when nothing is free. This lets the user activate partway through a task and get the
            // full count.
            if (TimeLimitService.Instance.IsFirstUse(limitType) || needCount > freeCount || freeCount == 0)
            {
                isActivate = this.CheckIsRegisted(pageType, deviceID, isOpenBuyWindow, isOverCountLimit);
            }

            if (isActivate)
            {
                freeCount = needCount;
            }
            else
            {
                // Never returns more than was asked for.
                freeCount = Math.Min(needCount, freeCount);
            }

            if (freeCount == 0)
            {
                this.WriteWarning($"there is not enough free count to continue while <{limitType}>");
            }
            return freeCount;
        }

        /// <summary>
        /// Records usage on a background task, so the caller doesn't wait. The activation check
        /// inside always uses PageType.DeviceManage_Activate, whatever limitType is, and skips
        /// recording when that check passes for the device.
        /// </summary>
        protected void SetLimitItemCount(string deviceNumber, LimitType limitType, int usedCount)
        {
            FunctionInvoke.InvokeByTaskFactory(() =>
            {
                //DeviceManage 默认激活，不需要计算使用次数
                if (this.CheckIsRegisted(PageType.DeviceManage_Activate, deviceNumber, false, false))
                {
                    return;
                }

                TimeLimitService.Instance.SetUsedCount(limitType, usedCount, true);
            });
        }


        /// <summary>
        /// 功能是否激活
        /// </summary>
        /// <param name="pageName"></param>
        /// <param name="DeviceID"></param>
        /// <returns></returns>
        protected bool CheckIsRegisted(Utilities.PageType pageType, string DeviceID = "", bool isOpenWidow = true, bool isOverCountLimit = false)
        {
            // A new request for every call. isToDevice is true only for a non-empty DeviceID. Page
            // types that GetFeatureCode doesn't list give an empty feature code.
            verifyModel = new VerifyModel();
            verifyModel.DeviceID = DeviceID;
            verifyModel.isToDevice = string.IsNullOrEmpty(DeviceID) ? false : true;
            verifyModel.Feature = GetFeatureCode(pageType).Item1;
            // Localized module title, used as the first argument of the expiry and device-limit
            // messages.
            string currentFeature = GetFeatureCode(pageType).Item2;

            VerifyResult veri;
            bool ret = false;
            // The event carries a callback that each subscriber calls with its checker function,
            // so all the work below runs inside the subscriber's call. With no subscriber, the
            // callback never runs and the method returns false.
            GetEvent<CheckRegistedPubSubEvent>().Publish(action =>
            {
                veri = action(verifyModel);
                // When the checker reports registration, these per-feature updates run on every
                // call, including silent ones. "35-008" resets both Device_Manage counters to the
                // default limit, and "35-006" and "35-007" report a count of 3 to the register
                // service.
                if (veri.isRegister)
                {
                    if (verifyModel.Feature == "35-008")//DataManager功能默认打开，但不规定免费使用次数，所以这条判断可以订正成功
                    {
                        TimeLimitService.Instance.SetUsedCount(LimitType.Device_Manage, TimeLimitService.Instance.DefaultLimitCount, false);
                        TimeLimitService.Instance.SetUsedCount(LimitType.Device_ManageUsedCount, TimeLimitService.Instance.DefaultLimitCount, true);
                    }
                    IRegisterService regService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IRegisterService>();
                    if (verifyModel.Feature == "35-006") //优化更新，没有修复成功也需要更新次数
                    {
                        regService.UpdateUsedTimes("upgradeos", 3);
                    }
                    if (verifyModel.Feature == "35-007")
                    {
                        regService.UpdateUsedTimes("clean", 3);
                    }
                }
                // Prompts appear only when isOpenWidow is true. The checker is asked again so the
                // branches below see its current answer.
                if (isOpenWidow)
                {
                    veri = action(verifyModel);
                    if (!veri.isRegister)
                    {
                        // After the activation window closes, the state is read again so the final
                        // result reflects an activation made in that window.
                        this.OpenActivateWindow(pageType, new LimitPageMode {IsOverCount = isOverCountLimit });
                        //重新检测，防止激活失败，检测
                        veri = action(verifyModel);
                        ret = false;
                    }
                    else if (veri.isExpired)
                    {
                        string Feature = "";
                        switch (verifyModel.Feature)
                        {
                            case "35-001":
                                Feature = GetResourceValue("feature_Screen_Unlocke");
                                break;
                            case "35-002":
                                Feature = GetResourceValue("feature_System_Fix");
                                break;
                            case "35-003":
                                Feature = GetResourceValue("feature_FRP_Bypass");
                                break;
                            case "35-004":
                                Feature = GetResourceValue("feature_Data_Recovery");
                                break;
                            case "35-005":
                                Feature = GetResourceValue("feature_Data_Extractor");
                                break;
                            case "35-006":
                                Feature = GetResourceValue("feature_System_Reinstall");
                                break;
                            case "35-007":
                                Feature = GetResourceValue("feature_System_Cleaner");
                                break;
                            case "35-008":
                                Feature = GetResourceValue("feature_Data_Manager");
                                break;
                        }
                        TracingUserAction.Instance.SubmitAction(EventCategory.Upgrade, EventAction.Message, "Expired", null, false);
                        if (OpenConfirmationWindow(GetResourceValue("feature_expire").Format(currentFeature, Feature), ConfirmWindowButtonType.UpgradeCancel, "feature_upgrade"))
                        {
                            TracingUserAction.Instance.SubmitAction(EventCategory.Upgrade, EventAction.UpgradeBTN_Click, "Expired", null, false);
                            WebTool.OpenWebPage(URLManager.Instance.GetBuyURL(pageType, true, false));
                        }

                        ret = false;
                        Trace.TraceInformation("The Product is expired!");
                    }
                    else if (veri.isDeviceOver)
                    {
                        TracingUserAction.Instance.SubmitAction(EventCategory.Upgrade, EventAction.Message, "Device Exceeded", null, false);
                        if (OpenConfirmationWindow(GetResourceValue("feature_device").Format(currentFeature), ConfirmWindowButtonType.UpgradeCancel, "feature_upgrade"))
                        {
                            TracingUserAction.Instance.SubmitAction(EventCategory.Upgrade, EventAction.UpgradeBTN_Click, "Device Exceeded", null, false);
                            WebTool.OpenWebPage(URLManager.Instance.GetBuyURL(pageType,null,true));
                        }
                        ret = false;
                        Trace.TraceInformation("DeviceCount is overcount!");
                    }
                }
                // The final result comes from the last checker answer and overrides the earlier
                // assignments. It is true only when the feature is registered, not expired and
                // within the device limit.
                ret = veri.isRegister && !veri.isExpired && !veri.isDeviceOver;
            });
            return ret;
        }

        /// <summary>
        /// Sends the device to CommitDevicePubSubEvent subscribers only when the feature is active
        /// (checked without prompts) and the device ID is not empty. The feature code comes from
        /// the same page-type mapping as the activation check.
        /// </summary>
        protected void CommitDevice(PageType pageType, string DeviceID, string DeviceName)
        {
            //已激活状态，要提交资源
            if (!CheckIsRegisted(pageType, DeviceID, false))
            {
                return;
            }

            if (string.IsNullOrEmpty(DeviceID))
            {
                this.WriteWarning($"{pageType}: Commit Device,But the DeviceID is NUll");
                return;
            }

            CommitInfo commitInfo = new CommitInfo();
            commitInfo.DeviceNumber = DeviceID;
            commitInfo.DeviceName = DeviceName;
            commitInfo.featureCode = GetFeatureCode(pageType).Item1;
            GetEvent<CommitDevicePubSubEvent>().Publish(action =>
            {
                action(commitInfo);
            });
        }

        /// <summary>
        /// Sets the buy URL for the page, maps the page type to a FunctionModel, then passes the
        /// caller's pageMode (changed in place) through the LimitParam dialog parameter before
        /// opening MainLimitView. Page types not listed keep Recover_Lost_Data.
        /// </summary>
        protected void OpenActivateWindow(PageType pageType, LimitPageMode pageMode)
        {
            FunctionModel fModel = FunctionModel.Recover_Lost_Data;
            URLManager.Instance.SetBuyURL(pageType);
            switch (pageType)
            {
                case PageType.Recovery_Lock:
                case PageType.Recovery_Activate:
                case PageType.Recovery_WhatsApp_ToPC:
                case PageType.Recovery_WhatsApp_ToDevice:
                case PageType.Recovery_DeviceData_Quick_ToPC:
                case PageType.Recovery_DeviceData_Quick_ToDevice:
                case PageType.Recovery_DeviceData_Deep_ToPC:
                case PageType.Recovery_DeviceData_Deep_ToDevice:
                case PageType.Recovery_SDCard_ToPC:
                    fModel = FunctionModel.Recover_Lost_Data;
                    break;
                case PageType.Extract_Lock:
                case PageType.Extract_Activate:
                case PageType.Extract_BrokenDevice:
                case PageType.Extract_GoogleWhatsApp_ToPC:
                case PageType.Extract_GoogleWhatsApp_ToDevice:
                case PageType.Extract_GoogleBackup_ToPC:
                case PageType.Extract_GoogleBackup_ToDevice:
                case PageType.Extract_GoogleBackup_WiFi_View:
                case PageType.Extract_GoogleCloud_ToPC:
                case PageType.Extract_GoogleCloud_ToDevice:
                case PageType.Extract_SIMCard_ToPC:
                case PageType.Extract_SIMCard_ToDevice:
                    fModel = FunctionModel.Extract_Importtant_Data;
                    break;
                case PageType.Remove_Lock:
                case PageType.Remove_Activate:
                case PageType.Remove_Feature:
                    fModel = FunctionModel.Remove_FRP_Lock;
                    break;
                case PageType.ByPass_Lock:
                case PageType.ByPass_Activate:
                case PageType.ByPass_Feature:
                    fModel = FunctionModel.Bypass_FRP_Lock;
                    break;
                case PageType.Fix_Lock:
                case PageType.Fix_Activate:
                case PageType.Fix_Feature:
                    fModel = FunctionModel.Repair_System_Problem;
                    break;
                case PageType.ReinstallOS_Lock:
                case PageType.ReinstallOS_Activate:
                case PageType.ReinstallOS_Upgrade:
                case PageType.ReinstallOS_Reinstall:
                    fModel = FunctionModel.Upgrade_OS;
                    break;
                case PageType.CleanSystem_Lock:
                case PageType.CleanSystem_Activate:
                case PageType.CleanSystem_Feature:
                    fModel = FunctionModel.Clear_System_Cache;
                    break;
                case PageType.DeviceManage_Lock:
                case PageType.DeviceManage_Activate:
                case PageType.DeviceManage_Export:
                case PageType.DeviceManage_AddContent:
                case PageType.DeviceManage_Files:
                case PageType.DeviceManage_ByCategory:
                case PageType.DeviceManage_ByCategory_Photo:
                case PageType.DeviceManage_ByCategory_Video:
                case PageType.DeviceManage_ByCategory_Audio:
                case PageType.DeviceManage_ByCategory_Message:
                case PageType.DeviceManage_ByCategory_Ringtone:
                case PageType.DeviceManage_ByCategory_Contact:
                case PageType.DeviceManage_ByCategory_CallLog:
                case PageType.DeviceManage_ByCategory_Calendar:
                case PageType.DeviceManage_ByCategory_Document:
                case PageType.DeviceManage_ByCategory_Book:
                case PageType.DeviceManage_ByCategory_App:
                case PageType.DeviceManage_ByCategory_Apk:
                case PageType.DeviceManage_ByCategory_Zip:
                case PageType.DeviceManage_AM_iPhoneToAndroid:
                case PageType.DeviceManage_AM_AndroidToAndroid:
                case PageType.DeviceManage_WM_iPhoneToAndroid:
                case PageType.DeviceManage_WM_AndroidToAndroid:
                case PageType.DeviceManage_WM_RestoreBackupToDevice:
                case PageType.DeviceManage_WM_RestoreToDevice:
                case PageType.DeviceManage_WM_RestoreToPC:
                    fModel = FunctionModel.Manage_Device_Data;
                    break;
            }

            pageMode.OpenFrom = OpenFrom.ModuleOperation;
            pageMode.FromPage = pageType;
            pageMode.FunctionModel = fModel;

            AddDialogWindowParameter(DialogWindowParameter.LimitParam, pageMode);

            this.OpenDialogWindow(DialogWindowName.MainLimitView, "", true);
        }

        /// <summary>
        /// Returns the feature code and the localized module title; both are empty for page types
        /// not listed. Its groups of page types match those in OpenActivateWindow, so when adding a
        /// page type, add it to both.
        /// </summary>
        private (string, string) GetFeatureCode(PageType pageType)
        {
            string featureCode = "";
            string featureName = "";
            switch (pageType)
            {
                case PageType.Recovery_Lock:
                case PageType.Recovery_Activate:
                case PageType.Recovery_WhatsApp_ToPC:
                case PageType.Recovery_WhatsApp_ToDevice:
                case PageType.Recovery_DeviceData_Quick_ToPC:
                case PageType.Recovery_DeviceData_Quick_ToDevice:
                case PageType.Recovery_DeviceData_Deep_ToPC:
                case PageType.Recovery_DeviceData_Deep_ToDevice:
                case PageType.Recovery_SDCard_ToPC:
                    featureCode = "35-004";
                    featureName = GetResourceValue("ModuleEntry_Recover_Title");
                    break;
                case PageType.Extract_Lock:
                case PageType.Extract_Activate:
                case PageType.Extract_BrokenDevice:
                case PageType.Extract_GoogleWhatsApp_ToPC:
                case PageType.Extract_GoogleWhatsApp_ToDevice:
                case PageType.Extract_GoogleBackup_ToPC:
                case PageType.Extract_GoogleBackup_ToDevice:
                case PageType.Extract_GoogleBackup_WiFi_View:
                case PageType.Extract_GoogleCloud_ToPC:
                case PageType.Extract_GoogleCloud_ToDevice:
                case PageType.Extract_SIMCard_ToPC:
                case PageType.Extract_SIMCard_ToDevice:
                    featureCode = "35-005";
                    featureName = GetResourceValue("ModuleEntry_Extract_Title");
                    break;
                case PageType.Remove_Lock:
                case PageType.Remove_Activate:
                case PageType.Remove_Feature:
                    featureCode = "35-001";
                    featureName = GetResourceValue("ModuleEntry_Remove_Title");
                    break;
                case PageType.ByPass_Lock:
                case PageType.ByPass_Activate:
                case PageType.ByPass_Feature:
                    featureCode = "35-003";
                    featureName = GetResourceValue("ModuleEntry_Bypass_Title");
                    break;
                case PageType.Fix_Lock:
                case PageType.Fix_Activate:
                case PageType.Fix_Feature:
                    featureCode = "35-002";
                    featureName = GetResourceValue("ModuleEntry_Repair_Title");
                    break;
                case PageType.ReinstallOS_Lock:
                case PageType.ReinstallOS_Activate:
                case PageType.ReinstallOS_Upgrade:
                case PageType.ReinstallOS_Reinstall:
                    featureCode = "35-006";
                    featureName = GetResourceValue("ModuleEntry_Reinstall_Title");
                    break;
                case PageType.CleanSystem_Lock:
                case PageType.CleanSystem_Activate:
                case PageType.CleanSystem_Feature:
                    featureCode = "35-007";
                    featureName = GetResourceValue("ModuleEntry_Clean_Title");
                    break;
                case PageType.DeviceManage_Lock:
                case PageType.DeviceManage_Activate:
                case PageType.DeviceManage_Export:
                case PageType.DeviceManage_AddContent:
                case PageType.DeviceManage_Files:
                case PageType.DeviceManage_ByCategory:
                case PageType.DeviceManage_ByCategory_Photo:
                case PageType.DeviceManage_ByCategory_Video:
                case PageType.DeviceManage_ByCategory_Audio:
                case PageType.DeviceManage_ByCategory_Message:
                case PageType.DeviceManage_ByCategory_Ringtone:
                case PageType.DeviceManage_ByCategory_Contact:
                case PageType.DeviceManage_ByCategory_CallLog:
                case PageType.DeviceManage_ByCategory_Calendar:
                case PageType.DeviceManage_ByCategory_Document:
                case PageType.DeviceManage_ByCategory_Book:
                case PageType.DeviceManage_ByCategory_App:
                case PageType.DeviceManage_ByCategory_Apk:
                case PageType.DeviceManage_ByCategory_Zip:
                case PageType.DeviceManage_AM_iPhoneToAndroid:
                case PageType.DeviceManage_AM_AndroidToAndroid:
                case PageType.DeviceManage_WM_iPhoneToAndroid:
                case PageType.DeviceManage_WM_AndroidToAndroid:
                case PageType.DeviceManage_WM_RestoreBackupToDevice:
                case PageType.DeviceManage_WM_RestoreToDevice:
                case PageType.DeviceManage_WM_RestoreToPC:
                    featureCode = "35-008";
                    featureName = GetResourceValue("ModuleEntry_DataManager_Title");
                    break;
            }

            return (featureCode, featureName);
        }

        #region 辅助方法

        /// <summary>
        /// Reads from this instance's current NavigateParameters, using the enum name as the key.
        /// </summary>
        public T GetNavigateParameterValue<T>(NavigationParameter key)
        {
            return GetNavigateParameterValue<T>(NavigateParameters, key);
        }

        /// <summary>
        /// Hides the base GetEvent and resolves the event from the aggregator captured in the
        /// constructor.
        /// </summary>
        public new T GetEvent<T>() where T : Prism.Events.EventBase, new()
        {
            return EventAggregator.GetEvent<T>();
        }

        /// <summary>
        /// Returns default(T) when there is no parameter collection, for example before any
        /// navigation.
        /// </summary>
        public static T GetNavigateParameterValue<T>(NavigationParameters parameters, NavigationParameter key)
        {
            if (parameters == null)
            {
                return default(T);
            }
            return parameters.GetValue<T>(key.ToString());
        }

        /// <summary>
        /// Returns the text of the member's Description attribute when there is exactly one such
        /// attribute. Otherwise, or when GetMember finds nothing, it returns the enum name.
        /// </summary>
        public static string GetEnumDescription(Enum val)
        {
            MemberInfo[] EnumInfo = val.GetType().GetMember(val.ToString());
            if (EnumInfo.Length > 0)
            {
                object[] attributes = EnumInfo[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
                if (attributes != null && attributes.Length == 1)
                {
                    return (attributes.Single() as System.ComponentModel.DescriptionAttribute).Description;
                }
            }
            return val.ToString();
        }
        #endregion

        /// <summary>
        /// 检测当前是否只有单个连接设备
        /// </summary>
        /// <returns></returns>
        protected virtual bool CheckIsConnectedSignleAdbDevice()
        {
            // Zero or one connected device passes straight away. With more, a warning appears, and
            // a disconnect while it is open closes it. The handler is removed once
            // OpenConfirmationWindow returns, and the result is true only if exactly one device is
            // still connected.
            if (AndroidConnect.Instance.GetAllDevices().Count <= 1)
            {
                return true;
            }

            string warningMessage = GetResourceValue("PromptWindow_OnlySupportSignleDevice");
            AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;
            OpenConfirmationWindow(warningMessage);
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;

            return AndroidConnect.Instance.GetAllDevices().Count == 1;
        }

        private void Instance_DeviceDisconnectedEvent(AdbDevice _)
        {
            DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.None);
        }

        /// <summary>
        /// Sets the static module and page names and the CD7 tracking label. The label defaults to
        /// "DK Main" and is replaced by the first EventPage member whose name, with underscores as
        /// spaces, appears in the target's description. For example, a member Foo_Bar matches a
        /// description containing "Foo Bar".
        /// </summary>
        private void SetTracingParameter(NavigationName navigationName)
        {
            TracingUserAction.CD7 = "DK Main";
            switch (navigationName)
            {
                case NavigationName.ModuleEntryView:
                case NavigationName.RecoverView:
                case NavigationName.ExtractView:
                case NavigationName.FixView:
                case NavigationName.ReinstallOSView:
                case NavigationName.RemoveView:
                case NavigationName.ByPassView:
                case NavigationName.CleanSystemView:
                case NavigationName.DeviceManageView:
                    ModuleBase.CurrentModuleName = navigationName;
                    break;
            }
            ModuleBase.CurrentNavigationName = navigationName;

            string page = GetEnumDescription(navigationName);
            // Members are checked in enum order and the loop stops at the first match, so when
            // several match, the earliest one wins.
            foreach (var item in Enum.GetValues(typeof(Core.Tracing.Enum.EventPage)))
            {
                if (page.Contains(item.ToString().Replace("_", " ")))
                {
                    TracingUserAction.CD7 = item.ToString().Replace("_", " ");
                    break;
                }
            }
        }
    }
}
