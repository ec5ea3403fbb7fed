/*
 * Abstract WPF view model, built on Prism, that shows data grouped into categories: a tree of
 * categories on the left, and a detail region that shows the items of the selected category.
 * ResetProperty clears the tree, unhooks its events and marks loading. LoadDataFinished then
 * recounts each category, hooks selection and check events again, and selects a category.
 * Selecting a category refills DataItems through filtering and navigates DataDisplayedRegionName
 * to that category's view. Check changes rebuild a clickable selection tip and turn the export
 * commands on or off. Thumbnails load on a background worker that takes batches from a shared
 * stack.
 */
using Module.Base.Model;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.Tool;
using Module.Base.View.CommonControl.DataDisplayed;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Control;
using Project.Enums.Data;
using Service.Export.Model.SocailModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Utilities.Converts;
using Utilities.Extensions;
using Utilities.ThreadOperation;
using Utilities.WPF;
using Utilities.WPF.UI;
using Utilities.WPF.Photo;
using Microsoft.WindowsAPICodePack.Shell;
using Project.Events.FunctionButton;
using System.Windows.Resources;
using Project.Enums;
using Resource.Utilities;
using Utilities.ThreadInvoke;
using Project.AndroidData.Connect;

namespace Module.Base.ViewModel.CommonControl.DataDisplayed
{
    /// <summary>
    /// Subclasses supply the three export handlers and OnNavigatedToNew. OnNavigatedTo is sealed,
    /// so each subclass starts its loading from OnNavigatedToNew.
    /// </summary>
    public abstract class DataDisplayedViewModel : Module.ModuleBase
    {
        /// <summary>
        /// Filled only by SetSelectionTip, and counted across every category rather than just the
        /// selected one. SelectedNormalCount is the checked count minus the summed
        /// GetDeletedCount(true).
        /// </summary>
        protected double SelectedNormalCount { get; set; }
        protected double SelectedDeletedCount { get; set; }
        protected double SelectedTotalCount { get; set; }
        /// <summary>
        /// 显示区域名称，控制右侧信息显示项目
        /// </summary>
        private string dataDisplayedRegionName;
        /// <summary>
        /// Name of the region that OnSelectCategoryChanged navigates into. OnNavigatedTo compares
        /// the region of each navigation with this value to skip reloading.
        /// </summary>
        public string DataDisplayedRegionName
        {
            get { return dataDisplayedRegionName; }
            set { this.SetProperty(ref dataDisplayedRegionName, value); }
        }
        /// <summary>
        /// Item的大小，只控制设置数据部分的大小，左边目录树不改变
        /// </summary>
        private double itemWidth = 110;
        /// <summary>
        /// OnSelectCategoryChanged sets width and height together: 110 for Contact and 120 for
        /// every other category type.
        /// </summary>
        public double ItemWidth { get => itemWidth; set => this.SetProperty(ref itemWidth, value); }
        private double itemHeight = 110;
        public double ItemHeight { get => itemHeight; set => this.SetProperty(ref itemHeight, value); }



        /// <summary>
        /// Tree根节点
        /// </summary>
        private DataCategoryBase categoryRoot;
        /// <summary>
        /// Created in the constructor as a RootNode category. Its CheckChangedEvent pushes the
        /// root's check state down to every child whose checkbox is enabled.
        /// </summary>
        public DataCategoryBase CategoryRoot { get => categoryRoot; set => this.SetProperty(ref categoryRoot, value); }
        private DataCategoryBase selectedCategory;
        /// <summary>
        /// Assigned on the main thread in OnSelectCategoryChanged. OnFilterData, SetDataItems and
        /// GetCurrentDataCount use it without a null check, so they need a category to be selected
        /// already.
        /// </summary>
        public DataCategoryBase SelectedCategory { get => selectedCategory; set => this.SetProperty(ref selectedCategory, value); }
        private DataItemBase selectedItem;
        public DataItemBase SelectedItem { get => selectedItem; set => this.SetProperty(ref selectedItem, value, properchange); }
        private void properchange()
        {

        }
        /// <summary>
        /// Cleared when the category changes and refilled only by SetDataItems, from the Child list
        /// of the selected category.
        /// </summary>
        public ObservableCollection<DataItemBase> DataItems { get; private set; }
        /// <summary>
        /// The top-level categories. Counting, check-all, the selection tip and export gathering
        /// all walk this list.
        /// </summary>
        public ObservableCollection<DataCategoryBase> CategoryItems { get; private set; }
        /// <summary>
        /// Filled by CreateAllToolButtons, which appends, or by SetToolButtonVisibile, which clears
        /// and rebuilds.
        /// </summary>
        public ObservableCollection<ToolButton> ToolButtons { get; private set; }
        /// <summary>
        /// Rebuilt by CreateSelectDeviceList or CreateSelectAllDeviceList each time one of them is
        /// called.
        /// </summary>
        public ObservableCollection<DeviceModel> OtherDeviceList { get; private set; }

        /// <summary>
        /// 导出按钮
        /// </summary>
        private bool isShowToDevice;
        public bool IsShowToDevice { get => isShowToDevice; set => this.SetProperty(ref isShowToDevice, value); }


        private bool isShowToPC = true;
        public bool IsShowToPC { get => isShowToPC; set => this.SetProperty(ref isShowToPC, value); }


        private bool isShowToTrash;
        public bool IsShowToTrash { get => isShowToTrash; set => this.SetProperty(ref isShowToTrash, value); }

        /// <summary>
        /// 控制导出需求
        /// </summary>
        private bool isToDeviceEnabled;
        /// <summary>
        /// SetSelectionTip sets this flag, together with IsToPCEnabled and IsToTrashEnabled, to
        /// true exactly when at least one item is checked. ResetProperty turns the device and PC
        /// flags off.
        /// </summary>
        public bool IsToDeviceEnabled { get => isToDeviceEnabled; set => this.SetProperty(ref isToDeviceEnabled, value); }

        private bool isToPCEnabled;
        public bool IsToPCEnabled { get => isToPCEnabled; set => this.SetProperty(ref isToPCEnabled, value); }


        private bool isToTrashEnabled;
        public bool IsToTrashEnabled { get => isToTrashEnabled; set => this.SetProperty(ref isToTrashEnabled, value); }



        private bool _IsShowImportFromDevice;
        public bool IsShowImportFromDevice { get => _IsShowImportFromDevice; set => this.SetProperty(ref _IsShowImportFromDevice, value); }

        /// <summary>
        /// 控制导入需求
        /// </summary>
        private bool _IsImportFromDeviceEnabled;
        public bool IsImportFromDeviceEnabled { get => _IsImportFromDeviceEnabled; set => this.SetProperty(ref _IsImportFromDeviceEnabled, value); }



        /// <summary>
        /// 是否正在加载数据
        /// </summary>
        private bool isLoadingData;
        /// <summary>
        /// Set true by ResetProperty and false at the end of LoadDataFinished.
        /// OnSelectCategoryChanged also copies it from the category it selects.
        /// </summary>
        public bool IsLoadingData { get => isLoadingData; set => this.SetProperty(ref isLoadingData, value); }

