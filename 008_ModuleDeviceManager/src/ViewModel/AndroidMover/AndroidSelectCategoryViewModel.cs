/*
 * Drives the Android mover page where the user picks which categories of source-device data to
 * copy to a target device. On each arrival it rebuilds a fixed tree of thirteen categories and
 * hooks check and load events. It then queries the source device's data on a worker thread, with
 * one task per category. When a category finishes loading, it is checked if it found items, and
 * the selection tip and Next button are refreshed. The Next command turns the checked, non-empty
 * categories into the shared AndroidMoverParameter's SelectedData, may ask for permissions,
 * submits a tracing string and navigates to the progress page; leaving unhooks the events, and
 * losing either device returns to the export page.
 */
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.Model;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.Parameter.Dialog.Permission;
using Module.Base.Tool;
using Module.Base.Utilities;
using Module.Base.ViewModel.Module;
using Module.Base.ViewModel.Windows.Dialog;
using Module.DeviceManager.Model;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Project.Enums.Data;
using Prism.Commands;
using Prism.Regions;
using Service.Android.Connection;
using Service.Android.Device;
using Utilities;
using Utilities.AppTool;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Utilities.WPF;
using Utilities.WPF.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Module.DeviceManager.ViewModel.AndroidMover
{
    /// <summary>
    /// Shares its state with later pages through the AndroidMoverParameter taken from
    /// ModuleParameter; the category tree and selection are written back to it.
    /// </summary>
    public class AndroidSelectCategoryViewModel : ModuleBase
    {
        #region  SourceData and Property

        /// <summary>
        /// 分类根结点，用于分类目录展示
        /// </summary>
        private DataCategoryBase categoryRoot;

        /// <summary>
        /// Replaced by a new tree on every arrival at the page, so handlers hooked on one tree must
        /// be removed from that same tree on leaving.
        /// </summary>
        public DataCategoryBase CategoryRoot
        {
            get
            {
                return categoryRoot;
            }
            set
            {
                SetProperty(ref categoryRoot, value);
            }
        }

        /// <summary>
        /// True while the worker-thread query in LoadDeviceData runs; cleared once every category
        /// task has finished, or at once when the cache needs no query.
        /// </summary>
        private bool isLoadingData;

        public bool IsLoadingData
        {
            get { return isLoadingData; }
            set
            {
                SetProperty(ref isLoadingData, value);
            }
        }

        /// <summary>
        /// Built on the main thread by SetSelectionTip as a two-colour text block showing how many
        /// items are checked.
        /// </summary>
        private TextBlock selectionTip;

        public TextBlock SelectionTip
        {
            get { return selectionTip; }
            set { SetProperty(ref selectionTip, value); }
        }

        /// <summary>
        /// Starts enabled; LoadDeviceData and CheckNextButtonStatus turn it off while categories
        /// are still loading.
        /// </summary>
        private bool isNextButtonEnabled = true;

        public bool IsNextButtonEnabled
        {
            get
            {
                return isNextButtonEnabled;
            }

            set
            {
                SetProperty(ref isNextButtonEnabled, value);
            }
        }

        #endregion SourceData and Property

        #region Command

        /// <summary>
        /// Bound to Next; runs OnToDevice.
        /// </summary>
        public System.Windows.Input.ICommand CommandToDevice
        {
            get; set;
        }

        #endregion Command

        #region Private param

        /// <summary>
        /// Serial number of the source device, copied from the parameter on arrival and used for
        /// every cache query.
        /// </summary>
        public string DeviceNumber { get; set; }

        /// <summary>
        /// The shared mover state; assigned only when ModuleParameter is an AndroidMoverParameter.
        /// </summary>
        public AndroidMoverParameter _parameter { get; set; }

        /// <summary>
        /// Target device looked up by serial number; its brand decides whether messages can be
        /// moved.
        /// </summary>
        public AdbDevice TargetDevice { get; set; }

        #endregion Private param

        public AndroidSelectCategoryViewModel()
        {
            CommandToDevice = new DelegateCommand(OnToDevice);
        }

        private void OnToDevice()
        {
            // A failed registration check for the target ends the command before anything is
            // changed.
            if (!CheckIsRegisted(PageType.AndroidMaster, _parameter.TargetSerialNumber, true))
            {
                return;
            }
            // Hands over this page's tree and clears any selection left from an earlier press, so
            // SelectedData holds only this press's choices.
            _parameter.CategoryRoot = CategoryRoot;
            _parameter.SelectedData.Clear();

            var checkedCategorys = CategoryRoot.Child.Where(o => o.IsChecked == true).ToList();
            // The count covers only the categories actually added to SelectedData, and it is the
            // value passed to AddTotalCount.
            int totalCount = 0;

            // Set for Message, Music, Wallpaper or Call even when Message is later skipped for a
            // Xiaomi target, so the permission dialog can still open, then asking only for the
            // share permission.
            bool isContainsSupportData = false;

            foreach (DataItemBase item in checkedCategorys)
            {
                // Checked but empty categories are left out of both the selection and the count.
                if (item.Child.Count == 0)
                {
                    continue;
                }
                switch (item.ItemType)
                {
                    case DataCategory.Message:
                    case DataCategory.Music:
                    case DataCategory.Wallpaper:
                    case DataCategory.Call:
                        isContainsSupportData = true;
                        break;
                }
                if (item.ItemType == DataCategory.Message)
                {
                    // Messages are not moved to a device whose brand is xiaomi in any letter case:
                    // the user is told, with the device name, and the category is skipped, so it
                    // neither counts nor reaches SelectedData.
                    if (TargetDevice?.Brand.ToLower() == "xiaomi")
                    {
                        OpenConfirmationWindow(string.Format(GetResourceValue("NotSupport_MIMessage"), TargetDevice.DeviceInfo.deviceName));
                        continue;
                    }
                }
                totalCount += item.GetCheckedCount();
                var list = item.GetSelectedItem(false);
                _parameter.SelectedData.Add(item.ItemType, list);
            }

            // The permission dialog opens before the empty-selection check; if it does not return
            // true, nothing is counted and the page stays.
            if (isContainsSupportData)
            {
                var param = new AndroidPermissionParameter()
                {
                    deviceNumber = _parameter.TargetSerialNumber,
                    checkPermissionType = CheckPermissionType.AndroidShare
                };
                // Example: Message and Photo checked with a non-Xiaomi target gives
                // MessageAndShare; with a Xiaomi target Message was skipped, so the type stays
                // AndroidShare.
                if (_parameter.SelectedData.ContainsKey(DataCategory.Message))
                {
                    param.checkPermissionType = CheckPermissionType.MessageAndShare;
                }
                AddDialogWindowParameter(DialogWindowParameter.apiLevelRef, param);
                if (!OpenDialogWindow(DialogWindowName.AndroidPermissionWindow))
                    return;
            }
            // Nothing transferable was selected, for example every checked category was empty or
            // skipped; the page stays.
            if (_parameter.SelectedData.Count == 0)
            {
                return;
            }
            ResultDataManager.Instance.AddTotalCount(totalCount);

            // Builds a '+'-joined list of category names, using the short names below for seven
            // categories and the enum name for the rest.
            string tracingSelectCategorys = "";
            foreach (var item in _parameter.SelectedData)
            {
                string category = "";
                switch (item.Key)
                {
                    case DataCategory.Message:
                        category = "SMS";
                        break;
                    case DataCategory.Ringtone:
                        category = "RingT";
                        break;
                    case DataCategory.Call:
                        category = "Call";
                        break;
                    case DataCategory.File:
                        category = "File";
                        break;
                    case DataCategory.Book:
                        category = "Book";
                        break;
                    case DataCategory.App:
                        category = "App";
                        break;
                    case DataCategory.ZIP:
                        category = "ZIP";
                        break;
                }

                if (string.IsNullOrEmpty(category))
                {
                    tracingSelectCategorys += $"{item.Key}+";
                }
                else
                {
                    tracingSelectCategorys += $"{category}+";
                }
            }
            // Drops the trailing '+'; SelectedData is non-empty here, so the string has at least
            // one. Example: entries Message and Photo give "SMS+Photo+", then "SMS+Photo".
            tracingSelectCategorys = tracingSelectCategorys.Substring(0, tracingSelectCategorys.Length - 1);
            _parameter.TracingSelectCategorys = tracingSelectCategorys;

            TracingUserAction.Instance.SubmitAction(
                EventCategory.MigrationHouse, EventAction.AndroidSelectCategoryNextClick, $"{_parameter.TracingTransferType};Select:{tracingSelectCategorys}");

            // Moves on to the progress page, passing DataManager_SwitchFunction as the navigation
            // target.
            RequestNavigate("DataManager_SwitchFunction", NavigationName.AndroidMoveProgress);
        }

        /// <summary>
        /// Undoes the subscriptions made in OnNavigatedTo on the current tree; without it the
        /// disconnect handler would still navigate after the page is left, and the old tree's
        /// events would keep reaching this view model.
        /// </summary>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // 取消设备连接的事件处理
            AndroidConnect.Instance.DeviceDisconnectedEvent -= new Action<AdbDevice>(Instance_DeviceDisconnectedEvent); ;
            foreach (DataCategoryBase item in CategoryRoot.Child)
            {
                item.EventLoadStatusChanged -= ContentToComputerViewModel_EventLoadStatusChanged;
            }
            CategoryRoot.UnregistCheckedChangedEvent(OnChildCheckedChanged);
            CategoryRoot.UnregistCheckChangedEvent();
        }

        /// <summary>
        /// Order matters: parameter and devices are read first, then the tree is rebuilt, the cache
        /// marked invalid and events hooked, and only then does loading start, so load events from
        /// the new tree are handled.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            TracingUserAction.Instance.SubmitAction(
                EventCategory.MigrationHouse, EventAction.NavigateAndroidSelectCategoryPage, (ModuleParameter as AndroidMoverParameter).TracingTransferType);

            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsShowHomeButton = true;

            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            if (ModuleParameter is AndroidMoverParameter para)
            {
                _parameter = para;
            }
            // The source device is the one whose data is listed and queried.
            DeviceNumber = _parameter.SourceSerialNumber;
            TargetDevice = AndroidConnect.Instance.GetDeviceBySerialNumber(_parameter.TargetSerialNumber);

            CreateSupportDataItem();

            // Marks the source device's cached data invalid; LoadDeviceData then reads this same
            // cache state to decide whether to query.
            AndroidDataCacheService.Instance.SetAllDataInvalid(DeviceNumber);

            CategoryRoot.RegistCheckChangedEvent();
            AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;
            CategoryRoot.RegistCheckedChangedEvent(OnChildCheckedChanged);

            foreach (DataCategoryBase item in CategoryRoot.Child)
            {
                item.EventLoadStatusChanged += ContentToComputerViewModel_EventLoadStatusChanged;
            }
            LoadDeviceData();
            SetSelectionTip();
        }

        /// <summary>
        /// Runs when a category's load status changes: the category is checked only if it found at
        /// least one item, so an empty category ends unchecked.
        /// </summary>
        private void ContentToComputerViewModel_EventLoadStatusChanged(DataCategoryBase obj)
        {
            obj.SetChecked(obj.GetTotalCount() > 0);
            CategoryRoot.IsChecked = true;
            SetSelectionTip();
        }

        /// <summary>
        /// Runs on the main thread because it builds a WPF TextBlock and changes bound properties.
        /// Example: checked counts 3, 0 and 2 give 5 and the plural resource; a total of 1 or 0
        /// uses the singular one.
        /// </summary>
        public void SetSelectionTip()
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                int totalCount = CategoryRoot.Child.Sum(p => p.GetCheckedCount());
                var foreGroundStr = GetResourceValue(totalCount > 1 ? "DM_Import_Main_SelectedItems" : "DM_Import_Main_SelectedItem");
                SelectionTip = UITool.CreateColorTextBlock(foreGroundStr, GetBrushValue("Brush_Foreground_Explian"), GetBrushValue("Brush_Foreground_HightLight"), "XXXX", totalCount.ToString());
                CheckNextButtonStatus();
            });
        }

        private void CheckNextButtonStatus()
        {
            // Next stays disabled while any category is loading; afterwards it needs at least one
            // checked category with children, the same test OnToDevice uses to pick categories.
            if (CategoryRoot.Child.FirstOrDefault(p => ((DataCategoryBase)p).IsLoadingData) != null)
            {
                IsNextButtonEnabled = false;
                return;
            }
            IsNextButtonEnabled = CategoryRoot.Child.ToList().FindAll(p => p.IsChecked == true && p.Child.Count > 0).Count > 0;
        }

        private void Instance_DeviceDisconnectedEvent(AdbDevice obj)
        {
            // If either the source or the target of this move disconnects, with serial numbers
            // compared ignoring case, the page leaves for the export page.
            if (obj.SerialNumber.EqualsIgnoreCase(_parameter.SourceSerialNumber) ||
                obj.SerialNumber.EqualsIgnoreCase(_parameter.TargetSerialNumber))
            {
                RequestNavigate("DataManager_SwitchFunction", NavigationName.DataExport);
            }
        }

        private void OnChildCheckedChanged(DataItemBase obj)
        {
            // Any check change in the tree recounts the tip and rechecks Next.
            SetSelectionTip();
        }

        /// <summary>
        /// 添加资料项
        /// </summary>
        private void CreateSupportDataItem()
        {
            //传输项
            CategoryRoot = new DataCategoryBase(DataCategory.DataTransfer, false)
            {
                IsShowCheckBox = false
            };

            // Thirteen categories in this order; each starts marked as loading with IsShowCheckBox
            // false and the root as its parent.
            List<DataCategory> CreateList = new List<DataCategory>(){
                DataCategory.Contact,
                DataCategory.Photo,
                DataCategory.Video,
                DataCategory.Message,
                DataCategory.Ringtone,
                DataCategory.Wallpaper,
                DataCategory.Call,
                DataCategory.Music,
                DataCategory.File,
                DataCategory.Book,
                DataCategory.App,
                DataCategory.VoiceMemo,
                DataCategory.ZIP
            };
            foreach (var category in CreateList)
            {
                DataCategoryBase contentItem = new DataCategoryBase(category, false, false);
                contentItem.Parent = CategoryRoot;
                contentItem.IsLoadingData = true;
                contentItem.IsShowCheckBox = false;
                CategoryRoot.Child.Add(contentItem);
            }
        }

        private void LoadDeviceData()
        {
            Trace.TraceInformation("Start Load Data");
            // An empty DeviceNumber is only logged; loading goes on with it.
            if (string.IsNullOrEmpty(DeviceNumber))
            {
                Trace.TraceInformation("AndroidMover SelectCategory:DeviceNumber is null");
            }
            // If the cache is not fully invalid, no query runs and Next is enabled at once.
            if (!(AndroidDataCacheService.Instance.IsAllDataInvalided(DeviceNumber)))
            {
                IsLoadingData = false;
                IsNextButtonEnabled = true;
                return;
            }

            IsLoadingData = true;
            IsNextButtonEnabled = false;

            // The rest runs on a worker thread; an exception escaping it goes to the last callback
            // and is logged.
            FunctionInvoke.InvokeByThread(async () =>
            {
                AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(DeviceNumber);

                var param = new AndroidPermissionParameter()
                {
                    deviceNumber = DeviceNumber,
                    checkPermissionType = CheckPermissionType.AndroidShare
                };
                AddDialogWindowParameter(DialogWindowParameter.apiLevelRef, param);
                // Asks for the share permission on the source device before any category query
                // starts.
                OpenDialogWindow(DialogWindowName.AndroidPermissionWindow);

                // fCount counts finished category tasks; each task raises it once in finally,
                // after its query has been awaited or has failed, so the wait below ends only when
                // all have completed.
                int categoryCount = CategoryRoot.Child.Count;
                int fCount = 0;
                foreach (DataCategoryBase item in CategoryRoot.Child)
                {
                    DataCategoryBase contentItem = item;
                    Task.Factory.StartNew(async (obj) =>
                    {
                        DataCategoryBase temp = obj as DataCategoryBase;
                        try
                        {
                            // Only categories the cache reports invalid are queried; while
                            // querying, the item shows loading, unchecked and not checkable.
                            if (AndroidDataCacheService.Instance.IsCategoryInvalided(DeviceNumber, temp.CategoryType))
                            {
                                contentItem.IsLoadingData = true;
                                contentItem.IsChecked = false;
                                contentItem.IsCheckEnabled = false;
                                await AndroidDataCacheService.Instance.QueryData(DeviceNumber, temp);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing category is logged and still counted as finished in
                            // finally, so one failure does not stall the wait.
                            Trace.TraceError("load category data failed: " + ex);
                        }
                        finally
                        {
                            Interlocked.Increment(ref fCount);
                        }
                    }, contentItem);
                }

                // Polls every 300 ms until every category task is done.
                while (categoryCount != fCount)
                {
                    Thread.Sleep(300);
                }
                // Once all are done, loading ends and the loaded tree is stored in the shared
                // parameter.
                IsLoadingData = false;
                _parameter.CategoryRoot = CategoryRoot;

            }, "QueryDeviceData", error =>
            {
                Trace.TraceError("load device data failed: " + error);
            });
        }

        #region override functions

        /// <summary>
        /// 点击后退按钮的事件
        /// </summary>
        public override void OnGoBackEvent()
        {
            // Back leads to the export page, the same destination as a device disconnect.
            base.OnGoBackEvent();
            RequestNavigate("DataManager_SwitchFunction", NavigationName.DataExport);
        }

        #endregion override functions
    }
}
