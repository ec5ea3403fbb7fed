/*
 * Prepares and launches an export of checked device data to the PC. On arrival it takes the
 * category tree from the shared DeviceManagerModuleParameter, checks every category, and
 * subscribes to check-change, load-status and device-disconnect events. The check-change and
 * load-status handlers both call SetSelectionTip to refresh the count text and the Next button.
 * OnCommandToPC copies the checked items into the parameter's SelectedData and navigates to the
 * export-ready page; for unregistered use the copy is capped by the export limit. OnNavigatedFrom
 * removes the same subscriptions that OnNavigatedToNew adds, so the two must be changed together.
 */
namespace Module.DeviceManager.ViewModel.DeviceManager
{
    using Resource;
    using Model;
    using Module.Base.Model.DataDisplayed;
    using Module.Base.Model.Parameter;
    using Module.Base.ViewModel.CommonControl.DataDisplayed;
    using Project.Enums.Control;
    using Service.Android.Connection;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Controls;
    using Utilities.AppTool;
    using TransmissionType = Utilities.AppTool.TransmissionType;
    using Utilities.Extensions;
    using Utilities.ThreadInvoke;
    using Utilities.WPF.UI;
    using Module.Base.Utilities;

    public class ContentToComputerViewModel : DataDisplayedViewModel
    {
        /// <summary>
        /// Set in OnNavigatedToNew and read by the other methods, so they assume navigation to this
        /// page has already happened.
        /// </summary>
        DeviceManagerModuleParameter _deviceManagerModuleParameter;

        #region 事件
        private TextBlock allSelectCount;
        public TextBlock AllSelectCount { get { return allSelectCount; } set { SetProperty<TextBlock>(ref allSelectCount, value); } }
        #endregion
        #region 命令
        /// <summary>
        /// Bound enable state of the Next button; in this class only CheckNextButtonStatus changes
        /// it.
        /// </summary>
        public bool IsNextButtonEnabled { get { return isNextButtonEnabled; } set { SetProperty<bool>(ref isNextButtonEnabled, value); } }

        bool isNextButtonEnabled = true;

        public override void OnCommandToDevice()
        {
        }
        public override void OnCommandToPC()
        {
            // SelectedData is rebuilt on each press, so categories from an earlier press are not
            // carried over.
            _deviceManagerModuleParameter.SelectedData.Clear();
            var childRows = CategoryRoot.Child.Where(j => j.IsChecked == true);

            //预扣数量
            var itemCount = CategoryRoot.Child.Sum(p => p.GetCheckedCount());
            // Template for the trace text: {0} receives the checked count as text and {1} the item
            // types, each followed by a plus sign.
            string log = "{0};App:{1}";
            string sss = itemCount.ToString();
            string ddd = string.Empty;
            
            var yudutotal = CategoryRoot.Child.Sum(p => p.GetCheckedCount());
            var result = yudutotal;
            // Registered use keeps the full checked count. Otherwise GetLimitItemCount may lower
            // it to what the export limit still allows, and a result of zero or less ends the
            // command with nothing selected.
            if (!CheckIsRegisted(PageType.DataManager_Export_Main, _deviceManagerModuleParameter.DeviceNumber, false, false))
                result = GetLimitItemCount(PageType.DataManager_Export_Main, Service.DllResSvrLibrary.LimitType.DataManager_ExportCount, yudutotal, _deviceManagerModuleParameter.DeviceNumber, true, IsOverLimitCount(Service.DllResSvrLibrary.LimitType.DataManager_ExportCount, yudutotal));
            if (result <= 0) return;
            ResultDataManager.Instance.AddTotalCount(result);
            // Fills categories in order until the quota is spent. Example: with a quota of 10 and
            // two checked categories holding 6 and 8 checked items, the first is asked for items
            // with quota 10 and leaves 4. The second is asked with 4, the quota drops to -4 and
            // the loop stops.
            foreach (var array in childRows)
            {
                // A checked category with no children adds nothing and does not use up quota.
                if (array.Child.Count == 0) continue;
                List<object> datalist = array.GetSelectedItem(false, result);
                ddd += array.ItemType.ToString() + "+";
                _deviceManagerModuleParameter.SelectedData.Add(array.ItemType, datalist);
                result -= array.GetCheckedCount();
                if (result <= 0) break;
            }

            // Nothing was added, so no trace is written and no navigation happens.
            if (_deviceManagerModuleParameter.SelectedData.Count == 0)
            {
                return;
            }
            log = log.Format(new object[] { sss, ddd });
            // Records the transfer direction for the page navigated to next.
            _deviceManagerModuleParameter.TransmissionType = TransmissionType.Export;
            Trace.TraceInformation("Export To PC:" + log);
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.Export, Module.Base.Model.Parameter.TrackingLableType.NumberOfPicturesReceived, log);
            RequestNavigate(Project.Enums.Control.NavigationNames.DataManager_SwitchFunction, Project.Enums.Control.NavigationName.DataManager_Device_Android_Ready_Export_to_PC);
        }