        private bool isHasData = true;
        /// <summary>
        /// True when the selected category has at least one child. OnSelectCategoryChanged and
        /// SetDataItems set it again each time they run.
        /// </summary>
        public bool IsHasData { get => isHasData; set => this.SetProperty(ref isHasData, value); }
        private string loadingTip;
        public string LoadingTip { get => loadingTip; set => this.SetProperty(ref loadingTip, value); }


        /// <summary>
        /// 是否显示添加相册按钮
        /// </summary>
        private bool _IsShowAddAlbumButton;
        public bool IsShowAddAlbumButton { get => _IsShowAddAlbumButton; set => this.SetProperty(ref _IsShowAddAlbumButton, value); }

        private bool _isEditVisibility;

        public bool IsEditVisibility
        {
            get { return _isEditVisibility; }
            set { this.SetProperty(ref _isEditVisibility, value); }
        }

        private TextBlock selectionTip;
        /// <summary>
        /// A TextBlock with a clickable select-all or unselect-all part, built on the main thread
        /// by SetSelectionTipText. It is null when there is nothing to count.
        /// </summary>
        public TextBlock SelectionTip { get => selectionTip; set => this.SetProperty(ref selectionTip, value); }


        private string searchText;
        /// <summary>
        /// Taken from the category's saved SearchText on selection. ResetProperty and OnFilterData
        /// clear it, and the search box handler overwrites it.
        /// </summary>
        public string SearchText { get => searchText; set => this.SetProperty(ref searchText, value); }


        private bool isShowGridView = true;
        public bool IsShowGridView { get => isShowGridView; set => this.SetProperty(ref isShowGridView, value); }

        private bool _showSwitchListViewBtn;
        public bool ShowSwitchListViewBtn { get => _showSwitchListViewBtn; set => this.SetProperty(ref _showSwitchListViewBtn, value); }

        private bool isShowSearch=false;

        /// <summary>
        /// Shown when the selected category has items. It is forced off for ApplicationResources
        /// and MailResources once that category has finished loading.
        /// </summary>
        public bool IsShowSearch
        {
            get { return isShowSearch; }
            set { this.SetProperty(ref isShowSearch, value); }
        }

        private int listDataMode;
        /// <summary>
        /// Every assignment runs OnFilterData, even when the value is unchanged. That clears
        /// SearchText and refills DataItems. OnSearchTextChangedEvent therefore writes the backing
        /// field directly when it needs to reset the mode.
        /// </summary>
        public int ListDataMode
        {
            get { return listDataMode; }
            set
            {
                this.SetProperty(ref listDataMode, value);
                // Runs after SetProperty, so filtering uses the new mode while bindings already
                // show it.
                OnFilterData(value);
            }
        }

        private bool isShowFilterData;

        /// <summary>
        /// Outside the BackupHistory module this is always true for a loaded category. Inside
        /// BackupHistory it follows the category's IsHasDeletedData.
        /// </summary>
        public bool IsShowFilterData
        {
            get { return isShowFilterData; }
            set { this.SetProperty(ref isShowFilterData, value); }
        }

        private double totalCount;
        /// <summary>
        /// TotalCount, NormalCount and DeletedCount describe only the selected category, from
        /// GetCurrentDataCount. The Selected* counts cover checked items in all categories.
        /// </summary>
        public double TotalCount { get => totalCount; set => this.SetProperty(ref totalCount, value); }

        private double normalCount;
        public double NormalCount { get => normalCount; set => this.SetProperty(ref normalCount, value); }
        private double deletedCount;
        public double DeletedCount { get => deletedCount; set => this.SetProperty(ref deletedCount, value); }
        private bool isHasToolButton;
        public bool IsHasToolButton { get => isHasToolButton; set => this.SetProperty(ref isHasToolButton, value); }

        private bool isShowBottomExportPanel = true;
        public bool IsShowBottomExportPanel { get => isShowBottomExportPanel; set => this.SetProperty(ref isShowBottomExportPanel, value); }

        private bool isShowBottomSelectionTip;
        public bool IsShowBottomSelectionTip { get => isShowBottomSelectionTip; set => this.SetProperty(ref isShowBottomSelectionTip, value); }

        private bool isOpenSelectDevicePanel;
        /// <summary>
        /// Opened by the device list builders only when more than one target device is found.
        /// </summary>
        public bool IsOpenSelectDevicePanel { get => isOpenSelectDevicePanel; set => this.SetProperty(ref isOpenSelectDevicePanel, value); }


        private bool isSelectedAlbumHasData = true;
        public bool IsSelectedAlbumHasData { get => isSelectedAlbumHasData; set => this.SetProperty(ref isSelectedAlbumHasData, value); }


        /// <summary>
        /// Holds the ToString of whatever parameter ItemsClickCommand received.
        /// </summary>
        public string ExportType { get; set; }

        public string SecondCategoryName { get; set; }

        #region Command
        /// <summary>
        /// The three export commands are bound in the constructor to the abstract handlers.
        /// </summary>
        public DelegateCommand CommandToPC { get; set; }
        public DelegateCommand CommandToDevice { get; set; }
        public DelegateCommand CommandToTrash { get; set; }
        public DelegateCommand<object> ItemsClickCommand { get; set; }
        public DelegateCommand<object> SearchTextChangedEvent { get; set; }
        public DelegateCommand<object> ScrollChangedEvent { get; set; }
        public DelegateCommand<object> CommandDoubleClick { get; set; }

        #endregion

        /// <summary>
        /// 用来更新对话的可选颜色
        /// </summary>
        public List<string> ColorPreset { get; set; } = new List<string>();

        /// <summary>
        /// Pending thumbnail requests. LoadThumbnail replaces its contents under a lock on this
        /// stack, and the worker pops from it. As a stack, the last item pushed loads first.
        /// </summary>
        ConcurrentStack<DataItemBase> WaitLoadThumbnailList;
        /// <summary>
        /// True while a worker thread runs. It is read and written under the same lock, so at most
        /// one worker drains the stack at a time.
        /// </summary>
        bool isLoadingThumbnial = false;
        /// <summary>
        /// Set when navigating away and cleared when navigating back. The worker checks it between
        /// items and while waiting.
        /// </summary>
        protected bool _isStopLoadThunbnial = false;

