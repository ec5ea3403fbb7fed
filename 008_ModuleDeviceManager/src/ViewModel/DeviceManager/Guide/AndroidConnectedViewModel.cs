/*
 * Runs the device-manager guide page for a connected Android phone. On navigation it resolves the
 * device from the serial in the shared DeviceManagerModuleParameter and builds a title from its
 * brand and name. It then wires a click command into each data category and starts a background
 * load. The load may open a permission dialog, then queries every invalidated category in parallel
 * and waits for all of them before it clears the busy flags. Category clicks, add-content,
 * content-to-computer and view-files actions write their choices into the shared parameter before
 * they navigate to the next page. If the device is missing or unplugged, the page moves to
 * connection preparation or to device selection.
 */
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.Model;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.Parameter;
using Module.Base.Model.Parameter.Dialog.Permission;
using Module.Base.Tool;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.DeviceManager.Model;
using Prism.Commands;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Project.Enums.Data;
using Prism.Regions;
using Service.Android.Device;
using Service.Export.ExportService.Android;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Utilities;
using Utilities.Extensions;
using Utilities.FileFolderDialog;

using System.Diagnostics;
using Utilities.ThreadInvoke;
using System;

namespace Module.DeviceManager.ViewModel.DeviceManager.Guide
{
    public class AndroidConnectedViewModel : DeviceConnectedViewModel
    {
        /// <summary>
        /// Typed view of base.ModuleParameter. It is only assigned once a device has been found in
        /// OnNavigatedTo, and OnCommandNext, LoadDeviceData and the click handlers read it.
        /// </summary>
        private DeviceManagerModuleParameter _deviceManagerModuleParameter;
        /// <summary>
        /// Root of the category tree shown on the page. It is the same object as the parameter's
        /// SelectedCategory, so edits to it are visible to later pages.
        /// </summary>
        private DataCategoryBase categoryRoot;
        /// <summary>
        /// Page-level busy flag. It is true from the start of LoadDeviceData until every category
        /// task has been counted.
        /// </summary>
        private bool isLoadingData;
        /// <summary>
        /// Disabled while loading and re-enabled only after all category tasks finish.
        /// </summary>
        private bool isButtonEnabled;

        public DataCategoryBase CategoryRoot
        {
            get
            {
                return this.categoryRoot;
            }
            set
            {
                this.SetProperty<DataCategoryBase>(ref this.categoryRoot, value, "CategoryRoot");
            }
        }

        public bool IsLoadingData
        {
            get
            {
                return this.isLoadingData;
            }
            set
            {
                this.SetProperty<bool>(ref this.isLoadingData, value, "IsLoadingData");
            }
        }

        public bool IsButtonEnabled
        {
            get
            {
                return this.isButtonEnabled;
            }
            set
            {
                this.SetProperty<bool>(ref this.isButtonEnabled, value, "IsButtonEnabled");
            }
        }

