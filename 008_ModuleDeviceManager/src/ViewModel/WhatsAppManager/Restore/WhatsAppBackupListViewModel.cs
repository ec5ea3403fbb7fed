/*
 * Lists the WhatsApp backups found under the configured backup folder and lets the user pick one
 * to restore, open for preview, delete, or jump to making a new backup. On each navigation into
 * the view, OnNavigatedTo reads the backup folder path from config, resets state and calls
 * CreateBackupList. CreateBackupList reads each subfolder's BackupPlist.plist into a BackupItem
 * and shows the items newest first. Choices are passed on by writing into the shared
 * WhatsAppManagerParameter before requesting navigation in the DataManager_SwitchFunction region.
 */
using Prism.Commands;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Utilities;
using Utilities.Config;
using Utilities.Plist;
using Utilities.WPF.UI;
using Module.Base.ViewModel.Module;
using NavigateRegionNames = Project.Enums.Control.NavigationNames;
using Module.DeviceManager.Model;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Project.Events.FunctionButton;
using Service.Android.Connection;
using System.Linq;
using ToolsHelper.SysLog;


namespace Module.DeviceManager.ViewModel.WhatsAppManager.Restore
{
    using Core.Tracing;
    using Core.Tracing.Enum;

    /// <summary>
    /// View model behind the restore list; selection, view, delete and restore all act on the
    /// WhatsAppBackupList items.
    /// </summary>
    public class WhatsAppBackupListViewModel : ModuleBase
    {
        /// <summary>
        /// Set from ModuleParameter in OnNavigatedTo, so OnBackup, OnRestore and OnView need that
        /// to have run first.
        /// </summary>
        private WhatsAppManagerParameter _parameter = null;
        /// <summary>
        /// Holds the items in folder order before they are sorted into WhatsAppBackupList.
        /// </summary>
        private List<BackupItem> _Items = null;

        /// <summary>
        /// Becomes true when any listed item is selected.
        /// </summary>
        private bool _nextEnabled = false;

        public bool NextEnabled
        {
            get { return this._nextEnabled; }
            set { this.SetProperty(ref this._nextEnabled, value); }
        }


        /// <summary>
        /// False when no backups are listed, so the view can show the no-data tip instead.
        /// </summary>
        private bool _isHasData = true;

        public bool IsHasData
        {
            get { return this._isHasData; }
            set { this.SetProperty(ref this._isHasData, value); }
        }

        /// <summary>
        /// Tip text with an inline link whose command starts a new backup through OnBackup.
        /// </summary>
        private TextBlock _clickText;

        public TextBlock ClickText
        {
            get { return _clickText; }
            set
            {
                SetProperty(ref this._clickText, value);
            }
        }

        public ObservableCollection<BackupItem> WhatsAppBackupList { get; set; }

        public DelegateCommand RestoreCommand { get; set; }

        /// <summary>
        /// Default Construct
        /// </summary>
        public WhatsAppBackupListViewModel()
        {
            this._Items = new List<BackupItem>();
            this.WhatsAppBackupList = new ObservableCollection<BackupItem>();

            this.RestoreCommand = new DelegateCommand(OnRestore);
            // The "{0}" placeholder in the tip is where the clickable text goes.
            this.ClickText =
            UITool.CreateClickTextBlock(GetResourceValue("WhatsApp_Restore_Nodata_Tip"), GetBrushValue("Brush_Foreground_Explian"),
                                          "{0}", GetResourceValue("WhatsApp_Restore_Nodata_ClickText"),
                                          new DelegateCommand(OnBackup), "StyleFontButton", new Thickness(0, 0, 0, 0));

        }

        #region private methods


        /// <summary>
        /// Read from config on each navigation and used as the root folder that CreateBackupList
        /// scans.
        /// </summary>
        private string backupPath;
        /// <summary>
        /// Switches the shared parameter to a backup to the PC and sends the user to the function
        /// detail page.
        /// </summary>
        private void OnBackup()
        {
            this.GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(false);
            _parameter.TransferType = EnumTransferType.ServiceBackup;
            _parameter.FunctionType = WhatsAppFunctionType.Backup;
            _parameter.IsToPc = true;
            RequestNavigate(NavigateRegionNames.DataManager_SwitchFunction, NavigationName.FunctionDetail);
        }