        public DataDisplayedViewModel()
        {
            OtherDeviceList = new ObservableCollection<DeviceModel>();
            WaitLoadThumbnailList = new ConcurrentStack<DataItemBase>();
            CategoryRoot = new DataCategoryBase(Project.Enums.Data.DataCategory.RootNode, false, false);
            CategoryItems = new ObservableCollection<DataCategoryBase>();
            DataItems = new ObservableCollection<DataItemBase>();
            ToolButtons = new ObservableCollection<ToolButton>();


            CommandToPC = new DelegateCommand(OnCommandToPC);
            CommandToTrash = new DelegateCommand(OnCommandToTrash);
            CommandToDevice = new DelegateCommand(OnCommandToDevice);
            ItemsClickCommand = new DelegateCommand<object>(OnItemsClickCommand);
            ScrollChangedEvent = new DelegateCommand<object>(OnScrollChangedEvent);
            SearchTextChangedEvent = new DelegateCommand<object>(OnSearchTextChangedEvent);
            // Only the root's check event is hooked here. Category events are hooked later by
            // RegistCategorySelectionChangeEvent.
            CategoryRoot.CheckChangedEvent += CategoryRoot_CheckChangedEvent;
        }

        public abstract void OnCommandToPC();
        public abstract void OnCommandToTrash();
        public abstract void OnCommandToDevice();

        /// <summary>
        /// Adds every button from ToolButtonManager and gives each one a click command. It appends
        /// without clearing, so calling it twice duplicates the buttons.
        /// </summary>
        protected void CreateAllToolButtons()
        {
            IsHasToolButton = true;

            List<ToolButton> list = ToolButtonManager.GetAllButtons();
            foreach (var item in list)
            {
                item.CommandClick = new DelegateCommand<object>(OnToolButtonClick);
            }
            ToolButtons.AddRange(list);
        }
        private void OnToolButtonClick(object obj)
        {
            // The command parameter must be a ToolButton; anything else throws on the cast.
            OnToolButtonClick((ToolButton)obj);
        }
        /// <summary>
        /// Rebuilds ToolButtons on the main thread, keeping only the buttons whose type passes
        /// HasFlag against the mask. HasFlag is true when all bits of the button's type are set in
        /// the mask. For example, with a mask of A|B a button of type A shows and a button of type
        /// C does not; a type of zero always passes. The kept buttons are sorted by Index.
        /// </summary>
        protected void SetToolButtonVisibile(ToolButtonType visibilityButtonType)
        {
            global::Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
            {
                ToolButtons.Clear();
                List<ToolButton> list = new List<ToolButton>();
                foreach (var item in ToolButtonManager.GetAllButtons())
                {
                    // 使用 Flags 属性进行按位判断
                    if (visibilityButtonType.HasFlag(item.ButtonType))
                    {
                        item.CommandClick = new DelegateCommand<object>(OnToolButtonClick);
                        // 如果满足任一条件，则认为该控件应该显示
                        list.Add(item);
                    }
                }
                ToolButtons.AddRange(list.OrderBy(p => p.Index));
            });

        }
        protected void SetToolButtonEnable(ToolButtonType visibilityButtonType)
        {
            // Passes a copy of the current button list, so buttons hidden by SetToolButtonVisibile
            // are not touched.
            ToolButtonManager.SetButtonEnabled(ToolButtons.ToList(), visibilityButtonType);
        }

        /// <summary>
        /// Copies the root's new check state to each child with an enabled checkbox; children
        /// disabled by LoadDataFinished, because they are empty, stay as they are. The tip is then
        /// recounted.
        /// </summary>
        private void CategoryRoot_CheckChangedEvent(SelectionChagedArg obj)
        {
            DataItemBase category = obj.Data as DataItemBase;
            for (int i = 0; i < category.Child.Count; i++)
            {
                if (!category.Child[i].IsCheckEnabled)
                {
                    continue;
                }
                category.Child[i].SetChecked(obj.Data.IsChecked, true, true, false);
            }
            SetSelectionTip();

        }
        public virtual void OnItemsClickCommand(object obj)
        {
            ExportType = obj.ToString();
        }
        public virtual void OnToolButtonClick(ToolButton button)
        {

        }


