/*
 * Implements a file-browser page for the internal storage of a connected Android device, with back
 * and forward history, search, selection tips and toolbar actions. Data flows from
 * AndroidDataService.FQuery into a folder node's Child list, and ViewDataAfterLoaded copies that
 * list into DataCollection on the UI thread. All folder changes go through LoadChildDirectory (new
 * navigation) or the two history stacks (back/forward), and both end in ViewDataAfterLoaded.
 * Toolbar actions either act on the device directly (delete, rename, new folder) and then reload,
 * or fill the shared DeviceManagerModuleParameter and navigate to the migration page for copying
 * between PC and device. Navigating to the page re-reads data only when the device changed, a
 * refresh flag is set, or the folder has not been loaded yet.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

using Project.Enums.Control.ConfirmWindow;
using Project.Enums.Control;
using Project.Enums.Data;
using Project.AndroidData.Connect;

using Module.Base.ViewModel.CommonControl.DataDisplayed;
using Module.Base.Model.DataDisplayed;
using Module.Base.Utilities;
using Module.DeviceManager.Model;
using Module.Base.Tool;
using Module.Base.Model.DataDisplayed.Data;

using Service.Android.Connection;
using Service.DllResSvrLibrary;


using Utilities.Extensions;
using System.Windows.Controls;
using System.Windows.Input;
using Module.Base.Model;
using Utilities.FileFolderDialog;
using Utilities.AppTool;
using TransmissionType = Utilities.AppTool.TransmissionType;
using Module.Base.Model.Parameter;
using Core.Tracing.Enum;
using Core.Tracing;
using Service.Android.Device;
using Utilities.ThreadInvoke;
using System.Windows.Media;
using System.IO;
using Utilities.WPF.SystemIcon;

namespace Module.DeviceManager.ViewModel.DeviceManager
{
    /// <summary>
    /// View model behind the device file browser; it keeps one folder node current and mirrors that
    /// node's children in DataCollection.
    /// </summary>
    class DisplayedFilesDataViewModel: DataDisplayedViewModel
    {
        /// <summary>
        /// Device path shown as "/" in the path bar; it ends in a slash so stripping it from a full
        /// path keeps a leading-slash-free remainder, e.g. "/storage/emulated/0/DCIM" becomes
        /// "DCIM".
        /// </summary>
        private const string rootPath = @"/storage/emulated/0/";

        /// <summary>
        /// Region used for every navigation request this page makes.
        /// </summary>
        private const string switchFunctionRegion = "DataManager_SwitchFunction";

        /// <summary>
        /// Parameter from the previous visit; its DeviceNumber is compared on each visit to detect
        /// a different device, and null means the page has not been visited yet.
        /// </summary>
        private DeviceManagerModuleParameter parameter;

        /// <summary>
        /// Folders left by normal navigation or Forward; popped by Back.
        /// </summary>
        private Stack<DataItemBase> backHistory;
        /// <summary>
        /// Folders left by Back; popped by Forward, and emptied whenever LoadChildDirectory opens a
        /// folder.
        /// </summary>
        private Stack<DataItemBase> nextHistory;

        /// <summary>
        /// Either CategoryRoot (the storage root) or a DataFiles folder; code tests with "as
        /// DataFiles" to tell them apart and uses rootPath for the root.
        /// </summary>
        private DataItemBase currentFolder;
        public DataItemBase CurrentFolder
        {
            get { return currentFolder; }
            set { SetProperty(ref currentFolder, value); }
        }

        /// <summary>
        /// Display path bound to the path bar, built in ViewDataAfterLoaded relative to rootPath.
        /// </summary>
        private string currentPath;
        public string CurrentPath
        {
            get { return currentPath; }
            set { SetProperty(ref currentPath, value); }
        }
        
        private bool isPreDirectoryEnabled = false;
        public bool IsPreDirectoryEnabled
        {
            get { return isPreDirectoryEnabled; }
            set { SetProperty(ref isPreDirectoryEnabled, value); }
        }


        private bool isNextDirectoryEnabled = false;
        public bool IsNextDirectoryEnabled
        {
            get { return isNextDirectoryEnabled; }
            set { SetProperty(ref isNextDirectoryEnabled, value); }
        }


        /// <summary>
        /// Items shown in the grid; replaced as a whole on the UI thread each time a folder is
        /// displayed.
        /// </summary>
        public ObservableCollection<DataItemBase> DataCollection { get; private set; }


        public DelegateCommand CommandPreDirectory { get; set; }

        public DelegateCommand CommandNextDirectory { get; set; }

        public DisplayedFilesDataViewModel()
            : base()
        {
            // Size of each tile in the grid.
            ItemWidth = 96;
            ItemHeight = 120;

            backHistory = new Stack<DataItemBase>();
            nextHistory = new Stack<DataItemBase>();

            DataDisplayedRegionName = "DeviceManager_FilesDataDisplayed";
            CommandPreDirectory = new DelegateCommand(OnPreDirectory);
            CommandNextDirectory = new DelegateCommand(OnNextDirectory);
            CommandDoubleClick = new DelegateCommand<object>(OnCommandDoubleClick);

            DataCollection = new ObservableCollection<DataItemBase>();
            // CategoryRoot is created before CreateAllToolButtons so the base class sees the Files
            // category when building its buttons.
            CategoryRoot = new DataCategoryBase(DataCategory.Files, false, false);
            
            //创建在“XXX中导入、XXX中导出”菜单
            base.CreateAllToolButtons();

            CategoryItems.Add(CategoryRoot);
        }

        /// <summary>
        /// Unsubscribes the disconnect handler added in OnNavigatedToNew, so repeated visits do not
        /// stack handlers.
        /// </summary>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
            base.OnNavigatedFrom(navigationContext);
        }

        public override void OnNavigatedToNew(NavigationContext navigationContext)
        {
            // Starts a fresh record for this visit, then subscribes to device disconnects for as
            // long as the page is shown.
            ResultDataManager.ClearRecord();
            AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;

            //显示导航按钮
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            
            // The null-conditional comparison yields null on the first visit, so "!= true" treats
            // first visit and device change alike: the folder, search text and cache are reset and
            // a read is forced.
            DeviceManagerModuleParameter moduleParameter = (DeviceManagerModuleParameter)this.ModuleParameter;
            //如果设备不一致，那么需要读取数据，并将当前文件夹设置微空
            if (parameter?.DeviceNumber.Equals(moduleParameter.DeviceNumber, StringComparison.OrdinalIgnoreCase) != true)
            {
                CurrentFolder = null;
                SearchText = "";
                moduleParameter.IsNeedReadFilesData = true;
            }
            
            // Stored only after the comparison above so the old device number can be checked
            // first.
            parameter = moduleParameter;

            //如果当前文件夹不为空，说明用户曾进入子文件夹
            DataFiles dataFolder = CurrentFolder as DataFiles;
            // A DataFiles folder means the user was inside a subfolder; it is reloaded only if its
            // data was never loaded, otherwise the cached children are shown.
            if (dataFolder != null)
            {
                //如果包含子文件夹，那么不获取数据，不包含的话，那么获取数据
                LoadChildDirectory(dataFolder, dataFolder.Path, (dataFolder.IsDataLoaded == false));
            }
            else
            {
                //再次进入此界面，此时由于应用产品层的导出等操作，可能会导致设备中数据发生改变，因此需要重新读取
                LoadChildDirectory(CategoryRoot, rootPath, parameter.IsNeedReadFilesData);
            }

            //处理完后清空此变量，以避免用户进入子文件夹时会读取数据
            parameter.IsNeedReadFilesData = false;
        }

        /// <summary>
        /// Leaves the page only when the disconnected device is the one being browsed; other
        /// devices are ignored.
        /// </summary>
        private void Instance_DeviceDisconnectedEvent(AdbDevice obj)
        {
            if (parameter.DeviceNumber?.Equals(obj.SerialNumber, StringComparison.InvariantCultureIgnoreCase) == true)
            {
                // Loading is cleared first so a pending spinner does not remain after leaving.
                IsLoadingData = false;
                OnGoBackEvent();
            }
        }

        /// <summary>
        /// 加载指定类型的文件
        /// </summary>
        /// <param name="isRefresh"></param>
        private void LoadChildDirectory(DataItemBase itemBase, string path, bool isRefresh = true)
        {
            //如果当前文件夹不为空，那么需要记录文件夹的历史，以确定上一页，下一页功能是否可用
            if (currentFolder != null)
            {
                // History is recorded only when a folder is already shown and differs from the
                // target; reloading the same folder (refresh, search) adds no entry.
                if (currentFolder != itemBase)
                {
                    backHistory.Push(currentFolder);
                }
                // Opening a folder starts a new branch of history, so forward history is
                // discarded, as in a web browser.
                nextHistory.Clear();

                IsPreDirectoryEnabled = backHistory.Count > 0;
                IsNextDirectoryEnabled = false;
            }

            //如果不需要数据，说明目标文件夹已经被读取过，因此，此时直接显示设备数据即可
            if(isRefresh == false && itemBase.Child.Count > 0)
            {
                ViewDataAfterLoaded(itemBase);
                return;
            }


            // Old children are cleared before the query so FQuery fills an empty list; toolbar
            // buttons are disabled while IsLoadingData is true.
            IsLoadingData = true;
            itemBase.Child.Clear();
            DataCollection?.Clear();

            CreateCurrentToolButtons();
            //这里需要手动设置按钮的可用性，在ChangeCheckState中，CurremntFolder还为空
            ChangeToolButtonEnable();

            //读取数据
            FunctionInvoke.InvokeByThread(() =>
            {
                // Runs on a worker thread; FQuery fills itemBase.Child for the given device path.
                AndroidDataService service = new AndroidDataService(parameter.DeviceNumber);
                service.FQuery(itemBase, path);
                parameter.IsNeedReadFilesData = false;
            }, "LoadFiles", true,
            (error) =>
            {
                // A failed read is only logged, so the folder may be shown with no or partial
                // children.
                WriteWarning($"load files of <{path}> error: {error}");

            },
            (final) =>
            {
                // Displays whatever the query produced, which also clears IsLoadingData and
                // re-enables the buttons.
                ViewDataAfterLoaded(itemBase);
                
            });
        }

        //显示（数据已经被获取）目标文件夹的数据
        private void ViewDataAfterLoaded(DataItemBase itemBase)
        {
            // Moves the check-change handlers from the old folder to the new one so selection
            // changes refresh the tip and toolbar only for the folder on screen.
            CurrentFolder?.UnregistCheckedChangedEvent(OnCrrentCheckChanged);
            CurrentFolder?.UnregistCheckChangedEvent();
            CurrentFolder = itemBase;
            CurrentFolder.RegistCheckedChangedEvent(OnCrrentCheckChanged);
            // Unregistering before registering covers the case where itemBase is the folder
            // already shown, such as after a search or refresh.
            CurrentFolder.UnregistCheckChangedEvent();
            CurrentFolder.RegistCheckChangedEvent();

            //将图标设置和UI界面显示分开进行。只能重新获得图标文件；如果直接从dataItem中修改，不会更新显示界面
            SystemIconTool iconTool = SystemIconTool.Instance;
            // Fallback icon for file types the system icon lookup does not know.
            ImageSource defaultImg = GetImageSourceValue("IMG_Data_FileType_Unknown");
            FunctionInvoke.InvokeByMainThread(() =>
            {
                // Handlers are detached from the old items before clearing so they stop updating
                // SelectedItem.
                foreach(var item in DataCollection)
                {
                    item.SelectionChangedEvent -= Item_SelectionChangedEvent;
                }

                DataCollection.Clear();

                // The loop casts every child to DataFiles, so each child under a folder or the
                // root must be a DataFiles item.
                foreach(DataFiles tmp in itemBase.Child)
                {
                    // Icons are set on the UI thread before the items are added to the bound
                    // collection, so the grid shows them when it first renders.
                    tmp.ThumbnailImage = tmp.IsFolder ? iconTool.GetFolderIcon() : iconTool.GetFileIcon(tmp.FileName, defaultImg);
                }

                foreach (var item in itemBase.Child)
                {
                    item.SelectionChangedEvent += Item_SelectionChangedEvent;
                }

                // The collection shows exactly the children of itemBase, so after a search it
                // shows whatever SearchData left in Child.
                DataCollection.AddRange(itemBase.Child);
            });

            //设置没有数据时的显示方式
            IsHasData = itemBase.Child.Count > 0;

            // Path shown always starts with "/"; for the root it is just "/".
            StringBuilder pathBuilder = new StringBuilder();
            pathBuilder.Append("/");

            // Marking IsDataLoaded lets later visits and double-clicks reuse the cached children.
            DataFiles file = itemBase as DataFiles;
            if (file != null)
            {
                file.IsDataLoaded = true;

                //rootPath以/结束，因此只需要替换操作即可
                pathBuilder.Append(file.Path.Replace(rootPath, ""));
            }
            else//表根节点
            {
                // The root is a DataCategoryBase rather than DataFiles, so it is handled
                // separately.
                DataCategoryBase root = itemBase as DataCategoryBase;
                if (root != null)
                {
                    root.IsDataLoaded = true;
                }
            }

            // Example: a folder path "/storage/emulated/0/Download/a" is displayed as
            // "/Download/a".
            CurrentPath = pathBuilder.ToString();

            //处理选择提示信息
            SetSelectionTip();

            // Done only after the data is shown so the buttons are re-enabled in the final state.
            IsLoadingData = false;

            ChangeToolButtonEnable();
        }

        /// <summary>
        /// Runs when a check state in the current folder changes: recomputes the tip and resets the
        /// visible toolbar buttons.
        /// </summary>
        private void OnCrrentCheckChanged(DataItemBase obj)
        {
            //处理选择提示信息
            SetSelectionTip();

            //处理工具菜单的显示
            this.CreateCurrentToolButtons();
        }

        /// <summary>
        /// Only selecting an item changes SelectedItem; deselecting leaves the last selected item
        /// in place.
        /// </summary>
        private void Item_SelectionChangedEvent(SelectionChagedArg obj)
        {
            if (obj.Data.IsSelected == true)
            {
                //状态栏中需要显示详细视图，只是这里的数据可能不完整（没有周期等等）
                SelectedItem = (DataItemBase)obj.Data;
            }
        }

        /// <summary>
        /// Opens a folder on a left-button double-click; files are ignored.
        /// </summary>
        private void OnCommandDoubleClick(object obj)
        {
            // The command parameter must be MouseButtonEventArgs, or the cast throws.
            System.Windows.Input.MouseButtonEventArgs mouseArg = (MouseButtonEventArgs)obj;
            if (mouseArg.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
            {
                return;
            }

            // The clicked element's DataContext is the DataFiles tile it belongs to.
            System.Windows.FrameworkElement element = mouseArg.OriginalSource as System.Windows.FrameworkElement;
            if (element != null)
            {
                DataFiles file = element.DataContext as DataFiles;
                if (file != null && file.IsFolder)
                {
                    //只要点击文件夹，那么进入到下级文件夹时就将此设置为未选择
                    //目前未使用文件夹的IsSelectAll属性
                    file.IsChecked = false;

                    // Passes isRefresh false, so a folder with cached children opens without a
                    // device query.
                    LoadChildDirectory(file, file.Path, false);
                    // Restores the search text stored on the opened folder.
                    SearchText = CurrentFolder.SearchText;
                }
            }
        }

        /// <summary>
        /// Enables every toolbar button when not loading and disables all of them while loading;
        /// runs on the UI thread because it may be called from the load path.
        /// </summary>
        private void ChangeToolButtonEnable()
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                foreach (ToolButton item in ToolButtons)
                {
                    item.IsEnabled = IsLoadingData == false;
                }

            });
        }
        /// <summary>
        /// Shows the same set of buttons wherever the user is; Rename is added to the basic set.
        /// </summary>
        private void CreateCurrentToolButtons()
        {
            ToolButtonType menuTypes = ToolButtonType.Refresh | ToolButtonType.Import | ToolButtonType.Add | ToolButtonType.Delete | ToolButtonType.ToPC;

            menuTypes |= ToolButtonType.Rename;

            SetToolButtonVisibile(menuTypes);
        }

        /// <summary>
        /// Checks the selection first, then records the button in the shared parameter and
        /// dispatches it.
        /// </summary>
        public override void OnToolButtonClick(ToolButton btn)
        {
            // Checked items in the current folder, taken from DataCollection.
            List<DataItemBase> operationItems = this.GetSelectedItem();
            //手动选择了要操作的项
            switch (btn.ButtonType)
            {
                case ToolButtonType.Rename:
                case ToolButtonType.ToPC:
                case ToolButtonType.Delete:
                    {
                        // Rename, export and delete need at least one checked item; otherwise a
                        // notice is shown and nothing is recorded.
                        if (operationItems.Count == 0)
                        {
                            string promptInfo = GetResourceValue("PromptWindow_Tip_NoSelectedItem");
                            this.OpenConfirmationWindow(promptInfo, ConfirmWindowButtonType.OK);
                            return;
                        }

                        // Rename needs exactly one item, e.g. two checked items show the "rename
                        // only one" prompt.
                        if (btn.ButtonType == ToolButtonType.Rename && operationItems.Count != 1)
                        {
                            string promptInfo = GetResourceValue("PromptText_RenameOnlyOne");
                            this.OpenConfirmationWindow(promptInfo, ConfirmWindowButtonType.OK);
                            return;
                        }

                        break;
                    }
            }

            //保存点击的菜单
            parameter.toolButtonType = btn.ButtonType;

            // The button type was saved into the parameter just above, before any dialog or
            // navigation runs.
            switch (btn.ButtonType)
            {
                case ToolButtonType.Refresh:
                    {
                        //log
                        this.ModuleParameter.SubmitAction(EventAction.Click, "By: Click");
                        // Refresh logs the click and re-reads the current folder from the device.
                        this.OnRefresh();
                        break;
                    }
                case ToolButtonType.Import:
                    this.OnImport();
                    break;
                case ToolButtonType.ToPC:
                    {
                        this.OnToPC(operationItems);
                        break;
                    }
                case ToolButtonType.Delete:
                    {
                        if (operationItems.Count == 0)
                        {
                            return;
                        }

                        string selectedCountText = operationItems.Count.ToString();
                        int selectedCount = operationItems.Count;

                        // One item uses the singular text, more than one uses the plural; the
                        // count is passed in as the format argument.
                        string message = StringExtension.Format(GetResourceValue(selectedCount <= 1 ?
                                                          "PromptText_DeleteItem" : "PromptText_DeleteItems"), operationItems.Count);

                        //log
                        this.ModuleParameter.SubmitAction(EventAction.Delete, $"By: Click; Amount: {selectedCountText};");

                        // Cancelling the confirmation leaves the device untouched.
                        if (this.OpenConfirmationWindow(message, ConfirmWindowButtonType.OK_Cancel) == false)
                        {
                            return;
                        }

                        // The waiting dialog receives the callback and its two arguments, then
                        // calls back into OnWaittingWindowOpened to do the work.
                        Func<object, object, bool> waittingOpenedDel = OnWaittingWindowOpened;
                        this.AddDialogWindowParameter(DialogWindowParameter.Operation, waittingOpenedDel);
                        this.AddDialogWindowParameter(DialogWindowParameter.Operation_Par1, btn.ButtonType);
                        this.AddDialogWindowParameter(DialogWindowParameter.Operation_Par2, operationItems);
                        // The folder is re-read only when the dialog reports true.
                        if (this.OpenDialogWindow(DialogWindowName.FG11_WaittingWindow) == true)
                        {
                            this.OnRefresh();
                        }

                        break;
                    }
                case ToolButtonType.Rename:
                    {
                        this.ModuleParameter.SubmitAction(EventAction.Edit, "By Click");
                        // The selection check above guarantees exactly one item; it must be a
                        // DataFiles item for the cast.
                        this.OnRename((DataFiles)operationItems.First());
                        break;

                    }
                case ToolButtonType.Add://新建文件夹
                    {
                        // Creates a new folder in the current folder.
                        OnAdd();
                        break;
                    }
            }
        }

        //可作为参数的方法
        private bool OnWaittingWindowOpened(object par1, object par2)
        {
            // The arguments arrive in the order Operation_Par1 then Operation_Par2, set in
            // OnToolButtonClick, and are cast to exactly those types.
            ToolButtonType toolButtonType = (ToolButtonType)par1;
            // Delete returns OnDelete's result to the waiting dialog; ToPC and any other type
            // return true.
            List<DataItemBase> operationItems = (List<DataItemBase>)par2;
            switch (toolButtonType)
            {
                case ToolButtonType.Delete:
                    return OnDelete(operationItems);
                case ToolButtonType.ToPC:
                    this.OnToPC(operationItems);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Clears the search and re-reads the current folder, using the default isRefresh of true
        /// so the cache is bypassed.
        /// </summary>
        private void OnRefresh()
        {
            //如果是刷新，那么将搜索条件清空
            SearchText = "";

            // A DataFiles current folder is reloaded by its own path; otherwise the root is
            // reloaded with rootPath.
            DataItemBase curFolder = CurrentFolder as DataFiles;
            if (curFolder != null)
            {
                LoadChildDirectory(curFolder, ((DataFiles)curFolder).Path);
            }
            else
            {
                LoadChildDirectory(CategoryRoot, rootPath);
            }
        }

        private bool OnDelete(List<DataItemBase> operationItems)
        {
            // Deletes the given items from the device and reports success to the waiting dialog.
            bool isSuccess = new AndroidDataService(parameter.DeviceNumber).DeleteData(operationItems, CategoryRoot.CategoryType);
            return isSuccess;
        }

        /// <summary>
        /// Prepares an export of selected items to the PC, then hands off to the migration page.
        /// </summary>
        private void OnToPC(List<DataItemBase> operationItems)
        {
            int operationCount = operationItems.Count;

            string selectedCountText = operationCount.ToString();
            string toText = $"By:Click;Amount:{selectedCountText}";

            //log
            this.ModuleParameter.SubmitAction(EventAction.Export, toText);

            // Clears earlier selections in the shared parameter so only this export is sent.
            this.parameter.SelectedData.Clear();

            List<object> data = new List<object>();
            // A registered device exports everything selected; otherwise GetLimitItemCount decides
            // how many items may go.
            Func<int> getLimitCount = () =>
            {
                return CheckIsRegisted(PageType.DeviceManagerPage, parameter.DeviceNumber, false) == true ? operationItems.Count :
                base.GetLimitItemCount(PageType.DeviceManagerPage, LimitType.DeviceManager_ExportFiles, operationItems.Count, parameter.DeviceNumber, true, IsOverLimitCount(LimitType.DeviceManager_ExportFiles, operationCount));
            };

            // Zero allowed items cancels the export without navigating.
            operationCount = getLimitCount();
            if (operationCount == 0)
            {
                return;
            }

            ResultDataManager.Instance.AddTotalCount(operationCount);
            // Only the first operationCount items, in grid order, are exported; e.g. 10 selected
            // with a limit of 3 sends the first 3.
            foreach (DataItemBase item in operationItems.Take(operationCount))
            {
                data.Add(item.OriginalData);
            }

            // The migration page reads the payload from the shared parameter, keyed by the Files
            // category.
            this.parameter.SelectedData.Add(DataCategory.Files, data);

            this.parameter.SelectedDataCategory = DataCategory.Files;
            // Direction flags: device to PC.
            this.parameter.IsToPc = true;
            this.parameter.IsPCToDevice = false;
            this.parameter.TransmissionType = TransmissionType.Files;

            this.RequestNavigate(switchFunctionRegion, NavigationName.DeviceMigrationSame);
        }

        /// <summary>
        /// Lets the user pick PC files and hands them to the migration page for copying to the
        /// current device folder.
        /// </summary>
        private void OnImport()
        {
            // The true argument requests a dialog that allows multiple files.
            List<string> filePaths = ChooseDialogTool.OpenSelectFileDialog(true);

            //选择的文件个数
            int fileAmount = filePaths.Count;

            //没有选择文件，直接返回
            if (fileAmount == 0)
                return;

            //剩余资源个数
            int leftAmount = filePaths.Count;
            // Same limit rule as export: a registered device imports every chosen file, otherwise
            // GetLimitItemCount caps the count.
            Func<int> getLimitCount = () =>
            {
                return CheckIsRegisted(PageType.DeviceManagerPage, parameter.DeviceNumber, false) == true ? fileAmount :
                       this.GetLimitItemCount(PageType.DeviceManagerPage, LimitType.DeviceManager_ImportFiles, filePaths.Count, parameter.DeviceNumber, true, IsOverLimitCount(LimitType.DeviceManager_ImportFiles, leftAmount));
            };

            // Zero allowed files stops the import.
            leftAmount = getLimitCount();
            if (leftAmount == 0)
            {
                return;
            }

            ResultDataManager.Instance.AddTotalCount(leftAmount);

            //此方法返回的类型不对，因此两次转换
            IEnumerable<string> result = filePaths.Take(leftAmount);
            // The first leftAmount paths are stored as objects, since the selection dictionary
            // holds lists of object.
            parameter.SelectedData.Clear();
            parameter.SelectedData.Add(DataCategory.Files, result.OfType<object>().ToList());
            //导入是从PC到设备中
            parameter.SelectedDataCategory = DataCategory.Files;
            parameter.IsToPc = false;
            parameter.IsPCToDevice = true;
            parameter.TransmissionType = TransmissionType.Files;

            //为了提升后续批量操作的效率，这里保存下资源文件的路径
            DataFiles folder = CurrentFolder as DataFiles;
            // Clearing IsDataLoaded forces the folder to be read again on the next visit, so the
            // imported files appear.
            if (folder != null)
            {
                //强制重新加载数据
                folder.IsDataLoaded = false;
                parameter.ParentPathInDevice = folder.Path;
            }
            else
            {
                // At the root the files go to rootPath.
                parameter.ParentPathInDevice = rootPath;

            }
            //由于读取数据是在子界面中进行的，因此，这里需要设置需要读取数据
            parameter.IsNeedReadData = true;

            string selectedCountText = leftAmount.ToString();
            string toText = $"By:Click;Amount:{selectedCountText}";

            //log
            this.ModuleParameter.SubmitAction(EventAction.Import, toText);

            //导航到Switch phone界面，调用完成批量配置信息后，跳转到Phone to phone 界面
            this.RequestNavigate(switchFunctionRegion, NavigationName.DeviceMigrationSame);
        }

        /// <summary>
        /// Opens the rename dialog with a name check, a save callback, the target item and its
        /// current name; a successful rename reloads the folder.
        /// </summary>
        private void OnRename(DataFiles files)
        {
            Func<string, bool> checkDelegate = CheckNewName;
            Func<object, string, bool> saveDelegate = SaveNewName;
            this.AddDialogWindowParameter(DialogWindowParameter.NameCheck, checkDelegate);
            this.AddDialogWindowParameter(DialogWindowParameter.NameSave, saveDelegate);
            this.AddDialogWindowParameter(DialogWindowParameter.NameSave_Par1, files);
            this.AddDialogWindowParameter(DialogWindowParameter.OldName, files.FileName);
            if (this.OpenDialogWindow(DialogWindowName.RenameWindow) == true)
            {
                this.OnRefresh();
            }
        }

        /// <summary>
        /// Returns false if any item shown in the grid already has the name, ignoring case;
        /// renaming "Photo" to "photo" is therefore rejected because the item matches itself.
        /// </summary>
        private bool CheckNewName(string name)
        {
            // The cast expects every shown item to be DataFiles.
            foreach (DataFiles tmp in this.DataCollection)
            {
                if (tmp.FileName.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Save callback for the rename dialog; p1 is the DataFiles item and p2 the new name, sent
        /// to the device.
        /// </summary>
        private bool SaveNewName(object p1, string p2)
        {
            DataFiles oldValue = p1 as DataFiles;
            return new AndroidDataService(parameter.DeviceNumber).FRename(oldValue, p2);
        }

        /// <summary>
        /// Reuses the rename dialog to name a new folder, with the same duplicate-name check;
        /// success reloads the folder.
        /// </summary>
        private void OnAdd()
        {
            //log
            this.ModuleParameter.SubmitAction(EventAction.New, TrackingLableType.NewFolder, $"By: Click;");

            Func<string, bool> checkDelegate = CheckNewName;
            Func<object, string, bool> saveDelegate = NewFolderSave;
            this.AddDialogWindowParameter(DialogWindowParameter.NameCheck, checkDelegate);
            this.AddDialogWindowParameter(DialogWindowParameter.NameSave, saveDelegate);

            if (OpenDialogWindow(DialogWindowName.RenameWindow) == true)
            {
                this.OnRefresh();
            }
        }

        /// <summary>
        /// Creates the folder under the current folder's path, or under rootPath when the root is
        /// shown.
        /// </summary>
        private bool NewFolderSave(object p1, string p2)
        {
            AndroidDataService service = new AndroidDataService(parameter.DeviceNumber);
            DataFiles folder = CurrentFolder as DataFiles;
            if (folder != null)
            {
                return service.FCreateFolder(folder.Path, p2);
            }
            else
            {
                return service.FCreateFolder(rootPath, p2);
            }
        }

        /// <summary>
        /// Collects every shown item whose IsChecked is not false, in grid order.
        /// </summary>
        private List<DataItemBase> GetSelectedItem()
        {
            List<DataItemBase> selectedList = new List<DataItemBase>();

            foreach (DataItemBase tmp in DataCollection)
            {
                if (tmp.IsChecked != false)
                {
                    selectedList.Add(tmp);
                }
            }

            return selectedList;
        }

        /// <summary>
        /// Forward navigation: shows the folder on top of nextHistory and pushes the current one
        /// onto backHistory.
        /// </summary>
        private void OnNextDirectory()
        {
            // Disabled first so an empty history leaves the button off.
            IsNextDirectoryEnabled = false;
            if (nextHistory.Count == 0)
            {
                return;
            }

            DataItemBase itemBase = nextHistory.Pop();
            IsNextDirectoryEnabled = nextHistory.Count > 0;

            backHistory.Push(currentFolder);
            IsPreDirectoryEnabled = true;

            // Shown straight from the cache without a device query, and without
            // LoadChildDirectory, which would clear nextHistory.
            ViewDataAfterLoaded(itemBase);

            // Each folder keeps its own search text, which is restored on return.
            SearchText = CurrentFolder.SearchText;

            //在“XXX中导入、XXX中导出”菜单
            CreateCurrentToolButtons();
        }

        /// <summary>
        /// Back navigation: mirror of OnNextDirectory, moving the current folder onto nextHistory.
        /// </summary>
        private void OnPreDirectory()
        {
            IsPreDirectoryEnabled = false;
            if (backHistory.Count == 0)
            {
                return;
            }

            // The Back button stays enabled only while older entries remain.
            DataItemBase itemBase = backHistory.Pop();
            IsPreDirectoryEnabled = backHistory.Count > 0;

            nextHistory.Push(currentFolder);
            IsNextDirectoryEnabled = true;

            //无法使用LoadChildDirectory，因为它会入栈
            ViewDataAfterLoaded(itemBase);

            SearchText = CurrentFolder.SearchText;

            //在“XXX中导入、XXX中导出”菜单
            CreateCurrentToolButtons();
        }

        public override void OnCommandToDevice()
        {

        }


        //发送file，文件夹不发送
        public override void OnCommandToPC()
        {
            // Takes the selection from the category root tree rather than the grid; the false
            // argument goes to GetSelectedItem.
            List<object> data = ((DataItemBase)CategoryRoot).GetSelectedItem(false);

            if (data.Count == 0)
            {
                return;
            }

            //显示解决方案界面
            parameter.SelectedData.Add(CategoryRoot.CategoryType, data);
            this.RequestNavigate(switchFunctionRegion, NavigationName.DeviceMigrationSame);
        }

        public override void OnCommandToTrash()
        {

        }

        /// <summary>
        /// Builds the selection summary and the select/unselect-all link shown above the grid.
        /// </summary>
        public override void SetSelectionTip()
        {
            string tipMessage;
            string buttonText;
            int totalCount = DataCollection.Count;

            // Items whose IsChecked is not false count as selected, matching GetSelectedItem.
            int selectedCount = DataCollection.ToList().FindAll(p => p.IsChecked != false).Count;

            //如果没有数据，那么就不需要选择提示了
            if (totalCount == 0)
            {
                this.SelectionTip = null;
                return;
            }

            string childKey = "";
            // Keys depend on the total and the selected count: total 1 uses the "1" keys; total 5
            // with 0, 1 or 3 selected uses NoSelected2, SelectedSection21 or SelectedSection22.
            if (totalCount <= 1)
            {
                if (selectedCount == 0)
                {
                    childKey = "DataDisplayed_SelectionTip_NoSelected1";
                }
                else
                {
                    childKey = "DataDisplayed_SelectionTip_SelectedSection11";
                }
            }
            else
            {
                if (selectedCount == 0)
                {
                    childKey = "DataDisplayed_SelectionTip_NoSelected2";
                }
                else if (selectedCount == 1)
                {
                    childKey = "DataDisplayed_SelectionTip_SelectedSection21";
                }
                else
                {
                    childKey = "DataDisplayed_SelectionTip_SelectedSection22";
                }
            }

            // With nothing selected only the total is formatted in; otherwise both the total and
            // the selected count are, e.g. (5, 3).
            if (selectedCount == 0)
            {
                tipMessage = StringExtension.Format(GetResourceValue(childKey), totalCount);
            }
            else
            {
                tipMessage = StringExtension.Format(GetResourceValue(childKey), totalCount, selectedCount);
            }

            ICommand command = null;
            // Any selection at all shows "unselect all"; only an empty selection offers "select
            // all".
            if (selectedCount == 0)
            {
                buttonText = GetResourceValue("CheckBox_SelectAll");
                command = new DelegateCommand(OnSelectedAll);
            }
            else if (selectedCount < totalCount)
            {
                buttonText = GetResourceValue("CheckBox_UnselectAll");
                command = new DelegateCommand(OnUnSelectedAll);
            }
            else
            {
                buttonText = GetResourceValue("CheckBox_UnselectAll");
                command = new DelegateCommand(OnUnSelectedAll);
            }
            // The clickable text block is a WPF element, so it is built on the UI thread.
            FunctionInvoke.InvokeByMainThread(() =>
            {
                this.SelectionTip = Utilities.WPF.UI.UITool.CreateClickTextBlock(tipMessage, GetBrushValue("Brush_Foreground_Explian"),
                                                            "XXXX", buttonText, command, "StyleFontButton");
            });

            SelectedNormalCount = selectedCount;
            SelectedTotalCount = selectedCount;
        }

        /// <summary>
        /// Unchecks the whole current folder, then refreshes the tip.
        /// </summary>
        private void OnUnSelectedAll()
        {
            CurrentFolder?.SetChecked(false, true, true, false);

            SetSelectionTip();
        }

        /// <summary>
        /// Checks the whole current folder, then refreshes the tip.
        /// </summary>
        private void OnSelectedAll()
        {
            CurrentFolder?.SetChecked(true, true, true, false);
            SetSelectionTip();
        }

        protected override void OnLoadAttachment(DataItemBase data)
        {
            base.OnLoadAttachment(data);
        }

        /// <summary>
        /// Filters the current folder by the search text and shows the result; ignored while
        /// loading or before any folder is shown.
        /// </summary>
        protected override void OnSearchTextChanged()
        {
            if (IsLoadingData == true || currentFolder == null)
            {
                return;
            }

            currentFolder.SearchData(base.SearchText);
            ViewDataAfterLoaded(currentFolder);
        }

        /// <summary>
        /// Returns to the main page while the device is still available, otherwise to the
        /// one-to-many main page; also used when the device disconnects.
        /// </summary>
        public override void OnGoBackEvent()
        {
            if (AndroidDeviceTool.Instance.IsDeviceAvailable(parameter.DeviceNumber))
            {
                RequestNavigate(switchFunctionRegion, NavigationName.MainPage);
            }
            else
            {
                RequestNavigate(switchFunctionRegion, NavigationName.One2MultiMain);
            }
        }
    }

}