        /// <summary>
        /// Runs on every entry to the view, so the list is rebuilt from disk each time rather than
        /// kept.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            backupPath = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.FilePath, CSecondNodeKey.WhatsApp_BackupFilePath);

            this.GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(false);
            // Both lists are cleared before the rebuild; otherwise CreateBackupList would add
            // duplicates.
            this._Items.Clear();
            this.WhatsAppBackupList.Clear();
            this.NextEnabled = false;
            this.ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            this.ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            this.ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            this.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;

            // Cast through object to reach the WhatsApp-specific parameter type.
            this._parameter = (WhatsAppManagerParameter)(object)ModuleParameter;

            CreateBackupList();
        }
        /// <summary>
        /// Back leads to the function selection page.
        /// </summary>
        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            //准备返回前的最后一个界面
            RequestNavigate(NavigateRegionNames.DataManager_SwitchFunction, NavigationName.FunctionSelect);
        }
        /// <summary>
        /// Marks the parameter as a full restore to the device, then goes to partition selection if
        /// a device is connected, or to the connect page if not.
        /// </summary>
        private void OnRestore()
        {
            TracingUserAction.Instance.SubmitAction(EventCategory.DataManager,
                                                   EventAction.DataSwitch_RestorData,
                                                   "");

            this._parameter.FunctionType = WhatsAppFunctionType.Restore;            
            this._parameter.IsToPc = false;
            this._parameter.IsPart = false;

            
            if (AndroidConnect.Instance.IsHasDevice)
            {
                (this.ModuleParameter as WhatsAppManagerParameter).SerialNumber = AndroidConnect.Instance.GetDeviceId;
                RequestNavigate(NavigateRegionNames.DataManager_SwitchFunction, NavigationName.PartitionSelect);
            }
            else
            {
                // Flags the return route for the connect page.
                ModuleParameter.IsHomeToUnConnectView = true;
                RequestNavigate(NavigateRegionNames.DataManager_SwitchFunction, NavigationName.ConnectAndroid);
            }

        }

        /// <summary>
        /// Builds BackupItems from subfolders of backupPath that contain BackupPlist.plist; folders
        /// without that file are skipped, and a missing backupPath just leaves the list empty.
        /// </summary>
        public void CreateBackupList()
        {
            DirectoryInfo di = new DirectoryInfo(backupPath);

            if (di.Exists)
            {
                foreach (var dic in di.GetDirectories())
                {
                    var files = dic.GetFiles();
                    FileInfo fi = files.FirstOrDefault(p => p.Name.Equals("BackupPlist.plist"));
                    if (fi != null)
                    {
                        // Because dic.FullName is already rooted, Path.Combine returns that full
                        // folder path and backupPath has no effect.
                        var dc = PListReadWrite.readPlist(Path.Combine(backupPath, dic.FullName, "BackupPlist.plist")) as Dictionary<string, object>;
                        // A missing BackupName key yields "+", and a missing Date yields an empty
                        // string.
                        this._Items.Add(new BackupItem
                        {
                            BackupName = string.Format("+{0}", GetDictionaryValue<string>(dc, "BackupName")),
                            CreateDate = GetDictionaryValue<string>(dc, "Date") ?? string.Empty,
                            Size = GetDictionaryValue<string>(dc, "Size"),
                            ItemPath = Path.Combine(backupPath, dic.FullName),
                            ViewCommand = new DelegateCommand<BackupItem>(OnView),
                            DeleteCommand = new DelegateCommand<BackupItem>(OnDelete),

                        });
                    }
                }

                // Sorts ascending by parsed date, then Reverse puts the newest first; a date that
                // fails to parse becomes DateTime.MinValue and so lands at the end.
                var sortList = this._Items.OrderBy(e =>
                {
                    DateTime dt;
                    DateTime.TryParse(e.CreateDate, out dt);
                    return dt;
                }).ToList();
                sortList.Reverse();

                this.WhatsAppBackupList.AddRange(sortList);

                // Handlers are attached to each item so a selection change updates NextEnabled and
                // the shared parameter.
                foreach (var i in this.WhatsAppBackupList)
                {
                    i.SelectionChangedEvent += this.Item_SelectionChangedEvent;
                }
            }

            this.IsHasData = this.WhatsAppBackupList.Count > 0;
        }

        /// <summary>
        /// Enables Next when at least one item is selected; only a newly selected item is written
        /// into the parameter, so clearing a selection leaves the earlier path in place.
        /// </summary>
        private void Item_SelectionChangedEvent(Base.Model.SelectionChagedArg obj)
        {
            if (this.WhatsAppBackupList.FirstOrDefault(i => i.IsSelected) != null)
            {
                this.NextEnabled = true;
            }
            else
            {
                this.NextEnabled = false;
            }

            if ((obj.Data as BackupItem).IsSelected == true)
            {
                (this.ModuleParameter as WhatsAppManagerParameter).CurrentBackupPath = (obj.Data as BackupItem).ItemPath;
                (this.ModuleParameter as WhatsAppManagerParameter).BackupItem = obj.Data as BackupItem;
            }
        }

        /// <summary>
        /// Asks for confirmation, deletes the backup folder, then rebuilds the list from disk
        /// whether or not the delete succeeded.
        /// </summary>
        private void OnDelete(BackupItem obj)
        {
            TracingUserAction.Instance.SubmitAction(EventCategory.DataManager,
                                                   EventAction.DataSwitch_DeleteBackup,
                                                   "");

            if (this.OpenConfirmationWindow(GetResourceValue("WhatsApp_Restore_DeleteTip"),
                                        ConfirmWindowButtonType.OkAndCancel) == true)
            {
                if (!DeleteBackup(obj.ItemPath))
                {
                    Trace.TraceInformation("Delete Backup false");

                }

                // Clears both lists before the rebuild so the deleted item is not listed twice.
                _Items.Clear();
                WhatsAppBackupList.Clear();
                CreateBackupList();

            }
        }

        /// <summary>
        /// Passes the item's path and name through the parameter and opens the data preview page in
        /// restore mode.
        /// </summary>
        private void OnView(BackupItem obj)
        {
            TracingUserAction.Instance.SubmitAction(EventCategory.DataManager,
                                                   EventAction.DataSwitch_ViewBackup,
                                                   "");
            this._parameter.CurrentBackupPath = obj.ItemPath;
            _parameter.SelectedItemName = obj.BackupName;
            
            _parameter.FunctionType = WhatsAppFunctionType.Restore;
            this.RequestNavigate(NavigateRegionNames.DataManager_SwitchFunction, NavigationName.DataPreview);

        }
        #endregion

        /// <summary>
        /// 从固定键值获取ObjectModel中的值
        /// </summary>
        private T GetDictionaryValue<T>(Dictionary<string, object> dic, string key)
        {
            // A null dictionary or a missing key gives default(T), which is null for string.
            if (dic == null)
            {
                return default(T);
            }
            else
            {
                if (dic.ContainsKey(key))
                {
                    // The stored value is cast directly to T.
                    return (T)dic[key];
                }
                else
                {
                    return default(T);
                }
            }
        }

        /// <summary>
        /// Deletes the folder and everything in it; returns false when the folder does not exist or
        /// the delete throws, and logs the exception message.
        /// </summary>
        private bool DeleteBackup(string folderPath)
        {
            try
            {
                if (Directory.Exists(folderPath))
                {
                    Directory.Delete(folderPath, true);
                    Trace.TraceInformation("Delete backup success.");
                    return true;
                }

                Trace.TraceInformation("Folder " + folderPath + " does not exist.");
                return false;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Delete WhatsAppbackup exception:" + ex.Message);
                return false;
            }
        }


    }
}