        public AndroidConnectedViewModel()
        {
            CTCCommand = new DelegateCommand(new Action(OnContentToComputer));
            ACCommand = new DelegateCommand(new Action(OnAddContent));
            FilesCommand = new DelegateCommand(new Action(OnViewFiles));
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            base.ModuleParameter.SubmitAction(EventAction.AndroidConnectedEnter);
            AndroidDataCacheService.Instance.IsDeviceManagerModule = true;
            string deviceNumber = (base.ModuleParameter as DeviceManagerModuleParameter).DeviceNumber;
            base._currentDevice = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(deviceNumber);
            // When the serial no longer resolves to a device, the page redirects at once and none
            // of the setup below runs.
            if (base._currentDevice == null)
            {
                Nodevice();
                return;
            }
            string deviceBrand = base._currentDevice.DeviceInfo.deviceBrand;
            string androidVersion = base._currentDevice.DeviceInfo.androidVersion;
            // Upper-cases only the first character of the brand, e.g. "acme" becomes "Acme". The
            // rest of the brand keeps its case.
            char[] bStr = deviceBrand.ToCharArray();
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < bStr.Length; i++)
            {
                if (i == 0)
                {
                    stringBuilder.Append(bStr[i].ToString().ToUpper());
                }
                else
                {
                    stringBuilder.Append(bStr[i]);
                }
            }
            // The formatted argument is brand, two spaces, then device name, e.g. "Acme  Phone 7",
            // placed into the localized title template.
            base.ConnectTitle = base.GetResourceValue("ModuleEntry_DeviceConnect_Title").Format(new object[] { stringBuilder.ToString() + "  " + base._currentDevice.DeviceInfo.deviceName });
            this._deviceManagerModuleParameter = (DeviceManagerModuleParameter)base.ModuleParameter;
            this._deviceManagerModuleParameter.DeviceNumber = base._currentDevice.SerialNumber;
            this._deviceManagerModuleParameter.DeviceVersion = androidVersion;
            this.CategoryRoot = this._deviceManagerModuleParameter.SelectedCategory;
            // Renames the shared root to the device name, which changes SelectedCategory for every
            // holder of the parameter.
            this.CategoryRoot.CategoryName = base._currentDevice.DeviceInfo.deviceName;
            // Each child is enumerated as DataItemBase and gets its own checkbox command that
            // routes to OnCategoryClick with the clicked item.
            foreach (DataItemBase dataCategory in this.CategoryRoot.Child)
            {
                dataCategory.CommandCheckBoxClick = new DelegateCommand<object>(new Action<object>(this.OnCategoryClick));
            }
            base.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            base.ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            this.LoadDeviceData();
        }

        /// <summary>
        /// Re-stores the current serial before navigating, so the operation page reads the device
        /// shown here.
        /// </summary>
        public override void OnCommandNext()
        {
            this._deviceManagerModuleParameter.DeviceNumber = base._currentDevice.SerialNumber;
            base.RequestNavigate("DataManager_SwitchFunction", NavigationName.Datamanger_OperationPage);
        }

        public override void OnDeviceDisconnect(AdbDevice device)
        {
            // Only the disconnect of this page's own device, compared case-insensitively by
            // serial, triggers a redirect; other devices are ignored.
            if ((device != null) && device.SerialNumber.EqualsIgnoreCase(base._currentDevice.SerialNumber))
            {
                Nodevice();
            }
        }

