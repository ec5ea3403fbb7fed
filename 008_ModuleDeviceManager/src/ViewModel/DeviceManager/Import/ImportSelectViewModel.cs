/*
 * A Prism view model for a page that imports files from the PC to an Android device. Paths arrive
 * from the navigation parameter, from a file dialog or from a drag-drop. Folders are expanded, the
 * files are grouped by extension into DataCategory buckets off the UI thread, and the results are
 * merged into ImportItems on the main thread as category and file rows that can be checked. The
 * isLoading flag keeps a second analysis from starting while one is running. OnNext writes the
 * checked paths into the shared DeviceManagerModuleParameter and navigates to the transfer page.
 * OnNavigatedTo subscribes to device disconnects and OnNavigatedFrom unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Core.Tracing.Enum;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.Tool;
using Module.Base.ViewModel.Module;
using Module.DeviceManager.Model;
using Project.AndroidData.Connect;
using Project.Enums.Data;
using Project.Enums.Control;
using Service.Android.Connection;
using Service.Android.Device;
using Service.DllResSvrLibrary;
using Service.Export.ExportService.Android;
using Utilities.AppTool;
using TransmissionType = Utilities.AppTool.TransmissionType;
using Utilities.CorrectString;
using Utilities.Extensions;
using Utilities.FileFolderDialog;
using Utilities.ThreadInvoke;
using Utilities.UnitConversion;
using Utilities.WPF.UI;
using Prism.Commands;
using Prism.Regions;

namespace Module.DeviceManager.ViewModel.DeviceManager.Import
{
    internal class ImportSelectViewModel : ModuleBase
    {
        /// <summary>
        /// Set from ModuleParameter in OnNavigatedTo; the disconnect handler, OnNext and
        /// OnGoBackEvent read it, so it is null until the page has been navigated to.
        /// </summary>
        DeviceManagerModuleParameter _parameter;

        /// <summary>
        /// 是否拖拽中
        /// </summary>
        bool isDraging;
        public bool IsDraging
        {
            get { return isDraging; }
            set { SetProperty(ref isDraging, value); }
        }

        /// <summary>
        /// 拖拽是否可用
        /// </summary>
        bool isDragAvailable;
        public bool IsDragAvailable
        {
            get { return isDragAvailable; }
            set { SetProperty(ref isDragAvailable, value); }
        }

        /// <summary>
        /// 导入选择集合
        /// </summary>
        public ObservableCollection<ImportItemCategory> ImportItems { get; private set; }

        /// <summary>
        /// 添加更多文件
        /// </summary>
        public DelegateCommand CommandAddMore { get; private set; }

        /// <summary>
        /// 拖拽进入
        /// </summary>
        public DelegateCommand<object> CommandOnDragEnter { get; private set; }

        /// <summary>
        /// 拖拽离开
        /// </summary>
        public DelegateCommand CommandOnDragLeave { get; private set; }

        /// <summary>
        /// 拖拽放下
        /// </summary>
        public DelegateCommand<object> CommandOnDrop { get; private set; }

        /// <summary>
        /// 选择提示
        /// </summary>
        object selectionTip;
        public object SelectionTip
        {
            get { return selectionTip; }
            set { SetProperty(ref selectionTip, value); }
        }

        /// <summary>
        /// 无数据提示
        /// </summary>
        object noDataTip;
        public object NoDataTip
        {
            get { return noDataTip; }
            set { SetProperty(ref noDataTip, value); }
        }

        /// <summary>
        /// 是否有数据
        /// </summary>
        bool isHasData;
        public bool IsHasData
        {
            get { return isHasData; }
            set { SetProperty(ref isHasData, value); }
        }

        /// <summary>
        /// 全选isChecked状态
        /// </summary>
        bool? isAllChecked;
        /// <summary>
        /// Three-state value for the "select all" box: true when every category is fully checked,
        /// false when none is, and null for a mixed or partial state (see OnCheckChanged).
        /// </summary>
        public bool? IsAllChecked
        {
            get { return isAllChecked; }
            set { SetProperty(ref isAllChecked, value); }
        }

        /// <summary>
        /// 下一步按钮是否可用
        /// </summary>
        bool isNextButtonEnabled;
        public bool IsNextButtonEnabled
        {
            get { return isNextButtonEnabled; }
            set { SetProperty(ref isNextButtonEnabled, value); }
        }

        /// <summary>
        /// 是否正在分析文件
        /// </summary>
        bool isLoading;
        /// <summary>
        /// True while AnalysisFilesEntry is working; OnAddFile and AnalysisFilesEntry both return
        /// early while it is set.
        /// </summary>
        public bool IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }


        /// <summary>
        /// 全选
        /// </summary>
        public DelegateCommand CommandOnCheckAll { get; private set; }

        /// <summary>
        /// 下一步
        /// </summary>
        public DelegateCommand CommandNext { get; private set; }

        public ImportSelectViewModel()
        {
            ImportItems = new ObservableCollection<ImportItemCategory>();
            CommandAddMore = new DelegateCommand(OnAddFile);
            CommandOnDragEnter = new DelegateCommand<object>(OnDragEnter);
            CommandOnDragLeave = new DelegateCommand(OnDragLeave);
            CommandOnDrop = new DelegateCommand<object>(OnDrop);
            CommandOnCheckAll = new DelegateCommand(OnCheckAll);
            CommandNext = new DelegateCommand(OnNext);
        }

        /// <summary>
        /// Detaches the disconnect handler so a page that is no longer shown stops reacting to
        /// device events.
        /// </summary>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);

            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The result records are cleared before the base navigation runs, so each visit starts
            // a new import.
            ResultDataManager.ClearRecord();

            base.OnNavigatedTo(navigationContext);

            AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;
            _parameter = (DeviceManagerModuleParameter)ModuleParameter;

            string noData = GetResourceValue("DM_Import_Main_NoData");
            // The no-data hint has a clickable part that opens the same file dialog as
            // CommandAddMore.
            NoDataTip = UITool.CreateClickTextBlock(noData, GetBrushValue("Brush_Foreground_Explian"), "XXXX",
                GetResourceValue("DM_Import_Main_NoData_Click"), new DelegateCommand(OnAddFile), "StyleFontButton");
            // The list and flags are reset on each visit, so items from an earlier visit never
            // carry over before the parameter's files are analysed again.
            ImportItems.Clear();
            IsHasData = false;
            IsAllChecked = false;
            IsNextButtonEnabled = false;

            AnalysisFilesEntry(_parameter.SelectedImportFiles);
        }

        private void Instance_DeviceDisconnectedEvent(AdbDevice obj)
        {
            // The comparison ignores case; a null DeviceNumber gives null, which is not equal to
            // true, so nothing happens in that case.
            if (_parameter.DeviceNumber?.Equals(obj.SerialNumber, StringComparison.InvariantCultureIgnoreCase) == true)
            {
                OnGoBackEvent();
            }
        }

        private void OnAddFile()
        {
            // Ignores the button while an analysis is running, so the dialog cannot start an
            // overlapping analysis.
            if (isLoading)
            {
                return;
            }

            // Builds an open-file filter whose entries are separated by '|'; the first entry is
            // all files, followed by one entry per category, each made of a localized label and
            // the pattern text from GetSelectFileFilter.
            StringBuilder filter = new StringBuilder();
            filter.Append(GetResourceValue("Data_Category_AllFiles"));
            filter.Append("(*.*)|*.*");
            filter.Append("|");
            //zip，apk，photo
            filter.Append(GetResourceValue("Data_Category_Zip"));
            filter.Append(ExportToDeviceService.GetSelectFileFilter(DataCategory.Zip));
            filter.Append("|");
            filter.Append(GetResourceValue("Data_Category_Apk"));
            filter.Append(ExportToDeviceService.GetSelectFileFilter(DataCategory.Apk));
            filter.Append("|");
            filter.Append(GetResourceValue("Data_Category_Photo"));
            filter.Append(ExportToDeviceService.GetSelectFileFilter(DataCategory.Photos));
            filter.Append("|");
            filter.Append(GetResourceValue("Data_Category_Media"));
            filter.Append(ExportToDeviceService.GetSelectFileFilter(DataCategory.Media));
            filter.Append("|");
            filter.Append(GetResourceValue("Data_Category_Video"));
            filter.Append(ExportToDeviceService.GetSelectFileFilter(DataCategory.Video));
            filter.Append("|");
            filter.Append(GetResourceValue("Data_Category_Document"));
            filter.Append(ExportToDeviceService.GetSelectFileFilter(DataCategory.Document));
            List<string> pathList = ChooseDialogTool.OpenSelectFileDialog(filter.ToString(), true);

            // A cancelled dialog gives a null or empty list, which AnalysisFilesEntry ignores.
            AnalysisFilesEntry(pathList);
        }

        private void OnDragEnter(object obj)
        {
            DragEventArgs a = obj as DragEventArgs;
            // The drop area is only marked usable when the dragged data carries file paths (the
            // FileDrop format).
            IsDragAvailable = a.Data.GetDataPresent(DataFormats.FileDrop);
            IsDraging = true;
        }

        private void OnDragLeave()
        {
            IsDraging = false;
        }

        private void OnDrop(object obj)
        {
            DragEventArgs dge = obj as DragEventArgs;
            // When the drop does not hold a string array, nothing is analysed, but the dragging
            // state is still cleared and the event is marked handled.
            string[] files = dge.Data.GetData(DataFormats.FileDrop) as string[];
            if (files != null)
            {
                AnalysisFilesEntry(files.ToList());
            }

            IsDraging = false;
            dge.Handled = true;
        }

        //分析选择的文件
        private void AnalysisFilesEntry(List<string> paths)
        {
            // Null or empty input, or a call during a running analysis, returns without changing
            // any state, so the Next button keeps its current value.
            if (paths == null || paths.Count == 0 || isLoading)
            {
                return;
            }

            IsLoading = true;
            IsNextButtonEnabled = false;

            // The work runs through InvokeByThread under the name "ImportAnalysis"; the error
            // callback logs the failure and the final callback clears the loading flag.
            FunctionInvoke.InvokeByThread(() =>
            {
                List<string> files = new List<string>();
                foreach (string path in paths)
                {
                    // Folders are expanded recursively, so dropping one folder adds every file
                    // under it; other paths are kept as given.
                    if (Directory.Exists(path))
                    {
                        files.AddRange(Directory.GetFiles(path, "*", SearchOption.AllDirectories));
                    }
                    else
                    {
                        files.Add(path);
                    }
                }

                List<SelectedFileMode> fileModes = new List<SelectedFileMode>();
                foreach (string file in files)
                {
                    fileModes.Add(new SelectedFileMode(file));
                }

                // Grouping uses the upper-cased extension from SelectedFileMode, so "a.jpg" and
                // "b.JPG" fall into the same group.
                var digs = fileModes.GroupBy(p => p.FileExtension).ToDictionary(p => p.Key);
                List<FileCategory> categories = new List<FileCategory>();
                foreach (KeyValuePair<string, IGrouping<string, SelectedFileMode>> pair in digs)
                {
                    // Extensions that ExportToDeviceService cannot map to a category are dropped
                    // silently.
                    DataCategory type = ExportToDeviceService.GetFileType(pair.Key);
                    if (type == DataCategory.Unknown)
                    {
                        continue;
                    }

                    foreach (SelectedFileMode file in pair.Value)
                    {
                        // Several extensions can map to the same DataCategory; they share one
                        // FileCategory, which is created when the first of them is met.
                        FileCategory category = categories.FirstOrDefault(p => p.Category == type);
                        if (category == null)
                        {
                            category = new FileCategory(type);
                            categories.Add(category);
                        }

                        category.Files.Add(file);
                    }
                }

                // The grouped result is merged into the UI collection by AnalysisFiles, which is
                // still called from this worker delegate.
                AnalysisFiles(categories);
            },
            "ImportAnalysis",
            error =>
            {
                WriteWarning($"analysis import file failed: {error}");
            },
            final =>
            {
                IsLoading = false;
                // This runs after both success and failure, so the page never stays stuck in the
                // loading state.
                IsNextButtonEnabled = true;
            });
        }

        /// <summary>
        /// Merges new results into the existing ImportItems instead of replacing them. Existing
        /// categories are reused, and a file whose path is already listed (ignoring case) is
        /// skipped, so adding the same file twice leaves one row.
        /// </summary>
        private void AnalysisFiles(List<FileCategory> categories)
        {
            foreach (FileCategory category in categories)
            {
                ImportItemCategory itemCategory = null;
                // The collection is bound to the UI, so the lookup and any insert run on the main
                // thread; the loop below reads itemCategory straight after, so it depends on this
                // call having finished.
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    itemCategory = ImportItems.FirstOrDefault(p => p.CategoryType == category.Category);
                    if (itemCategory == null)
                    {
                        itemCategory = new ImportItemCategory(category.Category);
                        itemCategory.CommandDelete = new DelegateCommand<object>(OnDeleteImportCategory);
                        itemCategory.CommandView = new DelegateCommand<object>(OnViewImportCategoryFiles);
                        ImportItems.Add(itemCategory);
                    }
                });

                foreach (SelectedFileMode file in category.Files)
                {
                    // The row shows the file's creation date as MM-dd-yyyy, together with its byte
                    // length and name.
                    FileInfo fInfo = new FileInfo(file.FilePath);
                    // Each child's OriginalData holds the SelectedFileMode it was built from, and
                    // this check compares its path with the incoming path.
                    if (itemCategory.Child.FirstOrDefault(p => ((SelectedFileMode)((ImportItemFile)p).OriginalData).FilePath.Equals(file.FilePath, StringComparison.OrdinalIgnoreCase)) == null)
                    {
                        // New rows start checked, so freshly added files are selected by default.
                        ImportItemFile itemFile = new ImportItemFile()
                        {
                            Parent = itemCategory,
                            CreateTime = fInfo.CreationTime,
                            CreateTimeString = fInfo.CreationTime.ToString("MM-dd-yyyy"),
                            FileSize = fInfo.Length,
                            FileName = fInfo.Name,
                            FileExtensions = fInfo.Extension,
                            OriginalData = file,
                            CommandDelete = new DelegateCommand<object>(OnDeleteImportFile),
                            IsChecked = true
                        };
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            itemCategory.Child.Add(itemFile);
                        });
                    }
                }

                // Removing the handler before adding it means a category reused across several
                // analyses has OnCheckChanged attached only once.
                itemCategory?.UnregistCheckedChangedEvent(OnCheckChanged);
                itemCategory?.RegistCheckedChangedEvent(OnCheckChanged);
            }

            // Totals are recomputed for every category, not only the ones touched by this
            // analysis, because new children may have joined existing categories.
            FunctionInvoke.InvokeByMainThread(() =>
            {
                foreach (ImportItemCategory category in ImportItems)
                {
                    category.ItemCount = category.Child.Count;
                    // The plural text is used only for counts above one; counts of 0 and 1 both
                    // use the singular resource.
                    string tipCount = GetResourceValue(category.ItemCount > 1 ? "DM_Import_Main_CountItems" : "DM_Import_Main_CountItem");
                    category.CountString = UITool.CreateColorTextBlock(tipCount, GetBrushValue("Brush_Foreground_Normal"),
                        GetBrushValue("Brush_Foreground_HightLight"), "XXXX", category.ItemCount.ToString());
                    long size = category.Child.Sum(p => ((ImportItemFile)p).FileSize);
                    category.SizeString = UnitTool.GetFileSizeString(size, 2);
                    category.RegistCheckChangedEvent();
                    // The category's own check state is derived from its children; when it ends up
                    // fully checked, the check is pushed down to all of them.
                    category.CheckStatusOfIsChecked();
                    if (category.IsChecked == true)
                    {
                        category.SetChildCheck(true);
                    }
                }

                IsHasData = ImportItems.Count > 0;
                // Called with null to refresh the select-all state, the selection tip and the Next
                // button after the merge.
                OnCheckChanged(null);
            });
        }

        //选中的数量改变了
        private void OnCheckChanged(DataItemBase obj)
        {
            // Example: with category states true, false, true, emptyCount is 0 and hasCheckCount
            // is 2, which is less than 3, so the result is null. All false gives false. Any partly
            // checked category gives null at once. An empty list gives 0 and 0, so the result is
            // false.
            int emptyCount = ImportItems.ToList().FindAll(p => p.IsChecked == null).Count;
            int hasCheckCount = ImportItems.ToList().FindAll(p => p.IsChecked != false).Count;
            if (emptyCount > 0)
            {
                IsAllChecked = null;
            }
            else if (hasCheckCount == 0)
            {
                IsAllChecked = false;
            }
            else if (hasCheckCount < ImportItems.Count)
            {
                IsAllChecked = null;
            }
            else
            {
                IsAllChecked = true;
            }

            // The tip counts checked files across all categories; more than one selects the plural
            // text.
            int checkedItemCount = ImportItems.Sum(p => p.GetCheckedCount());
            string tip = GetResourceValue(checkedItemCount > 1 ? "DM_Import_Main_SelectedItems" : "DM_Import_Main_SelectedItem");
            SelectionTip = UITool.CreateColorTextBlock(tip, GetBrushValue("Brush_Foreground_Explian"),
                GetBrushValue("Brush_Foreground_HightLight"), "XXXX", checkedItemCount.ToString());

            // Next is enabled whenever at least one category is fully or partly checked.
            IsNextButtonEnabled = IsAllChecked != false;
        }

        //分类-删除选中的文件
        private void OnDeleteImportCategory(object obj)
        {
            ImportItemCategory category = (ImportItemCategory)obj;
            // Detaching first means the removed category no longer calls back into this view
            // model.
            category.UnregistCheckedChangedEvent(OnCheckChanged);
            ImportItems.Remove(category);
        }

        //分类-查看文件
        private void OnViewImportCategoryFiles(object obj)
        {
            AddDialogWindowParameter(DialogWindowParameter.ImportItemCategory, obj);
            OpenDialogWindow(DialogWindowName.ViewImportFiles, "");
        }

        //子文件-删除选中的文件
        private void OnDeleteImportFile(object obj)
        {
            // The file is removed from its parent category's Child collection.
            ImportItemFile file = (ImportItemFile)obj;
            (file.Parent as ImportItemCategory).Child.Remove(file);
        }

        //全选
        private void OnCheckAll()
        {
            foreach (ImportItemCategory category in ImportItems)
            {
                // The handler is detached while SetChecked runs, so the categories do not call
                // OnCheckChanged one by one; the single call after the loop recomputes everything
                // once.
                category.UnregistCheckedChangedEvent(OnCheckChanged);
                // Applies the current isAllChecked value, as already set by the bound checkbox, to
                // each category.
                category.SetChecked(isAllChecked, true, true, false);
                category.RegistCheckedChangedEvent(OnCheckChanged);
            }

            OnCheckChanged(null);
        }

        //下一步
        private void OnNext()
        {
            // This is the same parameter object as _parameter. Earlier selections are cleared so
            // that only this page's choice is passed on.
            DeviceManagerModuleParameter dmp = this.ModuleParameter as DeviceManagerModuleParameter;
            dmp.SelectedData.Clear();

            #region 打点
            // Template for the tracking event: the number of files sent, and the category names
            // joined with '+'.
            string replaceParameter = "Amount:{0};App:{1}";
            int amounts = 0;
            string apps = "";
            #endregion

            int checkedCount = ImportItems.Sum(p => p.GetSelectedItem(false).Count);

            // On an unregistered device the count is replaced by the value GetLimitItemCount
            // returns, and that value becomes the budget for the loop below; a result of 0 stops
            // here.
            if (!CheckIsRegisted(PageType.Import_Register, _parameter.DeviceNumber))
            {
                checkedCount = base.GetLimitItemCount(PageType.Import_Register, LimitType.ImportItemCount, checkedCount, _parameter.DeviceNumber, true, base.IsOverLimitCount(LimitType.ImportItemCount, checkedCount));
            }
            if (checkedCount == 0)
            {
                return;
            }


            // The budget is spent in category order. Example: with a budget of 5 and categories
            // holding 3 and 4 selected files, the first category sends 3, the second sends 2 and
            // then breaks, and any later category gets nothing because the budget is used up.
            foreach (ImportItemCategory category in ImportItems)
            {
                var sels = category.GetSelectedItem(false);
                if (sels.Count > 0)
                {
                    if (checkedCount > 0)
                    {
                        List<object> detailObjs = new List<object>();
                        foreach (var item in sels)
                        {
                            amounts += 1;

                            // Only the file paths are handed on, keyed by category in
                            // SelectedData.
                            detailObjs.Add(((SelectedFileMode)item).FilePath);
                            if (--checkedCount <= 0)
                            {
                                break;
                            }
                        }

                        dmp.SelectedData[category.CategoryType] = detailObjs;
                        // Marks the cached device data for this category as invalid, since the
                        // import will change it.
                        AndroidDataCacheService.Instance.SetDataInvalid(dmp.DeviceNumber, category.CategoryType);
                        // The result starts with a '+', for example "+Photos+Apk".
                        apps = apps + "+" + category.CategoryType.ToString();
                        ResultDataManager.Instance.AddTotalCount(detailObjs.Count);
                    }
                }
            }

            #region 打点
            string amountsStr = amounts.ToString();
            ModuleParameter.SubmitAction(EventAction.Import_NextClick, replaceParameter.Format(amountsStr, apps));
            #endregion

            // The direction and transmission type are set before navigating, so the transfer page
            // reads them as a PC-to-device import.
            dmp.IsPCToDevice = true;
            dmp.TransmissionType = TransmissionType.Import;
            RequestNavigate("DataManager_SwitchFunction", NavigationName.SelectedTransfromDataPage);
        }

        /// <summary>
        /// Goes back to the transport home page while the device is still available, and otherwise
        /// to the backup data view; the disconnect handler also ends up here.
        /// </summary>
        public override void OnGoBackEvent()
        {
            if (AndroidDeviceTool.Instance.IsDeviceAvailable(_parameter.DeviceNumber))
            {
                RequestNavigate("DataManager_SwitchFunction", NavigationName.DataTransportHomePage);
            }
            else
            {
                RequestNavigate("DataManager_SwitchFunction", NavigationName.ViewBackupDataPage);
            }
        }
    }

    /// <summary>
    /// Temporary bucket used during analysis that collects every file whose extension maps to one
    /// DataCategory.
    /// </summary>
    internal class FileCategory
    {
        public DataCategory Category { get; private set; }
        public List<SelectedFileMode> Files { get; set; }

        public FileCategory(DataCategory category)
        {
            Category = category;
            Files = new List<SelectedFileMode>();
        }
    }

    /// <summary>
    /// Holds a selected path and its upper-cased extension; the extension is null when
    /// TryGetExtension returns null.
    /// </summary>
    internal class SelectedFileMode
    {
        public string FileExtension { get; set; }
        public string FilePath { get; set; }
        public SelectedFileMode(string path)
        {
            FilePath = path;
            FileExtension = CorrectStringTool.TryGetExtension(path)?.ToUpper();
        }
    }

    /// <summary>
    /// Compares selections by extension only, ignoring case, so two different files with the same
    /// extension count as equal. A null extension on x never equals anything, and a null or empty
    /// extension hashes to -1.
    /// </summary>
    internal class SelectedFileCompare : IEqualityComparer<SelectedFileMode>
    {
        public bool Equals(SelectedFileMode x, SelectedFileMode y)
        {
            return x.FileExtension?.Equals(y.FileExtension, StringComparison.OrdinalIgnoreCase) == true;
        }

        public int GetHashCode(SelectedFileMode obj)
        {
            if (string.IsNullOrEmpty(obj.FileExtension))
            {
                return -1;
            }

            return obj.FileExtension.GetHashCode();
        }
    }
}