        /// <summary>
        /// Setting the stop flag makes the thumbnail worker clear its stack and end instead of
        /// loading for a view that is no longer shown.
        /// </summary>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            _isStopLoadThunbnial = true;
            base.OnNavigatedFrom(navigationContext);
        }

        /// <summary>
        /// Clears the stop flag and publishes FunctionButtonEnabledChanged with false before the
        /// base call. A navigation inside the region named by DataDisplayedRegionName returns
        /// there, so OnNavigatedToNew runs only for navigations in other regions.
        /// </summary>
        public sealed override void OnNavigatedTo(NavigationContext navigationContext)
        {
            _isStopLoadThunbnial = false;
            GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(false);
            base.OnNavigatedTo(navigationContext);
            if (navigationContext.NavigationService.Region.Name == dataDisplayedRegionName)
            {
                return;
            }
            OnNavigatedToNew(navigationContext);
        }

        public abstract void OnNavigatedToNew(NavigationContext navigationContext);
        /// <summary>
        /// Unhooks the category events before clearing, so the categories being removed stop
        /// calling back into this view model; LoadDataFinished hooks the new ones. The root's
        /// checkbox is unchecked and disabled until loading finishes.
        /// </summary>
        protected virtual void ResetProperty()
        {
            UnregistCategorySelectionChangeEvent();
            IsLoadingData = true;
            SelectedCategory = null;
            SelectedItem = null;
            SelectionTip = null;
            IsToPCEnabled = false;
            IsToDeviceEnabled = false;
            this.CategoryRoot.IsCheckEnabled = false;
            this.CategoryRoot.IsChecked = false;
            this.CategoryRoot.Child.Clear();
            this.DataItems.Clear();
            this.CategoryItems.Clear();
            this.SearchText = "";
        }

        /// <summary>
        /// Can be called off the UI thread: event hookup, category selection and the tip are sent
        /// to the main thread. Each category's ItemCount is the sum of GetTotalCount over its
        /// children, and its checkbox is enabled only above zero. With counts 3 and 0, the first is
        /// enabled, the second disabled, and the root enabled because one category is.
        /// </summary>
        protected void LoadDataFinished()
        {
            global::Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
            {
                UnregistCategorySelectionChangeEvent();
                RegistCategorySelectionChangeEvent();
            });

            for (int i = 0; i < CategoryItems.Count; i++)
            {
                var category = CategoryItems[i];
                category.ItemCount = 0;
                for (int j = 0; j < category.Child.Count; j++)
                {
                    category.ItemCount += category.Child[j].GetTotalCount();
                }
                category.IsCheckEnabled = category.ItemCount > 0;
                category.IsLoadingData = false;
            }
            CategoryRoot.IsCheckEnabled = CategoryItems.FirstOrDefault(p => p.IsCheckEnabled) != null;

            // A category that is already selected gets OnSelectCategoryChanged run again so its
            // items reflect the new data. Otherwise the first category is marked selected.
            DataCategoryBase selected = CategoryItems.FirstOrDefault(p => p.IsSelected);
            if (selected != null)
            {
                global::Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
                {
                    OnSelectCategoryChanged(selected);
                });
            }
            else if (CategoryItems.Any())
            {
                CategoryItems.First().IsSelected = true;
                IsShowSearch = CategoryItems.First().ItemCount > 0;
            }

            global::Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
            {
                SetSelectionTip();
            });
            
            IsLoadingData = false;
        }

        /// <summary>
        /// Works only for mouse-wheel events raised on a ListView. The virtualizing panel's
        /// Children are just the containers WPF has generated, so only items near the view that
        /// have not loaded or started loading are queued.
        /// </summary>
        private void OnScrollChangedEvent(object obj)
        {
            if (obj is MouseWheelEventArgs args)
            {
                if (args.Source is ListView listView)
                {
                    VirtualizingPanel virtualizingPanel = UITool.FindVisualChild<VirtualizingPanel>(listView);
                    List<DataItemBase> lstLoad = new List<DataItemBase>();
                    if (virtualizingPanel != null)
                    {
                        foreach (var item in virtualizingPanel.Children)
                        {
                            if (item is ListViewItem li)
                            {
                                if (li.DataContext is DataItemBase di && !di.IsLoadingThumbnail && !di.IsThumbnailLoaded)
                                {
                                    lstLoad.Add(di);
                                }
                            }
                        }
                        LoadThumbnail(lstLoad);
                    }
                }
            }
        }

        /// <summary>
        /// An empty list returns at once and leaves the pending stack alone. Otherwise the new
        /// batch replaces every pending request, and a worker starts only when none is running. The
        /// worker keeps popping, hands each item to control, and waits until its tasks finish or
        /// new work arrives.
        /// </summary>
        private void LoadThumbnail(List<DataItemBase> list)
        {
            // An empty batch returns here so that it doesn't wipe requests that are still pending.
            if (list.Count == 0)
            {
                return;
            }
            bool startWorker;
            lock (WaitLoadThumbnailList)
            {
                WaitLoadThumbnailList.Clear();
                list.ForEach(p => WaitLoadThumbnailList.Push(p));
                // Read and set under the lock, together with the worker's exit check, so a batch
                // pushed as the worker finishes is either taken by that worker or starts a new
                // one.
                startWorker = !isLoadingThumbnial;
                isLoadingThumbnial = true;
            }
            if (startWorker)
            {
                FunctionInvoke.InvokeByThread(() =>
                {
                    DataItemBase pop;
                    SemaphoreTool control;
                    // The second argument of SemaphoreTool is 1 for ApplicationResources and
                    // MailResources, 4 for other categories, and 2 with no category selected. It
                    // is chosen once, when the worker starts.
                    if (selectedCategory != null)
                    {
                        switch (selectedCategory.CategoryType)
                        {
                            case Project.Enums.Data.DataCategory.ApplicationResources:
                            case Project.Enums.Data.DataCategory.MailResources:
                                control = new SemaphoreTool(0, 1);
                                break;
                            default:
                                control = new SemaphoreTool(0, 4);
                                break;
                        }
                    }
                    else
                    {
                        control = new SemaphoreTool(0, 2);
                    }
                    while (true)
                    {
                        while (WaitLoadThumbnailList.TryPop(out pop))
                        {
                            // Stopping drops all pending requests; the outer check then ends the
                            // worker.
                            if (_isStopLoadThunbnial)
                            {
                                WaitLoadThumbnailList.Clear();
                                break;
                            }
                            // Items that are already loaded or cannot load are skipped. Marking an
                            // item as loading keeps later scroll or auto-load passes from queuing
                            // it again.
                            if (pop.IsCanLoadThumbnail && !pop.IsThumbnailLoaded)
                            {
                                pop.IsLoadingThumbnail = true;
                                control.InvokeByTask((object pa) =>
                                {
                                    var file = (DataItemBase)pa;
                                    // Checked again inside the task, because the same item can
                                    // appear in more than one batch and may already be loaded by
                                    // the time this runs.
                                    if (!file.IsCanLoadThumbnail || file.IsThumbnailLoaded)
                                    {
                                        return;
                                    }
                                    try
                                    {
                                        // OnLoadAttachment does the real loading. If it throws,
                                        // the item is not marked loaded and can be queued again
                                        // later; IsLoadingThumbnail is cleared in both cases.
                                        OnLoadAttachment(file);
                                        file.IsThumbnailLoaded = true;
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteWarning("load thumbnial exception: " + ex.Message);
                                    }
                                    file.IsLoadingThumbnail = false;
                                }, pop);
                            }
                            
                        }
                        // Polls every 500 ms until all queued tasks finish, a new batch arrives or
                        // navigation away stops the wait. The worker then takes up the new batch, or
                        // ends so that a new worker can start.
                        while (!control.IsAllFinished && !_isStopLoadThunbnial && WaitLoadThumbnailList.IsEmpty)
                        {
                            Thread.Sleep(500);
                        }
                        // The stack is empty or the view was left, so the flag is cleared under
                        // the lock and the thread ends. Otherwise the outer loop pops the new
                        // batch.
                        lock (WaitLoadThumbnailList)
                        {
                            if (WaitLoadThumbnailList.IsEmpty || _isStopLoadThunbnial)
                            {
                                isLoadingThumbnial = false;
                                break;
                            }
                        }
                    }
                }, "LoadThumbnial");
            }

        }
        /// <summary>
        /// Runs on a task started by the thumbnail worker, once per item. The base version does
        /// nothing, and a throw from an override is logged as a warning.
        /// </summary>
        protected virtual void OnLoadAttachment(DataItemBase data)
        {

        }
        /// <summary>
        /// Runs on the main thread and unhooks first, so calling it more than once doesn't attach
        /// the handlers twice and fire them twice.
        /// </summary>
        protected void RegistCategorySelectionChangeEvent()
        {
            global::Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
            {
                UnregistCategorySelectionChangeEvent();
                foreach (var item in CategoryItems)
                {
                    item.SelectionChangedEvent += Category_SelectionChangedEvent;
                    item.RegistCheckChangedEvent();
                    item.RegistCheckedChangedEvent(Item_CheckBoxClickedEvent);
                }
            });

        }
        /// <summary>
        /// Removing a handler that was never attached does nothing, so this is harmless before the
        /// first registration. It runs on the calling thread.
        /// </summary>
        protected void UnregistCategorySelectionChangeEvent()
        {
            foreach (var item in CategoryItems)
            {
                item.SelectionChangedEvent -= Category_SelectionChangedEvent;
                item.UnregistCheckChangedEvent();
                item.UnregistCheckedChangedEvent(Item_CheckBoxClickedEvent);
            }

        }

        /// <summary>
        /// Refreshes the tip on the main thread, then lets subclasses react through
        /// OnChildItemSelectionChanged.
        /// </summary>
        private void Item_CheckBoxClickedEvent(DataItemBase obj)
        {
            global::Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
            {
                SetSelectionTip();
            });
            OnChildItemSelectionChanged();
        }
        protected virtual void OnChildItemSelectionChanged()
        {

        }
        private void Category_SelectionChangedEvent(SelectionChagedArg obj)
        {

            // Categories that were deselected are ignored; only the newly selected one triggers a
            // reload.
            if (!obj.Data.IsSelected)
            {
                return;
            }
            this.OnSelectCategoryChanged(obj.Data as DataCategoryBase);
        }

        /// <summary>
        /// Size and switch-button flags are set on the calling thread; the rest runs on the main
        /// thread. A category that is still loading returns early with filtering hidden, leaving
        /// DataItems and the detail region as they were. ShowSwitchListViewBtn is on for Image and
        /// Contact. It is also on for Document or UserDictionary when the category navigates to
        /// DocumentView or UserDictionary.
        /// </summary>
        protected virtual void OnSelectCategoryChanged(DataCategoryBase category)
        {
            ItemHeight = ItemWidth = category.CategoryType == Project.Enums.Data.DataCategory.Contact ? 110 : 120;
            ShowSwitchListViewBtn = (category.CategoryType == Project.Enums.Data.DataCategory.Image || category.CategoryType == Project.Enums.Data.DataCategory.Contact);
            if (category.CategoryType == Project.Enums.Data.DataCategory.Document || category.CategoryType == Project.Enums.Data.DataCategory.UserDictionary)
            {
                if (category.NavigationName == NavigationName.DocumentView || category.NavigationName == NavigationName.UserDictionary)
                {
                    ShowSwitchListViewBtn = true;
                }
            }

            global::Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
            {
                SelectedCategory = category;
                SearchText = SelectedCategory?.SearchText;
                IsShowSearch = SelectedCategory.ItemCount > 0;

                if(category.IsLoadingData)
                {
                    IsShowFilterData = false;
                    return;
                }
                else
                {
                    switch (category.CategoryType)
                    {
                        case Project.Enums.Data.DataCategory.ApplicationResources:
                        case Project.Enums.Data.DataCategory.MailResources:
                            IsShowSearch = false;
                            break;
                    }
                    IsShowFilterData = SelectedCategory.IsHasDeletedData;
                    if (CurrentModuleName != NavigationName.BackupHistory)
                    {
                        IsShowFilterData = true;
                    }
                }
               

                // Unhooks the items shown until now, then hooks the children of the new category.
                // DataItems stays empty here until the ListDataMode assignment below refills it
                // through OnFilterData and SetDataItems.
                foreach (DataItemBase item in DataItems)
                {
                    item.SelectionChangedEvent -= Item_SelectionChangedEvent;
                }
                DataItems.Clear();
                foreach (DataItemBase item in SelectedCategory.Child)
                {
                    item.SelectionChangedEvent += Item_SelectionChangedEvent;
                }
                IsHasData = SelectedCategory.Child.Count > 0;
                SelectedItem = null;
                // Passes this view model as the RootView parameter, then navigates the detail
                // region to the category's view.
                AddNavigateParameter(NavigationParameter.RootView, this);
                RequestNavigate(DataDisplayedRegionName, category.NavigationName);

                // Restores the category's last list mode. The setter runs OnFilterData, which
                // empties SearchText and refills DataItems.
                ListDataMode = SelectedCategory.LastListMode;
                AutoLoadThumbnial();
                GetCurrentDataCount();
            });

            // Set on the calling thread from the category's flag, separately from the main-thread
            // work above.
            IsLoadingData = category.IsLoadingData;

        }


        /// <summary>
        /// Queues DataFileBase items that are neither loaded nor loading. count is declared inside
        /// the loop, so the cap applies per parent: children are examined while count++ &gt; 30
        /// stays false, which means 31 of them at most. A childless top item starts at zero and is
        /// always examined.
        /// </summary>
        private void AutoLoadThumbnial()
        {
            List<DataItemBase> lstLoad = new List<DataItemBase>();
            foreach (var item in SelectedCategory.Child)
            {
                int count = 0;
                if (item.Child.Count > 0)
                {
                    foreach (var child in item.Child)
                    {
                        if (count++ > 30)
                        {
                            break;
                        }
                        if (child is DataFileBase df && !df.IsLoadingThumbnail && !df.IsThumbnailLoaded)
                        {
                            lstLoad.Add(df);
                        }
                    }
                }
                else
                {
                    if (count++ > 30)
                    {
                        break;
                    }
                    if (item is DataFileBase df && !df.IsLoadingThumbnail && !df.IsThumbnailLoaded)
                    {
                        lstLoad.Add(df);
                    }
                }
            }
            LoadThumbnail(lstLoad);
        }

        /// <summary>
        /// Prefers _cacheChild over Child when it is set. NormalCount is total minus deleted: 10
        /// total with 3 deleted gives 7.
        /// </summary>
        private void GetCurrentDataCount()
        {
            TotalCount = 0;
            NormalCount = 0;
            DeletedCount = 0;
            if (SelectedCategory._cacheChild != null)
            {
                TotalCount += SelectedCategory._cacheChild.Sum((c) => c.GetTotalCount());
                DeletedCount += SelectedCategory._cacheChild.Sum((c) => c.GetDeletedCount(false));
            }
            else
            {
                TotalCount += SelectedCategory.Child.Sum((c) => c.GetTotalCount());
                DeletedCount += SelectedCategory.Child.Sum((c) => c.GetDeletedCount(false));
            }
            NormalCount = TotalCount - DeletedCount;
        }

        /// <summary>
        /// A newly selected item becomes SelectedItem and starts a thumbnail pass. ItemChanged runs
        /// for both selection and deselection.
        /// </summary>
        private void Item_SelectionChangedEvent(SelectionChagedArg obj)
        {
            if (obj.Data.IsSelected)
            {
                SelectedItem = obj.Data as DataItemBase;
                AutoLoadThumbnial();
            }

            ItemChanged(obj.Data as DataItemBase);

        }
        protected virtual void ItemChanged(DataItemBase data)
        {

        }

        /// <summary>
        /// Counts every category. For each one it uses _cacheChild when set, otherwise Child, then
        /// builds the tip with select-all and unselect-all commands. With 5 checked and a summed
        /// GetDeletedCount(true) of 2, SelectedNormalCount is 3 and SelectedTotalCount is 5.
        /// </summary>
        public virtual void SetSelectionTip()
        {
            int totalCount = 0;
            int selectedCount = 0;
            this.SelectedDeletedCount = 0;
            foreach (var category in this.CategoryItems)
            {
                if (category._cacheChild != null)
                {
                    totalCount += category._cacheChild.Sum((c) => c.GetTotalCount());
                    selectedCount += category._cacheChild.Sum((c) => c.GetCheckedCount(false));
                    SelectedDeletedCount += category._cacheChild.Sum((c) => c.GetDeletedCount(true));
                }
                else
                {
                    totalCount += category.Child.Sum((c) => c.GetTotalCount());
                    selectedCount += category.Child.Sum((c) => c.GetCheckedCount(false));
                    SelectedDeletedCount += category.Child.Sum((c) => c.GetDeletedCount(true));
                }
            }
            SetSelectionTipText(totalCount, selectedCount, new DelegateCommand(OnSelectedAll), new DelegateCommand(OnUnSelectedAll));
            IsToDeviceEnabled = selectedCount > 0;
            IsToPCEnabled = selectedCount > 0;
            IsToTrashEnabled = selectedCount > 0;

            SelectedNormalCount = selectedCount - SelectedDeletedCount;
            SelectedTotalCount = selectedCount;
        }
        /// <summary>
        /// A zero total removes the tip. Because zero returns early, the first branch below covers
        /// a total of exactly 1. Example: total 1 with none checked uses NoSelected1, formatted
        /// with the total only. Total 5 with 1 checked uses SelectedSection21, formatted with (5,
        /// 1); 2 or more checked uses SelectedSection22.
        /// </summary>
        protected void SetSelectionTipText(int totalCount, int selectedCount, DelegateCommand selecteAll, DelegateCommand unselectAll)
        {
            if (totalCount == 0)
            {
                SelectionTip = null;
                return;
            }


            var selectTipString = "";
            if (totalCount <= 1)
            {
                if (selectedCount == 0)
                {
                    selectTipString = "DataDisplayed_SelectionTip_NoSelected1";
                }
                else
                {
                    selectTipString = "DataDisplayed_SelectionTip_SelectedSection11";
                }
            }
            else
            {
                if (selectedCount == 0)
                {
                    selectTipString = "DataDisplayed_SelectionTip_NoSelected2";
                }
                else if (selectedCount == 1)
                {
                    selectTipString = "DataDisplayed_SelectionTip_SelectedSection21";
                }
                else
                {
                    selectTipString = "DataDisplayed_SelectionTip_SelectedSection22";
                }
            }

            string tipMessage;
            if (selectedCount == 0)
            {
                tipMessage = GetResourceValue(selectTipString).Format(totalCount);
            }
            else
            {
                tipMessage = GetResourceValue(selectTipString).Format(totalCount, selectedCount);
            }
            string buttonText;
            ICommand command;
            // With nothing checked the button selects all. With some or all checked it unselects
            // all, so both of the remaining branches give the same text and command.
            if (selectedCount == 0)
            {
                buttonText = GetResourceValue("CheckBox_SelectAll");
                command = selecteAll;
            }
            else if (selectedCount < totalCount)
            {
                buttonText = GetResourceValue("CheckBox_UnselectAll");
                command = unselectAll;
            }
            else
            {
                buttonText = GetResourceValue("CheckBox_UnselectAll");
                command = unselectAll;
            }

            // The TextBlock is a UI element, so it is created on the main thread.
            global::Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
            {
                SelectionTip = UITool.CreateClickTextBlock(tipMessage, GetBrushValue("Brush_Foreground_Explian"), "XXXX", buttonText, command, "StyleFontButton", default(Thickness));
            });
        }

        /// <summary>
        /// Checks only categories whose checkbox is enabled, which after LoadDataFinished means
        /// those with items.
        /// </summary>
        public void OnSelectedAll()
        {
            foreach (var category in this.CategoryItems)
            {
                if (category.IsCheckEnabled)
                    category.IsChecked = true;
            }
            this.SetSelectionTip();
        }

        /// <summary>
        /// Unchecks every category, enabled or not, then recounts the tip.
        /// </summary>
        public void OnUnSelectedAll()
        {
            foreach (var category in this.CategoryItems)
            {
                category.IsChecked = false;
            }
            this.SetSelectionTip();
        }

        /// <summary>
        /// Acts only on TextChanged events that come from a TextBox. Items are deselected, the list
        /// mode goes back to 0, and the category is made to show all data before searching.
        /// </summary>
        private void OnSearchTextChangedEvent(object obj)
        {
            if (obj is TextChangedEventArgs args)
            {
                if (args.OriginalSource is TextBox textBox)
                {
                    DataItems.ToList().ForEach(p => p.IsSelected = false);
                    SearchText = textBox.Text;
                    // Writes the field and raises the change by hand, because the ListDataMode
                    // setter would run OnFilterData and clear the text just taken from the box.
                    listDataMode = 0;
                    base.RaisePropertyChanged("ListDataMode");
                    SelectedCategory?.ShowAllData();
                    OnSearchTextChanged();
                }
            }

        }
        protected virtual void OnSearchTextChanged()
        {
            // When no category is selected, or the selected one is still loading, nothing happens:
            // the null case falls through to true.
            if (SelectedCategory?.IsLoadingData ?? true)
            {
                return;
            }
            SelectedCategory.SearchData(SearchText);
            SetDataItems();

        }
        /// <summary>
        /// Clears the search, filters the selected category by mode and refills DataItems. It reads
        /// the backing field, so a category must be selected.
        /// </summary>
        protected virtual void OnFilterData(int mode)
        {
            SearchText = "";
            selectedCategory.FilterData(mode);
            SetDataItems();
        }

        /// <summary>
        /// When the ConfirmSaveToTrash setting is true, no dialog opens and the method returns
        /// true. Otherwise it returns whatever OpenDialogWindow returns for ExportFomatView.
        /// </summary>
        protected bool OpenSettingWindow()
        {
            bool isCancel = true;
            if (!global::Utilities.Config.ConfigTool.Instance.GetValueOfSecondNode<bool>(global::Utilities.Config.CRootKey.AppBase, global::Utilities.Config.CSecondNodeKey.ConfirmSaveToTrash))
            {
                isCancel = OpenDialogWindow(DialogWindowName.ExportFomatView, "", true);
            }
            return isCancel;
        }



        /// <summary>
        /// Refills from the selected category. It keeps the first item that is already selected, or
        /// selects the first item. If that item has children and none of them is selected, the
        /// first child is selected too. Then ItemChanged runs, IsHasData is updated and
        /// DataItemsChangedEvent is raised.
        /// </summary>
        private void SetDataItems()
        {
            DataItems.Clear();
            DataItems.AddRange(selectedCategory.Child);
            SelectedItem = DataItems.FirstOrDefault(p => p.IsSelected);
            if (SelectedItem == null && DataItems.Any())
            {
                SelectedItem = DataItems.First();
                SelectedItem.IsSelected = true;
            }

            if (selectedItem?.Child.Any() == true)
            {
                if (selectedItem.Child.Count(p => p.IsSelected) == 0)
                {
                    selectedItem.Child.First().IsSelected = true;
                }
            }

            if (SelectedItem != null)
            {
                ItemChanged(SelectedItem);
            }
            IsHasData = selectedCategory.Child.Count > 0;
            OnDataItemsChanged();

        }

        /// <summary>
        /// Raised after every DataItems refill done by SetDataItems.
        /// </summary>
        public event Action DataItemsChangedEvent;
        protected void OnDataItemsChanged()
        {
            DataItemsChangedEvent?.Invoke();
        }


        /// <summary>
        /// Concatenates the checked items of every category in CategoryItems order, as gathered by
        /// GetSignleSelectData.
        /// </summary>
        protected virtual List<DataItemBase> GetSelectData(bool IsAttact = false)
        {
            List<DataItemBase> list = new List<DataItemBase>();
            foreach (DataCategoryBase dataCategory in this.CategoryItems)
            {
                list.AddRange(GetSignleSelectData(dataCategory));
            }

            return list;
        }

        /// <summary>
        /// 获取单个分类的全选数据
        /// </summary>
        /// <param name="dataItemBase"></param>
        /// <returns></returns>
        protected List<DataItemBase> GetSignleSelectData(DataItemBase dataItemBase)
        {
            // All three case groups collect the same way, through GetChild. An ItemType not listed
            // returns an empty list.
            List<DataItemBase> list = new List<DataItemBase>();
            switch (dataItemBase.ItemType)
            {
                case Project.Enums.Data.DataCategory.Image:
                case Project.Enums.Data.DataCategory.Video:
                case Project.Enums.Data.DataCategory.Contact:
                case Project.Enums.Data.DataCategory.Document:
                case Project.Enums.Data.DataCategory.Message_SMS:
                case Project.Enums.Data.DataCategory.CallLog:
                case Project.Enums.Data.DataCategory.WhatsApp_Message:
                case Project.Enums.Data.DataCategory.UserDictionary:
                case Project.Enums.Data.DataCategory.WeChat_Message:
                case Project.Enums.Data.DataCategory.WhatsApp_Contact:
                case Project.Enums.Data.DataCategory.WhatsApp_Call:
                case Project.Enums.Data.DataCategory.BookMark:
                case Project.Enums.Data.DataCategory.Voicemail:
                case Project.Enums.Data.DataCategory.LocalPhoto:
                case Project.Enums.Data.DataCategory.Photo:
                case Project.Enums.Data.DataCategory.Messages:
                case Project.Enums.Data.DataCategory.Music:
                case Project.Enums.Data.DataCategory.SMS:
                case Project.Enums.Data.DataCategory.Call_Log:
                case Project.Enums.Data.DataCategory.Calendar:
                case Project.Enums.Data.DataCategory.Books:
                case Project.Enums.Data.DataCategory.App:
                case Project.Enums.Data.DataCategory.Media:
                case Project.Enums.Data.DataCategory.Chat:
                    list.AddRange(GetChild(dataItemBase));
                    break;
                    
                case Project.Enums.Data.DataCategory.Audio:
                case Project.Enums.Data.DataCategory.Ringtones:
                    list.AddRange(GetChild(dataItemBase));
                    break;
                case Project.Enums.Data.DataCategory.Message_MMS:
                case Project.Enums.Data.DataCategory.MailResources:
                case Project.Enums.Data.DataCategory.Account:
                    list.AddRange(GetChild(dataItemBase));
                    break;
            }
            return list;
        }

        /// <summary>
        /// Looks one level down only: it returns the direct children whose IsChecked equals true.
        /// </summary>
        private List<DataItemBase> GetsingleChild(DataItemBase dataItemBase)
        {
            List<DataItemBase> list = new List<DataItemBase>();
            foreach (var child in dataItemBase.Child)
            {
                if (child.IsChecked == true)
                {
                    list.Add(child);
                }
            }
            return list;
        }
        /// <summary>
        /// Goes two levels down. A child with children gives its checked grandchildren, but not
        /// itself. A leaf child is added when checked. Example: an album with 3 photos, 2 checked,
        /// plus a checked leaf file returns those 2 photos and the file.
        /// </summary>
        private List<DataItemBase> GetChild(DataItemBase dataItemBase)
        {
            List<DataItemBase> list = new List<DataItemBase>();
            foreach (var child in dataItemBase.Child)
            {
                if (!list.Contains(child))
                {
                    if (child.Child.Count > 0)
                    {
                        foreach (var item in child.Child)
                        {
                            if (item.IsChecked == true)
                            {
                                list.Add(item);
                            }
                        }
                    }
                    else
                    {
                        if (child.IsChecked == true)
                        {

                            list.Add(child);
                        }

                    }

                }
            }
            return list;
        }

        /// <summary>
        /// Like GetChild, but leaf children are ignored, so only checked grandchildren are
        /// returned.
        /// </summary>
        private List<DataItemBase> GetChild_Child(DataItemBase dataItemBase)
        {
            List<DataItemBase> list = new List<DataItemBase>();
            foreach (var child in dataItemBase.Child)
            {
                if (!list.Contains(child) && child.Child.Count > 0)
                {
                    foreach (var item in child.Child)
                    {
                        if (item.IsChecked == true)
                        {
                            list.Add(item);
                        }
                    }

                }
            }
            return list;
        }
        /// <summary>
        /// 获取用于上传的被选择的DataCategory标识字符串
        /// </summary>
        /// <returns></returns>
        protected string GetTrackingOfSelectCategory()
        {
            // Joins the CategoryType names of the checked categories with commas. A comma is added
            // after an entry unless it is the last index in CategoryItems. Example: Image checked,
            // Video unchecked, Audio checked gives "Image,Audio".
            StringBuilder strB = new StringBuilder();
            for (int i = 0; i < CategoryItems.Count; i++)
            {
                if (CategoryItems[i].IsChecked == false)
                {
                    continue;
                }
                strB.Append(string.Format("{0}", CategoryItems[i].CategoryType));
                if (i < CategoryItems.Count - 1)
                {
                    strB.Append(",");
                }
            }
            return strB.ToString();
        }
        /// <summary>
        /// Lists connected Android devices, leaving out those IsCurrectDevice reports. No device
        /// returns false. With one device, OnClickDevice is called directly and no panel opens;
        /// with more, the selection panel opens.
        /// </summary>
        protected bool CreateSelectDeviceList()
        {
            OtherDeviceList.Clear();
            foreach (var item in Service.Android.Connection.AndroidConnect.Instance.GetAllDevices())
            {
                if (IsCurrectDevice(item.SerialNumber))
                {
                    continue;
                }
                var deviceModel = new DeviceModel()
                {
                    DeviceName = item.DeviceInfo.deviceName,
                    SerialNumber = item.SerialNumber
                };
                deviceModel.ClickEvent = OnClickDevice;
                OtherDeviceList.Add(deviceModel);
            }
            if (OtherDeviceList.Count == 0)
            {
                return false;
            }
            else if (OtherDeviceList.Count == 1)
            {
                OnClickDevice(OtherDeviceList.First());
            }
            else
            {
                IsOpenSelectDevicePanel = true;
            }

            return true;
        }
        /// <summary>
        /// Same as CreateSelectDeviceList, but no device is left out.
        /// </summary>
        protected bool CreateSelectAllDeviceList()
        {
            OtherDeviceList.Clear();
            foreach (var item in Service.Android.Connection.AndroidConnect.Instance.GetAllDevices())
            {
                var deviceModel = new DeviceModel()
                {
                    DeviceName = item.DeviceInfo.deviceName,
                    SerialNumber = item.SerialNumber
                };
                deviceModel.ClickEvent = OnClickDevice;
                OtherDeviceList.Add(deviceModel);
            }
            if (OtherDeviceList.Count == 0)
            {
                return false;
            }
            else if (OtherDeviceList.Count == 1)
            {
                OnClickDevice(OtherDeviceList.First());
            }
            else
            {
                IsOpenSelectDevicePanel = true;
            }

            return true;
        }

        protected virtual void OnClickDevice(DeviceModel device)
        {

        }

        /// <summary>
        /// The base version returns false, so CreateSelectDeviceList leaves out nothing unless this
        /// is overridden.
        /// </summary>
        protected virtual bool IsCurrectDevice(string deviceNumber)
        {
            return false;
        }

        /// <summary>
        /// Gives each sender one brush, cached in the caller's dictionary. A sender seen for the
        /// first time takes the next preset color, which is then removed from ColorPreset; once the
        /// presets run out, colors are random. With presets [a, b] and senders X, Y, X, Z, they get
        /// a, b, a again, then a random color. An empty sender name leaves the chat untouched.
        /// </summary>
        public void SetMessageAccountColor(DataChat chat,Dictionary<string, Brush> colors)
        {
            if (string.IsNullOrEmpty(chat.FromAccountName))
            {
                return;
            }
            if (!colors.ContainsKey(chat.FromAccountName))
            {
                Color color = Colors.Orange;
                if (this.ColorPreset.Count > 0)
                {
                    color = ConvertColor.HexToColor(this.ColorPreset.FirstOrDefault());
                    this.ColorPreset.RemoveAt(0);
                }
                else
                {
                    color = ConvertColor.CreateRandomColor();
                }
                colors[chat.FromAccountName] = new SolidColorBrush(color);
            }
            chat.FromAccounColor = colors[chat.FromAccountName];
        }

        /// <summary>
        /// Returns the null-photo placeholder when the attachment file doesn't exist. For
        /// media-like message types it builds a shell thumbnail on the main thread, and falls back
        /// to the placeholder when that gives null.
        /// </summary>
        protected ImageSource CreateMediaView(SocialMsgModel social)
        {
            BitmapImage img = new BitmapImage();
            ImageSource imageSource = Resource.Utilities.ResourceManager.GetImageSourceValue("SVG_WhatsApp_NullPhoto");
            if (!File.Exists(social.AttachUri))
            {
                return imageSource;
            }

            switch (social.MsgType)
            {
                case MsgTypeEnum.Image:
                case MsgTypeEnum.Missed:
                case MsgTypeEnum.Video:
                case MsgTypeEnum.Call:
                case MsgTypeEnum.Sticker:
                case MsgTypeEnum.Rejected:
                case MsgTypeEnum.Animation:
                    global::Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
                    {
                        img = GetThumbnail(social.AttachUri);
                    });
                    break;

                default: break;
            }

            return  img == null? imageSource: img;
        }

        /// <summary>
        /// Gets the large thumbnail from the Windows Shell and encodes it to PNG in memory, so it
        /// can be returned as a BitmapImage. Any failure returns null, as does a missing or empty
        /// path.
        /// </summary>
        protected BitmapImage GetThumbnail(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return null;
            }
            try
            {
                BitmapSource shellThumb = ShellFile.FromFilePath(filePath).Thumbnail.LargeBitmapSource;
                BitmapImage bi = new BitmapImage();
                PngBitmapEncoder enc = new PngBitmapEncoder();
                MemoryStream ms = new MemoryStream();
                enc.Frames.Add(BitmapFrame.Create(shellThumb));
                enc.Save(ms);
                // Rewinds the stream after encoding, so BitmapImage decodes from the start of the
                // PNG data.
                ms.Position = 0;
                bi.BeginInit();
                bi.StreamSource = ms;
                bi.EndInit();
                return bi;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Text-like types show MsgText; media and similar types show a localized label, and Link
        /// shows its URL when present. Types not listed give an empty string. In a group chat,
        /// received messages get the sender in front, for example "Name : " followed by the photo
        /// label.
        /// </summary>
        protected string CreateChatDes(bool IsGroup, SocialMsgModel Message)
        {
            string str = "";
            switch (Message.MsgType)
            {
                case MsgTypeEnum.Text:
                case MsgTypeEnum.Missed:
                case MsgTypeEnum.Call:
                case MsgTypeEnum.Rejected:
                case MsgTypeEnum.AppShare:
                    str = Message.MsgText;
                    break;
                case MsgTypeEnum.Image:
                case MsgTypeEnum.Sticker:
                    str = GetResourceValue("WhatsApp_MessageType_Photo");
                    break;
                case MsgTypeEnum.Video:
                case MsgTypeEnum.Animation:
                    str = GetResourceValue("WhatsApp_MessageType_Video");
                    break;
                case MsgTypeEnum.Audio:
                    str = GetResourceValue("WhatsApp_MessageType_Audio");
                    break;
                case MsgTypeEnum.Voice:
                    str = GetResourceValue("WhatsApp_MessageType_AudioMessage");
                    break;
                case MsgTypeEnum.Location:
                case MsgTypeEnum.Map:
                    str = GetResourceValue("WhatsApp_MessageType_Location");
                    break;
                case MsgTypeEnum.Contact:
                case MsgTypeEnum.GoogleMap:
                    str = GetResourceValue("WhatsApp_MessageType_Contact");
                    break;
                case MsgTypeEnum.File:
                    str = GetResourceValue("WhatsApp_MessageType_File");
                    break;
                case MsgTypeEnum.Link:
                    if (Message.Link != null)
                        str = Message.Link.Url;
                    break;
            }
            if (IsGroup && !Message.IsSend)
            {
                return Message.FromAccountName + " : " + str;
            }
            else
            {
                return str;
            }
        }





        /// <summary>
        /// Picks the image on the main thread. Media types get a shell thumbnail of AttacmentUrl.
        /// Location, Map and Link decode IMGBytes with 100, and Voice with 48. Img is set only when
        /// an image results, so an earlier image is kept otherwise.
        /// </summary>
        public void LoadAttachment(DataChat chat)
        {
            ImageSource image = null;
            global::Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
            {
                switch (chat.MsgType)
                {
                    case MsgTypeEnum.Image:
                    case MsgTypeEnum.Missed:
                    case MsgTypeEnum.Video:
                    case MsgTypeEnum.Call:
                    case MsgTypeEnum.Sticker:
                    case MsgTypeEnum.Rejected:
                    case MsgTypeEnum.Animation:
                        image = GetThumbnail(chat.AttacmentUrl);
                        break;
                    case MsgTypeEnum.Location:
                    case MsgTypeEnum.Map:
                    case MsgTypeEnum.Link:
                        image = ImageHelper.GetBitMapSource(chat.IMGBytes, 100);
                        break;
                    case MsgTypeEnum.Voice:
                        image = ImageHelper.GetBitMapSource(chat.IMGBytes, 48);
                        break;
                }
                if (image != null)
                {
                    chat.Img = image;
                }
            });
        }
    }
}