        /// <summary>
        /// Picks the next page from the remaining ADB devices. With none left it goes to connection
        /// preparation; with, say, one phone still attached after the current one is unplugged, it
        /// goes to device selection.
        /// </summary>
        private void Nodevice()
        {
            if (AndroidDeviceTool.Instance.GetAllAdbDevice().Count == 0)
            {
                base.RequestNavigate("DataManager_SwitchFunction", NavigationName.PrepareConnection);
            }
            else
            {
                base.RequestNavigate("DataManager_SwitchFunction", NavigationName.Datamanger_SelectDevice);
            }
        }

        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            base.RequestNavigate("DataManager_SwitchFunction", NavigationName.HomePage);
        }

        public DelegateCommand CTCCommand { get; set; }
        public DelegateCommand ACCommand { get; set; }
        public DelegateCommand FilesCommand { get; set; }

        private void LoadDeviceData()
        {
            Trace.TraceInformation("Start Load Data");
            this.IsLoadingData = true;
            this.IsButtonEnabled = false;
            // The body runs on a separate thread named QueryDeviceData. Errors thrown there reach
            // the callback below, which only traces them.
            FunctionInvoke.InvokeByThread(async delegate
            {
                AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(this._deviceManagerModuleParameter.DeviceNumber);
                // The permission check dialog opens only when no load is already running for this
                // serial and the cache marks all of its data invalid.
                if (!AndroidDataCacheService.Instance.IsLoadingData(this._deviceManagerModuleParameter.DeviceNumber) && AndroidDataCacheService.Instance.IsAllDataInvalided(this._deviceManagerModuleParameter.DeviceNumber))
                {
                    AndroidPermissionParameter permissionParameter = new AndroidPermissionParameter
                    {
                        deviceNumber = this._deviceManagerModuleParameter.DeviceNumber,
                        checkPermissionType = AndroidPermissionParameter.checkPermissionEmainType.LoadCheck
                    };
                    base.AddDialogWindowParameter(DialogWindowParameter.apiLevelRef, permissionParameter);
                    base.OpenDialogWindow(Project.Enums.Control.DialogWindowName.AndroidPermission, "", true);
                }
                // Captured before tasks start; the wait below compares this total with the
                // completed count. An empty child list gives 0 and skips the wait.
                int totalCount = this.CategoryRoot.Child.Count;
                int fCount = 0;
                foreach (DataCategoryBase dataCategory in this.CategoryRoot.Child)
                {
                    DataCategoryBase categoryBase = dataCategory;
                    // The category is passed as task state, so categoryBase1 and categoryBase
                    // refer to the same object. Because the delegate is async, the returned outer
                    // task ends at its first await, but the finally block still runs only after
                    // QueryData completes.
                    Task.Factory.StartNew<Task>(async delegate (object obj) {
                        DataCategoryBase categoryBase1 = (DataCategoryBase)obj;
                        try
                        {
                            // Categories whose cached data is still valid are not queried and are
                            // counted straight away.
                            if (AndroidDataCacheService.Instance.IsCategoryInvalided(this._deviceManagerModuleParameter.DeviceNumber, categoryBase1.CategoryType))
                            {
                                // While its query runs, the category shows as loading, unchecked
                                // and not checkable.
                                categoryBase.IsLoadingData = true;
                                categoryBase.IsChecked = false;
                                categoryBase.IsCheckEnabled = false;
                                await AndroidDataCacheService.Instance.QueryData(this._deviceManagerModuleParameter.DeviceNumber, categoryBase1, false);
                            }
                        }
                        finally
                        {
                            // Interlocked keeps the shared counter correct when several category
                            // tasks finish at once. For example, with 5 categories of which 2 are
                            // invalid, 3 count immediately and the other 2 count when their
                            // queries end.
                            Interlocked.Increment(ref fCount);
                        }
                    }, categoryBase);
                }

                // Polls every 300 ms until all categories are counted. If a QueryData call throws,
                // its category is still counted, so this loop ends.
                while (totalCount != fCount)
                {
                    Thread.Sleep(300);
                }
                // Both flags are reset from the worker thread once every category has been
                // counted.
                this.IsLoadingData = false;
                this.IsButtonEnabled = true;
            }, "QueryDeviceData", delegate (string error)
            {
                Trace.TraceError("load device data failed: " + error);
            });
        }

        private void OnCategoryClick(object item)
        {
            // Items that are not categories are ignored.
            if (!(item is DataCategoryBase))
            {
                return;
            }
            // Without a current device the click is treated as a back request to the home page.
            if (base._currentDevice == null)
            {
                this.OnGoBackEvent();
                return;
            }
            DataItemBase dataitem = item as DataItemBase;
            Trace.TraceInformation(string.Format("Select {0} To Manager", dataitem.ItemType));
            // Clears IsSelected on every child and then sets it on the clicked item, so at most
            // one category is selected.
            this.CategoryRoot.Child.ToList<DataItemBase>().ForEach(delegate (DataItemBase p)
            {
                p.IsSelected = false;
            });
            dataitem.IsSelected = true;
            // The selected type, the whole tree and the device serial are stored so the operation
            // page can open on this category.
            this._deviceManagerModuleParameter.SelectedDataCategory = ((DataCategoryBase)item).CategoryType;
            this._deviceManagerModuleParameter.SelectedCategory = this.CategoryRoot;
            this._deviceManagerModuleParameter.DeviceNumber = base._currentDevice.SerialNumber;
            // The tracking text is built from the selected category paired with the ExportCategory
            // button type.
            string tracking = TrackingHelper.GetInstance.SetTrackingContent(this._deviceManagerModuleParameter.SelectedDataCategory, ToolButtonType.ExportCategory);
            base.ModuleParameter.SubmitAction(tracking, "By:Click");
            base.RequestNavigate("DataManager_SwitchFunction", NavigationName.Datamanger_OperationPage);
        }

        private void OnAddContent()
        {
            // add file
            Trace.TraceInformation("Start Add Content");
            this.ModuleParameter.TrackingEventCategory = EventCategory.FileManagerAddContent;
            this.ModuleParameter.SubmitAction(EventAction.GuideAddContent, TrackingLableType.None, new object[] { "Click" });
            // Builds the open-dialog filter as "label|pattern" entries joined by '|'. An all-files
            // entry comes first, followed by compressed, app, photo, media, video and document
            // entries whose patterns come from the export service.
            StringBuilder fileExtensions = new StringBuilder();
            fileExtensions.Append(this.GetResourceValue("Data_Category_AllFiles"));
            fileExtensions.Append("(*.*)|*.*");
            fileExtensions.Append("|");
            fileExtensions.Append(this.GetResourceValue("Data_Category_Zip"));
            fileExtensions.Append(ExportToDeviceService.GetSelectFileFilter(Project.Enums.Data.DataCategory.CompressedFolder));
            fileExtensions.Append("|");
            fileExtensions.Append(this.GetResourceValue("Data_Category_Apk"));
            fileExtensions.Append(ExportToDeviceService.GetSelectFileFilter(Project.Enums.Data.DataCategory.App));
            fileExtensions.Append("|");
            fileExtensions.Append(this.GetResourceValue("Data_Category_Photo"));
            fileExtensions.Append(ExportToDeviceService.GetSelectFileFilter(Project.Enums.Data.DataCategory.Photo));
            fileExtensions.Append("|");
            fileExtensions.Append(this.GetResourceValue("Data_Category_Media"));
            fileExtensions.Append(ExportToDeviceService.GetSelectFileFilter(Project.Enums.Data.DataCategory.OtherCategory));
            fileExtensions.Append("|");
            fileExtensions.Append(this.GetResourceValue("Data_Category_Video"));
            fileExtensions.Append(ExportToDeviceService.GetSelectFileFilter(Project.Enums.Data.DataCategory.Video));
            fileExtensions.Append("|");
            fileExtensions.Append(this.GetResourceValue("Data_Category_Document"));
            fileExtensions.Append(ExportToDeviceService.GetSelectFileFilter(Project.Enums.Data.DataCategory.Doc));
            List<string> fileNames = ChooseDialogTool.OpenSelectFileDialog(fileExtensions.ToString(), true);
            // A cancelled dialog or an empty selection returns without navigating.
            if (fileNames.Count == 0)
            {
                return;
            }
            // Re-resolves the device after the dialog closes. If it was unplugged in the meantime,
            // the chosen files are dropped without notice.
            AdbDevice device = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(this._deviceManagerModuleParameter.DeviceNumber);
            if (device == null)
            {
                return;
            }
            //import page
            this._deviceManagerModuleParameter.SelectedImportFiles = new List<string>(fileNames);
            // The import waiting page picks up the files from SelectedImportFiles, which holds a
            // copy of the dialog's list.
            base.RequestNavigate("DataManager_SwitchFunction", NavigationName.Datamanger_Import_Waitting);
        }

        private void OnContentToComputer()
        {
            Trace.TraceInformation("Start Content To Computer");
            // Stores the current tree so the export category list page works on the same
            // categories shown here.
            this._deviceManagerModuleParameter.SelectedCategory = this.CategoryRoot;
            this.ModuleParameter.TrackingEventCategory = EventCategory.FileManagerAirMover;
            this.ModuleParameter.SubmitAction(EventAction.GuideContentToComputer, TrackingLableType.None, new object[] { "Click" });
            base.RequestNavigate("DataManager_SwitchFunction", NavigationName.Datamanger_Export_Select_Category_List);
        }

        private void OnViewFiles()
        {
            Trace.TraceInformation("Start View Files");
            // Each guide action switches the tracking category before it submits its own click
            // action.
            this.ModuleParameter.TrackingEventCategory = EventCategory.FileManager;
            this.ModuleParameter.SubmitAction(EventAction.GuideFIles, TrackingLableType.None, new object[] { "Click" });
            base.RequestNavigate("DataManager_SwitchFunction", NavigationName.FileManager);
        }

    }
}
