/*
 * Lists WhatsApp backups from two sources, records saved on this machine and backups reported from
 * the Google cloud, and lets the user pick one to open in the data list view. LoadData resets the
 * view flags, then works on a worker thread. It reads the saved records, adds the local entries,
 * and then puts cloud backups that have no local match at the top. Its last step, on the main
 * thread, selects the first entry. IsShowData, NoDataAnimation, IsShowRefresh and NextEnabled
 * together decide whether the list, the loading animation or the refresh link is visible. The
 * shared googleParameter carries the chosen backup and the isBack flag between views. When isBack
 * is set, a return navigation keeps the list as it was.
 */
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.Module;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Project.Enums.Control;
using Project.Events.FunctionButton;
using Service.Android.Connection;
using Service.Google.Model;
using Service.Google.Record;
using Service.Google.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Utilities.ThreadInvoke;
using Utilities.WPF.UI;
using ConfirmWindow = Project.Enums.Control.ConfirmWindow;

namespace Module.Extract.ViewModel.GoogleBackup.WhatsApp
{
    /// <summary>
    /// 列出Whatsapp列表
    /// </summary>
    public class WhatsAppDataListViewModel:ModuleBase
    {
        private bool isBack=false;

        /// <summary>
        /// Assigned in OnNavigatedTo. Every handler below reads it, so none of them may run before
        /// the first navigation.
        /// </summary>
        Model.ExtractModuleParameter extract;

        #region 属性
        private object _CheckText;
        /// <summary>
        /// Holds the no-data text block built in OnNavigatedTo. Its refresh link calls OnRefresh.
        /// </summary>
        public object CheckText
        {
            get { return _CheckText; }
            set { SetProperty(ref _CheckText, value); }
        }
        /// <summary>
        /// 显示备份
        /// </summary>
        private bool _IsShowData;
        public bool IsShowData
        {
            get { return _IsShowData; }
            set { SetProperty(ref _IsShowData, value); }
        }
        /// <summary>
        /// 无数据动画
        /// </summary>
        private bool _NoDataAnimation = true;
        public bool NoDataAnimation
        {
            get { return _NoDataAnimation; }
            set { SetProperty(ref _NoDataAnimation, value); }
        }
        private bool _IsShowRefresh;

        public bool IsShowRefresh
        {
            get { return _IsShowRefresh; }
            set { SetProperty(ref _IsShowRefresh, value); }
        }

        private bool _NextEnabled;

        /// <summary>
        /// Controls the Next button. LoadData, OnSelect, DeleteItem and the collection handler all
        /// change it.
        /// </summary>
        public bool NextEnabled
        {
            get { return _NextEnabled; }
            set { SetProperty(ref _NextEnabled, value); }
        }

        #endregion

        public ObservableCollection<Model.Google.GoogleBackupItem> GoogleBackups { get; } = new ObservableCollection<Model.Google.GoogleBackupItem>();
        public WhatsAppDataListViewModel()
        {
            this.ExtractCommand = new DelegateCommand(this.OnExtract);
            // The handler removes itself on its first call, so it reacts only once.
            GoogleBackups.CollectionChanged += GoogleBackups_CollectionChanged;

        }

        /// <summary>
        /// 刷新
        /// </summary>
        private void OnRefresh()
        {
            LoadData();
        }

        /// <summary>
        /// Clear raises a Reset even when the collection is empty. If the first change is
        /// LoadData's Clear, Count is 0, the else branch runs and NextEnabled becomes true.
        /// </summary>
        private void GoogleBackups_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            GoogleBackups.CollectionChanged -= GoogleBackups_CollectionChanged;
            if (GoogleBackups.Count > 0)
            {

                NextEnabled = false;
                IsShowRefresh = false;
                NoDataAnimation = false;
                IsShowData = true;
            }
            else
            {
                NextEnabled = true;
            }

        }

        #region 下一步

        public DelegateCommand ExtractCommand { get; set; }

        /// <summary>
        /// Records the click, then requires a selected entry before it continues.
        /// </summary>
        private void OnExtract()
        {
            this.ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.Skip, Base.Model.Parameter.TrackingLableType.Button, new object[] { "Click" });
            if (!GoogleBackups.Any(j => j.IsSelected))
            {
                // 弹窗提示
                this.OpenConfirmationWindow(
                    this.GetResourceValue("PromptWindow_Tip_NoSelectedItem"));

                return;
            }
            extract.googleParameter.isBack = false;