        public override void OnCommandToTrash() { }

        public override void OnNavigatedFrom(Prism.Regions.NavigationContext navigationContext)
        {
            // Each removal here undoes a subscription from OnNavigatedToNew; without them the
            // handlers would stay attached and fire again after the page is left.
            Service.Android.Connection.AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;

            foreach (var i in CategoryRoot.Child)
            {
                ((DataCategoryBase)i).EventLoadStatusChanged -= ContentToComputerViewModel_EventLoadStatusChanged;
            }
            CategoryRoot.UnregistCheckedChangedEvent(OnChildCheckedChanged);

            base.OnNavigatedFrom(navigationContext);
        }

        public override void OnNavigatedToNew(Prism.Regions.NavigationContext navigationContext)
        {
            //清空之前保存的列表
            ResultDataManager.ClearRecord();

            _deviceManagerModuleParameter = (DeviceManagerModuleParameter)ModuleParameter;

            Service.Android.Connection.AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;

            _deviceManagerModuleParameter.IsToPc = true;
            _deviceManagerModuleParameter.IsPCToDevice = false;
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;

            CategoryRoot = _deviceManagerModuleParameter.SelectedCategory;
            // Starts with every category checked; a category whose load finds no items is
            // unchecked later in ContentToComputerViewModel_EventLoadStatusChanged.
            CategoryRoot.IsChecked = true;
            CategoryRoot.RegistCheckedChangedEvent(OnChildCheckedChanged);
            foreach (var i in CategoryRoot.Child)
            {
                ((DataCategoryBase)i).EventLoadStatusChanged += ContentToComputerViewModel_EventLoadStatusChanged;
            }
            SetSelectionTip();
        }

        void ContentToComputerViewModel_EventLoadStatusChanged(Module.Base.Model.DataDisplayed.DataCategoryBase obj)
        {
            // A category stays checked only if its load found at least one item.
            obj.SetChecked((obj).GetTotalCount() > 0);
            SetSelectionTip();
        }

        #region 事件

        void Instance_DeviceDisconnectedEvent(Project.AndroidData.Connect.AdbDevice obj)
        {
            // Detaches itself first so that the navigation to the disconnect page runs once.
            Service.Android.Connection.AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
            RequestNavigate(Project.Enums.Control.NavigationNames.DataManager_SwitchFunction, Project.Enums.Control.NavigationName.DataManager_Device_Android_Disconnect);
        }
        #endregion
        
        private void OnChildCheckedChanged(DataItemBase obj)
        {
            SetSelectionTip();
        }

        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();

            RequestNavigate(Project.Enums.Control.NavigationNames.DataManager_SwitchFunction, Project.Enums.Control.NavigationName.DataManager_Device_Android);
        }

        /// <summary>
        /// 设置已选择多少数据
        /// </summary>
        public override void SetSelectionTip()
        {
            // Marshalled to the main thread because it creates a WPF TextBlock and updates bound
            // properties, while its callers include event handlers.
            FunctionInvoke.InvokeByMainThread(() =>
            {
                var itemCount = CategoryRoot.Child.Sum(p => p.GetCheckedCount());

                // The plural text is used only for more than one item; a count of 0 or 1 uses the
                // singular key.
                var result = GetResourceValue(itemCount > 1 ? "DM_Import_Main_SelectedItems" : "DM_Import_Main_SelectedItem");
                // Passes the count as the value for the XXXX marker in the resource text, together
                // with the two brushes.
                SelectionTip = UITool.CreateColorTextBlock(result, GetBrushValue("Brush_Foreground_Explian"), GetBrushValue("Brush_Foreground_HightLight"), "XXXX", itemCount.ToString());

                CheckNextButtonStatus();
            });
        }

        private void CheckNextButtonStatus()
        {
            // While any category is still loading, Next stays disabled whatever is selected.
            var firstLoading = CategoryRoot.Child.FirstOrDefault(p => ((DataCategoryBase)p).IsLoadingData);
            if (firstLoading != null)
            {
                IsNextButtonEnabled = false;
                return;
            }

            // Otherwise Next needs at least one checked category that has children. For example,
            // one checked empty category plus one unchecked category with 5 items gives a count of
            // 0, so Next is disabled.
            var count = CategoryRoot.Child.ToList().FindAll(p => p.IsChecked == true && p.Child.Count > 0).Count;
            IsNextButtonEnabled = count > 0;
        }

        #endregion
    }
}