            // The first entry with IsSelected is stored as CurrentGoogleBackup. This happens
            // before the download check, so it is stored even if navigation stops below.
            extract.googleParameter.CurrentGoogleBackup = GoogleBackups.FirstOrDefault(j => j.IsSelected).InfoModel;


            // An entry that is not downloaded shows an alert and keeps the user on this view.
            if (!GoogleBackups.FirstOrDefault(j => j.IsSelected).IsDownloaded)
            {
                this.OpenConfirmationWindow(

                     this.GetResourceValue("Extract_GoogleWhatsapp_DownMore_AlertTip"));
                return;
            }

            this.RequestNavigate(

                 RegionNames.Extract_SwitchFunction,

                 Project.Enums.Control.NavigationName.ExtractGoogleWhatsAppListViewToGoogleDataListView);

        }

        #endregion

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);


            isBack = false;

            extract = this.ModuleParameter as Model.ExtractModuleParameter;
            // On a return with isBack set, the button state, navigation bar and list are left as
            // they were and nothing reloads.
            if (extract.googleParameter.isBack)
            {
                return;
            }


            // Disables the function buttons while this list is shown.
            this.GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(false);
            extract.NavigationBarVM.IsShowBackButton = true;
            extract.NavigationBarVM.IsBackButtonEnabled= true;

            // The link text calls OnRefresh, which reruns LoadData.
            CheckText = UITool.CreateClickTextBlock(
                this.GetResourceValue("Extract_GoogleCloud_NoData"),
                this.GetBrushValue("Brush_Foreground_Explian"),
                "XXXX",
                this.GetResourceValue("Extract_GoogleAndroid_DataList_Refresh"),
                new DelegateCommand(()=> { OnRefresh(); }),
                "StyleFontButton",
                new System.Windows.Thickness(0, 0, 0, 0)
                );
                    
            LoadData();
            
        }

        public override void OnGoBackEvent()
        {
            // Clears isBack so the next visit to this view reloads the list.
            extract.googleParameter.isBack = false;
            RequestNavigate(
                RegionNames.Extract_SwitchFunction,
                 NavigationName.ExtractGoogleWhatsAppListViewToGoogleUserListView);
            base.OnGoBackEvent();
        }

        /// <summary>
        /// Starts from the loading state: the list is hidden, the animation is on and Next is off.
        /// The old entries are cleared on the calling thread before the worker starts.
        /// </summary>
        private void LoadData()
        {
            IsShowData = false;
            IsShowRefresh = false;
            NoDataAnimation = true;
            NextEnabled = false;
            GoogleBackups.Clear();

           
            FunctionInvoke.InvokeByThread(
                () =>
                {
                    List<GoogleBackupInfo> backupList = BackupRecordService.Instance.GetGoogleBackups();

                    // Local entries go in first with Add. Cloud-only entries are then inserted at
                    // index 0, so they end up above the local ones in reverse order. For example,
                    // local L1, L2 and cloud C1, C2 appear as C2, C1, L1, L2.
                    ReadLocalRecord(backupList);

                    AddBackupInGoogleCloud(backupList);



                    // With entries, the first one is selected and the list and Next are enabled.
                    // With none, the animation stops and the refresh link appears.
                    if (GoogleBackups.Any())
                    {
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            GoogleBackups.FirstOrDefault().IsSelected = true;
                            IsShowData = true;
                            NoDataAnimation = false;
                            NextEnabled = true;
                            IsShowRefresh = false;
                        });


                    }
                    else
                    {

                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            NoDataAnimation = false;
                            IsShowRefresh = true;
                            NoDataAnimation = false;
                        });

                    }


                },
                "LoadDevice",
                (error) =>
                {
                    // Failures are only written to the trace, and the view flags are left
                    // unchanged.
                    System.Diagnostics.Trace.TraceError(
                        $"Load Google Whatsapp failed,{error}");

                },
                (result) => {
                    // Reports how many entries were loaded as a tracking event.
                    ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.GuideLoad, Base.Model.Parameter.TrackingLableType.Activity, new object[] { GoogleBackups.Count() }); 

                }
                    );

      

        }

        /// <summary>
        /// 本地查找Google backup信息
        /// </summary>
        /// <param name="backupList"></param>
        private void ReadLocalRecord(List<GoogleBackupInfo> backupList)
        {

            // When Account is set, records for another account (compared case-insensitively) are
            // skipped while the user is logged in. When not logged in, those records are kept but
            // get no email or password. A matching record gets the email and the stored password.
            if (backupList.Any())
            {
                backupList.ForEach(p =>
                {
                    WhatsAppAccount account = new WhatsAppAccount();
                    if (extract.googleParameter.Account != null)
                    {
                        if (!p.GoogleAccount.ToLower().Equals(extract.googleParameter.Account.ToLower()))
                        {
                            if (extract.googleParameter.IsLogin) return;
                        }
                        else
                        {
                            account.Email = p.GoogleAccount;
                            account.Password = extract.googleParameter.Password;
                        }
                    }
     
                    account.PhoneNumber = p.name;

                    WhatsAppGoogleBackupClient client = new WhatsAppGoogleBackupClient();
                    // Local entries count as already downloaded and hide the download button. Size
                    // drops every "i" and is upper-cased, so "1.5 GiB" becomes "1.5 GB". The date
                    // is shifted from UTC to local time.
                    Model.Google.GoogleBackupItem _item = new Model.Google.GoogleBackupItem(client, account, ViewDetail, DeleteItem)
                    {
                        Name = "+" + p.name,
                        Size = p.size.Replace("i", "").ToUpper(),
                        Version = p.version,
                        Date = FormatUTCToLocalDateTime(p.time),
                        IsDownloaded = true,
                        IsShowDownload = false
                    };
                    _item.SelectCommand = new DelegateCommand<Model.Google.GoogleBackupItem>(OnSelect);

                    bool hasKey = false;
                    // Where the key file is looked for depends on IsAbove14. For BackupPath
                    // "D:\b\x" it checks "D:\b\x\key" when IsAbove14 is true and "D:\b\key"
                    // otherwise.
                    if (p.IsAbove14)
                    {
                        hasKey = File.Exists(Path.Combine(p.BackupPath, "key"));
                    }
                    else
                    {
                        hasKey = File.Exists(Path.Combine(Path.GetDirectoryName(p.BackupPath), "key"));
                    }

                    // Builds the model handed to later views. Time is stored as the local-time
                    // string, and size is normalized the same way as in the list.
                    _item.InfoModel = new Service.Google.Model.InfoModel()
                    {
                        ID = p.ID,
                        IsAbove14 = p.IsAbove14,
                        BackupPath = p.BackupPath,
                        GoogleAccount = p.GoogleAccount,
                        Videos = p.Videos,
                        version = p.version,
                        time = FormatUTCToLocalDateTime(p.time).ToString(),
                        size = p.size.Replace("i", "").ToUpper(),
                        Photos = p.Photos,
                        Password_protected = p.Password_protected,
                        name = p.name,
                        Messages = p.Messages,
                        key = p.key,
                        Media_files = p.Media_files,
                        HasKey = hasKey,
                        ChatCount = p.ChatCount,
                        CallCount = p.CallCount,

                    };


                    FunctionInvoke.InvokeByMainThread(() =>
                    {

                        GoogleBackups.Add(_item);

                    });
                });
            }
        }

        /// <summary>
        /// 添加云上备份
        /// </summary>
        /// <param name="backupList"></param>
        private void AddBackupInGoogleCloud(List<GoogleBackupInfo> backupList)
        {
            if (extract.googleParameter.WhatAppData==null)
            {
                return;
            }
            foreach (var cloudbackup in extract.googleParameter.WhatAppData)
            {

                // Cloud backups already present locally, as judged by IsExistBackup, are not
                // listed a second time.
                if (!IsExistBackup(backupList, cloudbackup))
                {
                    WhatsAppAccount account = new WhatsAppAccount();
                    account.PhoneNumber = cloudbackup.name;

                    account.Email = extract.googleParameter.Account;
                    account.Password = extract.googleParameter.Password;
                    // FromCloud makes DeleteItem keep this entry as downloadable instead of
                    // removing it.
                    cloudbackup.FromCloud = true;
                    WhatsAppGoogleBackupClient client = new WhatsAppGoogleBackupClient();
                    // This view callback sets CurrentGoogleBackup and navigates directly. Unlike
                    // ViewDetail, it neither resets isBack nor switches to the main thread.
                    var _item = new Model.Google.GoogleBackupItem(client, account, (info) => {

                        extract.googleParameter.CurrentGoogleBackup = info;
                        this.RequestNavigate(
                            RegionNames.Extract_SwitchFunction,
                            NavigationName.ExtractGoogleWhatsAppListViewToGoogleDataListView);

                    }, DeleteItem)
                    {
                        Name = "+" + cloudbackup.name,
                        Size = cloudbackup.size.Replace("i", "").ToUpper(),
                        Version = cloudbackup.version,
                        Date = Convert.ToDateTime(cloudbackup.time),
                        InfoModel = cloudbackup,
                        
                       
                    };
                  
                    _item.SelectCommand = new DelegateCommand<Model.Google.GoogleBackupItem>(OnSelect);

                    // A cloud entry is listed only when the item reports IsDownloaded or the user
                    // is logged in.
                    if (_item.IsDownloaded || extract.googleParameter.IsLogin) {
                        
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            GoogleBackups.Insert(0, _item);
                        });
                    }
                   


                }
            }
        }

        private DateTime FormatUTCToLocalDateTime(string utc)
        {

            // Parses with the current culture. Convert.ToDateTime throws FormatException for text
            // it cannot parse.
            return TimeZone.CurrentTimeZone.ToLocalTime(Convert.ToDateTime(utc));

        }

        /// <summary>
        /// Runs on the main thread. It stores the chosen backup, clears isBack and opens the data
        /// list view.
        /// </summary>
        private void ViewDetail(InfoModel info)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                extract.googleParameter.CurrentGoogleBackup = info;
                extract.googleParameter.isBack = false;
                this.RequestNavigate(
                    RegionNames.Extract_SwitchFunction,
                    NavigationName.ExtractGoogleWhatsAppListViewToGoogleDataListView);

            });

        }

        /// <summary>
        /// Asks for confirmation, then deletes the backup folder on a task. The record is deleted
        /// and the list updated only if the folder deletion reports success.
        /// </summary>
        private void DeleteItem(Model.Google.GoogleBackupItem info)
        {
            if (this.OpenConfirmationWindow(this.GetResourceValue("Dialog_Confirm_DeleteGoogle"), ConfirmWindow.ConfirmWindowButtonType.OKCancel))
            {
                FunctionInvoke.InvokeByTaskFactory(() =>
                    {

                        if (Utilities.FileOperation.DirectoryTool.DeleteFolder(info.InfoModel.BackupPath))
                        {
                            //Record 删除
                            BackupRecordService.Instance.DeleteGoogleBackupRecord(info.InfoModel.ID);

                            FunctionInvoke.InvokeByMainThread(() =>
                            {
                                // Finds the list entry by reference equality of its InfoModel.
                                Model.Google.GoogleBackupItem item = GoogleBackups.FirstOrDefault(p => p.InfoModel == info.InfoModel);
                                if (item.IsSelected)
                                {
                                    this.NextEnabled = false;

                                }
                                // A local-only entry is removed when the user is not logged in.
                                // Otherwise the entry stays but goes back to a not-downloaded
                                // state with zero progress.
                                if (!extract.googleParameter.IsLogin && !info.InfoModel.FromCloud)
                                {
                                    GoogleBackups.Remove(item);

                                }
                                else
                                {
                                    info.IsShowDownload = true;
                                    info.IsDownloaded = false;
                                    info.IsShowProgress = false;
                                    info.Progress = 0;

                                }

                                if (!GoogleBackups.Any())
                                {

                                    IsShowRefresh = true;

                                }


                            });
                        }


                    }
                );
            }

            //如果为空 显示刷新
            if (!GoogleBackups.Any())
            {

                IsShowRefresh = true;

            }

        }

        private void OnSelect(Model.Google.GoogleBackupItem obj)
        {

            // Next is enabled only when the chosen backup has a non-empty BackupPath.
            NextEnabled = string.IsNullOrEmpty(obj.InfoModel?.BackupPath) ? false : true;
            obj.IsSelected = true;
        }

        private bool IsExistBackup(List<GoogleBackupInfo> backupList, Service.Google.Model.InfoModel infoModel)
        {
            // Exact, case-sensitive Equals on time, name, size, Messages and Media_files. Size and
            // time are compared raw, before any normalization or time zone change.
            return backupList.FirstOrDefault(p =>
              p.time.Equals(infoModel.time) &&
              p.name.Equals(infoModel.name) &&
              p.size.Equals(infoModel.size) &&
              p.Messages.Equals(infoModel.Messages) &&
              p.Media_files.Equals(infoModel.Media_files)


            )!=null;
        }

    }
}
