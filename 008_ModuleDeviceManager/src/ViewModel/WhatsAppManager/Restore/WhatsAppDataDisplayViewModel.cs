/*
 * Builds a browsable view of an Android WhatsApp backup for restore and export. On navigation it
 * creates three categories: messages, call logs and media attachments. It then loads them through
 * FunctionInvoke.InvokeByThread: the IGoogle service parses the backup folder into detailModel,
 * the WhatsApp/Media folder is walked into Paths, and the display trees are filled through
 * InvokeByMainThread. The three album fields are reused and refilled on each media load. Selection
 * changes toggle the export buttons, and the two export commands turn the current selection into
 * Parameter.TransferData before navigating. Parameter is only assigned in OnNavigatedToNew, so the
 * commands depend on that navigation having happened first.
 */
using CommonServiceLocator;
using Core.PartitionScan.Enum;
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel.CommonControl.DataDisplayed;
using Module.DeviceManager.Model;
using PartitionScan.Utilities;
using Prism.Regions;
using Prism.Services.Dialogs;
using Project.DB.WhatsApp.Model;
using Project.Enums.Control;
using Project.Enums.Data;
using Resource.Utilities;
using Service.Android.Connection;
using Service.Export.Model.SocailModel;
using Service.Google;
using Service.Google.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows.Media;
using Utilities;
using Utilities.Config;
using Utilities.Converts;
using Utilities.CorrectString;
using Utilities.ThreadInvoke;
using Utilities.UnitConversion;
using Utilities.WPF.SystemIcon;

namespace Module.DeviceManager.ViewModel.WhatsAppManager.Restore
{
    /// <summary>
    /// View model for the restore data view; the category tree, selection, navigation and resource
    /// helpers come from DataDisplayedViewModel.
    /// </summary>
    public class WhatsAppDataDisplayViewModel : DataDisplayedViewModel
    {
        /// <summary>
        /// Cast of ModuleParameter to the WhatsApp type, taken in OnNavigatedToNew. Both export
        /// commands write the part flag, the direction, the function type and the transfer data
        /// into it before navigating.
        /// </summary>
        private WhatsAppManagerParameter Parameter;
        /// <summary>
        /// Backup reader resolved in the constructor; it is called once per load to parse the
        /// backup folder into detailModel.
        /// </summary>
        private readonly IGoogle _goolgeRetore;
        /// <summary>
        /// Parsed backup contents (chats and call groups), written on the loading thread.
        /// LoadMessage and LoadCallLog return early while it is null, and OnCommandToPC hands it on
        /// through Parameter.
        /// </summary>
        private Service.Export.Model.SocailModel.SocialDetailModel detailModel;
        /// <summary>
        /// Flat list of file paths found under the backup's media folder. LoadMediaFile clears it,
        /// GetFolders appends to it recursively, and LoadMediaFile then reads it to build the
        /// albums.
        /// </summary>
        private List<string> Paths = new List<string>();
        #region 属性

        #endregion
        /// <summary>
        /// Album nodes shown under the attachment category. The same instances are kept for the
        /// life of the view model, and their children are cleared and refilled on every media load.
        /// Audio files also land in Videos because they are built through CreateVideo.
        /// </summary>
        private DataAlbum Photos = new DataAlbum();
        private DataAlbum Videos = new DataAlbum();
        private DataAlbum Files = new DataAlbum();
        public WhatsAppDataDisplayViewModel()
        {
            // Resolving at construction needs an IGoogle registration in the service locator
            // before this view model is created.
            _goolgeRetore = ServiceLocator.Current.GetInstance<IGoogle>();

            // Tells the base class which region hosts the per-category views.
            DataDisplayedRegionName = "DataManager_DataDisplayed_WhatsApp";
        }

        #region Override
        /// <summary>
        /// 执行导出到设备命令处理
        /// </summary>
        public override void OnCommandToDevice()
        {
            // SelectedCategory is cast to DataItemBase to count checked items. With nothing
            // checked, the user gets a prompt and no transfer data is built.
            if (((DataItemBase)SelectedCategory).GetSelectedCount() == 0)
            {
                OpenConfirmationWindow(GetResourceValue("PromptWindow_Tip_NoSelectedItem"));

                return;
            }

            //打开导出数据界面前获取数据
            Parameter.IsPart = true;
            // IsToPc false marks the device direction, as opposed to OnCommandToPC, which sets it
            // true.
            Parameter.IsToPc = false;
            Parameter.FunctionType = WhatsAppFunctionType.Restore;

            ModuleParameter.IsHomeToUnConnectView = true;

            // Fills Parameter.TransferData from the current selection before this view is left.
            GetTransferData();

            // With a device attached, the flow goes straight to the transfer page; otherwise it
            // goes to the device-selection page first.
            if (AndroidConnect.Instance.IsHasDevice)
            {
                RequestNavigate("DataManager_SwitchFunction", NavigationName.WhatsApp_DataManager_To_TransferData);
            }
            else
            {
                RequestNavigate("DataManager_SwitchFunction", NavigationName.WhatsApp_DataManager_To_TransferDevice);
            }
        }

        /// <summary>
        /// 执行导出到电脑命令处理
        /// </summary>
        public override void OnCommandToPC()
        {

            // Export to PC is gated on CheckIsRegisted for the chat page; when that returns false,
            // nothing is changed and no navigation happens.
            if (!CheckIsRegisted(PageType.Chat))
            {
                return;
            }
            Parameter.IsPart = true;
            Parameter.IsToPc = true;
            // The parsed backup travels with the selection so later pages can use it.
            Parameter.socialDetailModel = detailModel;

            // Unlike GetTransferData, this keys the selection by SelectedCategory.ItemType and
            // passes the selected items unconverted.
            var transferList = new Dictionary<DataCategory, List<object>>();
            var actualDataList = SelectedCategory.GetSelectedItem();
            transferList.Add(SelectedCategory.ItemType, actualDataList);
            Parameter.TransferData = transferList;
            Parameter.FunctionType = WhatsAppFunctionType.Restore;
            // Attachments skip the format dialog, while the message and call-log categories must
            // confirm an export format first.
            if (SelectedCategory.ItemType != DataCategory.WhatsApp_Restore_Atteachment)
            {
                if (transferList.Count > 0)
                {
                    DialogParameters parameters = new DialogParameters();
                    parameters.Add(DialogWindowParameter.DataTypes.ToString(), transferList);
                    // The format dialog receives the transfer dictionary, and the flow continues
                    // only when the dialog returns a positive result.
                    var dresult = OpenDialogWindowNew(DialogWindowName.ExportFomatView, parameters);
                    if (dresult.Result)
                    {
                        // Exporting messages as PDF requires Edge. The install dialog is offered
                        // once. If Edge is still absent after it closes, a warning is logged and
                        // the command returns without navigating.
                        if(transferList.ContainsKey(DataCategory.WhatsApp_Export_Message))
                        {
                            if(ConfigTool.Instance.GetExportFormat(CSecondNodeKey.whatsappFileFormat) == ExportFormatType.PDF)
                            {
                                if (!CheckEdge())
                                {
                                    OpenDialogWindow(DialogWindowName.InstallEdgeView);
                                    if(!CheckEdge())
                                    {
                                        WriteWarning("not installed edge");
                                        return;
                                    }
                                }
                            }
                        }
                        // The tracing event records the item count and the chosen format in upper
                        // case, for example "Count:3;Type:PDF". The call-log case reads the
                        // CallLogForamt setting and the message case reads whatsappFileFormat.
                        switch (SelectedCategory.ItemType)
                        {
                            case DataCategory.WhatsApp_Export_Chat:
                                var ChatFileType = ConfigTool.Instance.GetExportFormat((CSecondNodeKey.CallLogForamt)).ToString().ToUpper();
                                TracingUserAction.Instance.SubmitAction(EventCategory.BackupPage_Click, EventAction.WaRestoreClickThisChats, string.Format("Count:{0};Type:{1}", actualDataList.Count, ChatFileType));
                                break;
                            case DataCategory.WhatsApp_Export_Message:
                                var MsgFileType = ConfigTool.Instance.GetExportFormat((CSecondNodeKey.whatsappFileFormat)).ToString().ToUpper();
                                TracingUserAction.Instance.SubmitAction(EventCategory.BackupPage_Click, EventAction.WaRestore_ClickThis_messages, string.Format("Count:{0};Type:{1}", actualDataList.Count, MsgFileType));
                                break;
                        }
                        RequestNavigate("DataManager_SwitchFunction", NavigationName.WhatsApp_DataManager_To_OptionsList);
                    }
                }
                    
            }
            else if (transferList.Count > 0)
            {
                // Attachment export records only the count and goes directly to the options page.
                TracingUserAction.Instance.SubmitAction(EventCategory.BackupPage_Click, EventAction.WaRestoreClickThisAttachments, string.Format("Count:{0};",actualDataList.Count));
                RequestNavigate("DataManager_SwitchFunction", NavigationName.WhatsApp_DataManager_To_OptionsList);
            }
        }

        /// <summary>
        /// Looks for msedge.exe under Program Files (x86) on a 64-bit OS and under Program Files
        /// otherwise. It returns whether that one file exists, so an Edge installed elsewhere
        /// counts as missing.
        /// </summary>
        private bool CheckEdge()
        {
            var prog = Environment.GetFolderPath(Environment.Is64BitOperatingSystem ? Environment.SpecialFolder.ProgramFilesX86 : Environment.SpecialFolder.ProgramFiles);
            var edgePath = Path.Combine(prog, @"Microsoft\Edge\Application\msedge.exe"); ;
            return File.Exists(edgePath);
        }
        /// <summary>
        /// 执行删除命令
        /// </summary>
        public override void OnCommandToTrash()
        {

        }

        /// <summary>
        /// Runs each time the view is shown. It records a tracing event, takes the WhatsApp
        /// parameter, enables back navigation, makes both export buttons visible, rebuilds the
        /// categories and starts loading.
        /// </summary>
        public override void OnNavigatedToNew(NavigationContext navigationContext)
        {
            TracingUserAction.Instance.SubmitAction(EventCategory.BackupPage_Click, EventAction.WaRestore_List, "");
            Parameter = ModuleParameter as WhatsAppManagerParameter;
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            IsShowToDevice = true;
            IsShowToPC = true;

            // Must run before LoadData, because the loaders look up their categories in
            // CategoryItems by type and First throws when a category is absent.
            CreateCategory();

            //触发切换分类事件的同时让界面按钮变灰
            IsToDeviceEnabled = false;
            // Both buttons stay disabled until OnSelectCategoryChanged finds a checked item.
            IsToPCEnabled = false;

            // Returns once the loading is handed to InvokeByThread; LoadDataFinished marks the
            // end.
            LoadData();
        }

        /// <summary>
        /// After the base handling, the back button returns to the WhatsApp data manager page.
        /// </summary>
        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            RequestNavigate("DataManager_SwitchFunction", NavigationName.WhatsApp_DataManager);
        }
        /// <summary>
        /// 加载附件图片OverRide
        /// </summary>
        /// <param name="data">当前加载附件的聊天记录</param>
        protected override void OnLoadAttachment(DataItemBase data)
        {
            base.OnLoadAttachment(data);
            DataPhoto photodata;
            DataMusic Audiodata;
            DataVideo Videodata;
            DataDocument documentdata;
            // Sets an item's thumbnail according to its ItemType. Picture thumbnails are read from
            // the file at ThumbnailUrl, audio and video get fixed icons, and documents get the
            // system icon for their file name with a default fallback. An item whose runtime type
            // does not match its ItemType is left unchanged.
            switch (data.ItemType)
            {
                case DataCategory.WhatsApp_Restore_Atteachment_Picture:
                    photodata = data as DataPhoto;
                    if (photodata is null)
                        break;
                    if (photodata != null)
                    {
                        FunctionInvoke.InvokeByMainThread(new Action(() =>
                        {
                            // ThumbnailUrl holds the full local path set in CreatePhotos.
                            photodata.ThumbnailImage = (ImageSource)GetThumbnail(photodata.ThumbnailUrl);
                        }));
                    }
                    break;
                case DataCategory.WhatsApp_Restore_Atteachment_Audio:
                    Audiodata = data as DataMusic;
                    if (Audiodata is null)
                        break;
                    if (Audiodata != null)
                    {
                        FunctionInvoke.InvokeByMainThread(new Action(() =>
                        {
                            Audiodata.ThumbnailImage = GetImageSourceValue(@"IMG_Chat_Attachment_Audio");
                        }));
                    }
                    break;
                case DataCategory.WhatsApp_Restore_Atteachment_Video:
                    Videodata = data as DataVideo;
                    if (Videodata is null)
                        break;
                    if (Videodata != null)
                    {
                        FunctionInvoke.InvokeByMainThread(new Action(() =>
                        {
                            Videodata.ThumbnailImage = GetImageSourceValue(@"IMG_Chat_Attachment_Video");
                        }));
                    }
                    break;
                case DataCategory.WhatsApp_Restore_Atteachment_Doc:
                    documentdata = data as DataDocument;
                    if (documentdata is null)
                        break;
                    if (documentdata != null)
                    {
                        FunctionInvoke.InvokeByMainThread(new Action(() =>
                        {
                            // The default attachment image is passed as the fallback for
                            // extensions with no system icon.
                            documentdata.ThumbnailImage = SystemIconTool.Instance.GetFileIcon(documentdata.FileName,
                                GetImageSourceValue(@"IMG_Chat_Attachment_Default"));
                        }));
                    }
                    break;
                // Only chat messages that LoadMessage marked IsAttachment are handed to
                // LoadAttachment; every other type falls through with nothing done.
                case DataCategory.WhatsApp_Export_Message:
                    {
                        DataChat dataChat = (data as DataChat);
                        if (dataChat != null)
                        {
                            if (dataChat.IsAttachment)
                            {
                                LoadAttachment(dataChat);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 分类发生变化时调用
        /// </summary>
        /// <param name="category"></param>
        protected override void OnSelectCategoryChanged(DataCategoryBase category)
        {
            base.OnSelectCategoryChanged(category);
            //根据选中状态重新判断数据选中状态
            var checklist = SelectedCategory.GetSelectedItem();
            // The call-log category (WhatsApp_Export_Chat) hides the To Device button, and every
            // other category shows it.
            if (category.CategoryType == DataCategory.WhatsApp_Export_Chat)
            {
                IsShowToDevice = false;
            }
            else
            {
                IsShowToDevice = true;
            }
            //触发切换分类事件的同时让界面按钮变灰
            IsToDeviceEnabled = checklist.Count > 0;
            // Both buttons are enabled only while the selected category has at least one checked
            // item. LoadMediaFile calls this method after a media load to refresh them.
            IsToPCEnabled = checklist.Count > 0;
        }

        protected override void ItemChanged(DataItemBase data)
        {
            base.ItemChanged(data);
            // Only a selected album updates IsSelectedAlbumHasData. An album with no children
            // gives false, for example Videos when no video or audio files were found. Deselecting
            // leaves the flag as it was.
            if (data.IsSelected)
            {
                if (data is DataAlbum)
                {
                    IsSelectedAlbumHasData = data.Child.Count > 0 ? true : false;
                }
            }
        }

        /// <summary>
        /// 创建Category列表
        /// </summary>
        private void CreateCategory()
        {
            // CategoryItems is cleared and refilled with three nodes in the order messages, call
            // logs, attachments. CategoryRoot.Child receives the same nodes in the same order.
            ResetProperty();

            //先清空之前的数据
            CategoryItems.Clear();
            // The root shows the selected backup's name and has no checkbox.
            CategoryRoot.CategoryName = ((WhatsAppManagerParameter)ModuleParameter).SelectedItemName;
            CategoryRoot.IsShowCheckBox = false;
            DataCategoryBase category0 = new DataCategoryBase(DataCategory.WhatsApp_Restore_Atteachment, false, false);
            // The attachment node opens the album view and the call-log node opens the call-log
            // view; the message node keeps its default view.
            category0.ChangeNavigationName(NavigationName.DisplayedAlbumPhotoView);
            category0.Parent = CategoryRoot;//分类目录添加父目录
            category0.IsShowCheckBox = false;

            DataCategoryBase category = new DataCategoryBase(DataCategory.WhatsApp_Export_Chat, false, false);
            category.ChangeNavigationName(NavigationName.DisplayedCallLogView);
            category.Parent = CategoryRoot;//分类目录添加父目录       
            category.IsShowCheckBox = false;

            DataCategoryBase category1 = new DataCategoryBase(DataCategory.WhatsApp_Export_Message, false, false);
            category1.Parent = CategoryRoot;//分类目录添加父目录
            category1.IsShowCheckBox = false;

            //先将子目录添加到窗口视图中显示
            CategoryItems.Add(category1);
            CategoryItems.Add(category);  
            CategoryItems.Add(category0);
            //再将子目录添加到二级列表中
            CategoryRoot.Child.Add(category1);
            CategoryRoot.Child.Add(category);
            CategoryRoot.Child.Add(category0);

            //注册分类改变事件
            RegistCategorySelectionChangeEvent();
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadData()
        {
            // Reuses the completion handler with success fixed to true and the backup path from
            // the module parameter, so the failure branch is never taken from this call.
            BackupAndroidTarget_CompleteEvent(true, (ModuleParameter as WhatsAppManagerParameter).CurrentBackupPath);
        }

        /// <summary>
        /// arg1 is a success flag and arg2 is the backup folder. On success the backup is parsed
        /// into detailModel, then media, messages and call logs are loaded in that order before
        /// LoadDataFinished. On failure, only LoadDataFinished runs.
        /// </summary>
        private void BackupAndroidTarget_CompleteEvent(bool arg1, string arg2)
        {
            if (arg1)
            {
                FunctionInvoke.InvokeByThread(() =>
                {

                    detailModel = _goolgeRetore.GetAndroidWhatsAppData(arg2);

                    // Media are read from the folder itself rather than from detailModel, so they
                    // load even when parsing returns null and the message and call-log loaders
                    // return early.
                    LoadMediaFile(arg2);
                    LoadMessage();
                    LoadCallLog();

                    LoadDataFinished();
                });
            }
            else
            {
                LoadDataFinished();
            }
        }

        private DataCategory TransferSupportType(FileType fileType)
        {
            // The initial value is overwritten by every branch. Any FileType other than Image,
            // Audio or Video maps to the document category, the same as Doc.
            DataCategory support = new DataCategory();
            switch (fileType)
            {
                case FileType.Image:
                    support = DataCategory.WhatsApp_Restore_Atteachment_Picture;
                    break;
                case FileType.Audio:
                    support = DataCategory.WhatsApp_Restore_Atteachment_Audio;
                    break;
                case FileType.Video:
                    support = DataCategory.WhatsApp_Restore_Atteachment_Video;
                    break;
                case FileType.Doc:
                    support = DataCategory.WhatsApp_Restore_Atteachment_Doc;
                    break;
                default:
                    support = DataCategory.WhatsApp_Restore_Atteachment_Doc;
                    break;
            }

            return support;
        }

        /// <summary>
        /// Depth-first walk: each folder's files are appended to Paths before its subfolders are
        /// visited, so Paths ends up holding every file path under the start folder.
        /// Directory.GetDirectories throws DirectoryNotFoundException when the folder does not
        /// exist.
        /// </summary>
        private void GetFolders(String path)
        {
            string[] dirs;
            string[] files;

            dirs = Directory.GetDirectories(path);
            files = Directory.GetFiles(path);

            Paths.AddRange(files);

            foreach (string dir in dirs)
            {
                GetFolders(dir);
            }
        }

        /// <summary>
        /// Resets the names, icons and unchecked state of the three reused albums before each load;
        /// SecondCategoryName gets the "export all" label.
        /// </summary>
        private void InitAttachmentList()
        {
            SecondCategoryName = GetResourceValue("WhatsApp_Restore_Export_All");

            Photos.AlbumName = GetResourceValue("WhatsApp_Restore_Export_Picture");
            Photos.IsChecked = false;
            Photos.CategoryIMG = GetImageSourceValue("SVG_WhatsApp_PictureIcon");

            Videos.AlbumName = GetResourceValue("Mover_Category_Videos");
            Videos.IsChecked = false;
            Videos.CategoryIMG = GetImageSourceValue("SVG_WhatsApp_VideoIcon");

            Files.AlbumName = GetResourceValue("WhatsApp_Restore_Export_Files");
            Files.IsChecked = false;
            Files.CategoryIMG = GetImageSourceValue("SVG_WhatsApp_FileIcon");
        }

        /// <summary>
        /// Clears the shared path list and the attachment category, then walks the media folder
        /// through InvokeByThread and builds the albums through InvokeByMainThread. The thread's
        /// completion callback also calls LoadDataFinished.
        /// </summary>
        private void LoadMediaFile(string BakcupPath)
        {
            Paths.Clear();
            InitAttachmentList();
            // First throws if CreateCategory has not added the attachment category.
            DataCategoryBase media = CategoryItems.First(j => j.CategoryType == DataCategory.WhatsApp_Restore_Atteachment);
            media.Child.Clear();

            FunctionInvoke.InvokeByThread(() =>
            {
                // For a backup at D:\Bak, the scan starts at D:\Bak\WhatsApp\Media and continues
                // downward.
                GetFolders(Path.Combine(BakcupPath, "WhatsApp", @"Media"));
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    Photos.Child.Clear();
                    Videos.Child.Clear();
                    Files.Child.Clear();

                    foreach (string item in Paths)
                    {
                        // Each path is checked again, so a file removed after the walk is skipped.
                        if (File.Exists(item))
                        {
                            // PartitionTool classifies the extension and TransferSupportType maps
                            // the result to an attachment category. For example, an extension
                            // classified as Image becomes a Picture item in Photos.
                            DataCategory filetype = TransferSupportType(PartitionTool.Instance.MatchFileCategory(Path.GetExtension(item)));
                            DataFileBase photo = null;
                            switch (filetype)
                            {
                                case DataCategory.WhatsApp_Restore_Atteachment_Picture:
                                    photo = new DataPhoto();
                                    CreatePhotos(photo, item);
                                    break;
                                case DataCategory.WhatsApp_Restore_Atteachment_Video:
                                    photo = new DataVideo();
                                    CreateVideo(photo, item);
                                    break;
                                // Audio items are built by CreateVideo and therefore join the
                                // Videos album with the video icon.
                                case DataCategory.WhatsApp_Restore_Atteachment_Audio:
                                    photo = new DataMusic();
                                    CreateVideo(photo, item);
                                    break;
                                case DataCategory.WhatsApp_Restore_Atteachment_Doc:
                                    photo = new DataDocument();
                                    CreateFiles(photo, item);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    ////添加父对象
                    Photos.Parent = media;
                    Videos.Parent = media;
                    Files.Parent = media;

                    Photos.ItemCount = Photos.Child.Count;
                    Videos.ItemCount = Videos.Child.Count;
                    Files.ItemCount = Files.Child.Count;

                    //媒体的目录添加
                    media.Child.Add(Photos);
                    media.Child.Add(Videos);
                    media.Child.Add(Files);

                    media.ItemCount = media.Child.Count;

                    // Rerunning the selection handler refreshes the button visibility and enabled
                    // state after the media tree has changed.
                    OnSelectCategoryChanged(media);
                });
            }, "LoadWhatsAppMedia", null, (result) =>
            {
                LoadDataFinished();
            });
        }

        /// <summary>
        /// Adds a picture to Photos with a placeholder icon. The file path is kept as ThumbnailUrl
        /// so OnLoadAttachment can load the real thumbnail later. OriginalData is a MediaModel
        /// whose Localpath is what GetTransferData exports.
        /// </summary>
        private void CreatePhotos(DataFileBase photo, string item)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                Photos.Child.Add(photo);
                photo.Parent = Photos;
                photo.FileName = Path.GetFileName(item);
                photo.ThumbnailUrl = item;
                photo.ThumbnailImage = GetImageSourceValue(@"IMG_Chat_Attachment_Photo");
                photo.IsShowFileName = false;
                photo.OriginalData = new MediaModel()
                {
                    FileName = Path.GetFileName(item),
                    DownloadUrl = item,  
                    Localpath = item,
                    FileType = photo.ItemType,
                };
            });
        }


        /// <summary>
        /// Used for both video and audio items. Unlike pictures and documents, no ThumbnailUrl is
        /// set, and OnLoadAttachment gives these items fixed icons.
        /// </summary>
        private void CreateVideo(DataFileBase video, string item)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                Videos.Child.Add(video);
                video.Parent = Videos;
                video.FileName = Path.GetFileName(item);
                video.ThumbnailImage = GetImageSourceValue(@"IMG_Chat_Attachment_Video");
                video.IsShowFileName = false;
                video.OriginalData = new MediaModel()
                {
                    FileName = Path.GetFileName(item),
                    DownloadUrl = item,   
                    Localpath = item,
                    FileType = video.ItemType,
                };
            });
        }

        /// <summary>
        /// The cast to DataDocument requires a document item. Unlike the other albums, file names
        /// are shown here.
        /// </summary>
        private void CreateFiles(DataFileBase doc, string item)
        {
            var file = (DataDocument)doc;
            FunctionInvoke.InvokeByMainThread(() =>
            {
                Files.Child.Add(file);
                file.Parent = Files;
                file.FileName = Path.GetFileName(item);
                file.ThumbnailUrl = item;
                file.ThumbnailImage = GetImageSourceValue(@"IMG_Chat_Attachment_Default");
                file.IsShowFileName = true;
                file.OriginalData = new MediaModel()
                {
                    FileName = Path.GetFileName(item),
                    DownloadUrl = item,
                    Localpath = item,
                    FileType = file.ItemType,
                };
            });
        }

        /// <summary>
        /// Builds one node per chat with its messages as children. It returns early when the
        /// category already has children, so a later load keeps the first result, and also when no
        /// backup was parsed.
        /// </summary>
        private void LoadMessage()
        {
            DataCategoryBase message = CategoryItems.First(j => j.CategoryType == DataCategory.WhatsApp_Export_Message);

            if (message.Child.Count > 0)
            {
                return;
            }

            if (detailModel == null)
                return;

            message.Child.Clear();

            // ItemCount starts as the parsed chat count and is reset at the end to the number of
            // chat nodes actually added.
            message.ItemCount = detailModel.ChatCollection.Count;

            FunctionInvoke.InvokeByMainThread(() =>
            {
                if (detailModel is not null)
                {
                    foreach (var item in detailModel.ChatCollection)
                    {
                        try
                        {
                            // Header node for the chat; its description comes from CreateChatDes
                            // on the last message, which is null for a chat with no messages.
                            DataChat list = new DataChat(DataCategory.WhatsApp_Export_Message)
                            {
                                ChatTimeString = item.DateTimeStr,
                                Title = item.ChatTitle,
                                ThumbnailImage = item.IconImage,
                                Descrition = CreateChatDes(item.IsGroup, item.MsgList.LastOrDefault()),
                                Parent = message,
                                OriginalData = item.OriginalData
                            };

                            message.Child.Add(list);

                            if (item.MsgList.Count > 0)
                            {
                                string lastTimeStr = "";

                                // The sender-to-brush map and the colour preset are renewed for
                                // each chat, so sender colours are assigned afresh in every group
                                // chat.
                                var dic = new Dictionary<string, Brush>();
                                ColorPreset = new List<string> { "#A5B437", "#FF2D74", "#FFC42D", "#2EE477", "#2DB3FF", "#CB2EE4" };

                                // lastAccountName and lastTimeStr carry state between consecutive
                                // messages of one chat, so sender names and date headers are not
                                // repeated.
                                string lastAccountName = "";

                                foreach (var msg in item.MsgList)
                                {
                                    if (msg.MsgText != null)
                                    {
                                        msg.MsgText = msg.MsgText.Trim();
                                    }

                                    // Unknown messages with no text are dropped entirely.
                                    if (msg.MsgType == MsgTypeEnum.Unknown && string.IsNullOrEmpty(msg.MsgText))
                                        continue;

                                    DataChat listChild = new DataChat(DataCategory.WhatsApp_Export_Message)
                                    {
                                        MsgStatus = msg.MsgStatus,
                                        IsOneself = msg.IsSend,
                                        MsgType = msg.MsgType,
                                        Duration = msg.Duration,
                                        MsgTime = msg.MsgDatetime.ToString("HH:mm")
                                    };

                                    var dateTimeStr = ConvertDateTime.ConvertDateTimeToDateText(msg.MsgDatetime);

                                    // The date text can be a resource key containing
                                    // "MessageDate"; it is then replaced by its localized text.
                                    if (dateTimeStr.Contains("MessageDate"))
                                        dateTimeStr = ResourceManager.GetResourceValue(dateTimeStr);

                                    if (item.IsGroup)
                                    {
                                        // In group chats, a received message shows its sender when
                                        // the sender or the day differs from the previous shown
                                        // message. For A, A, B on one day, names appear on the
                                        // first A and on B. A sent message resets lastAccountName,
                                        // so the next received message shows its sender again.
                                        if (msg.FromAccountName != lastAccountName || lastTimeStr != dateTimeStr)
                                        {
                                            if (listChild.IsOneself == false)
                                            {
                                                listChild.FromAccountName = msg.FromAccountName;
                                                SetMessageAccountColor(listChild, dic);
                                                lastAccountName = listChild.FromAccountName;
                                            }
                                            else
                                            {
                                                lastAccountName = "";
                                            }
                                        }
                                    }

                                    // A date header is placed only on the first message of each
                                    // day text. For example, three messages on one day and one on
                                    // the next give headers on the first and fourth messages.
                                    if (string.IsNullOrEmpty(lastTimeStr) || lastTimeStr != dateTimeStr)
                                    {
                                        listChild.ChatTimeString = dateTimeStr;
                                        lastTimeStr = dateTimeStr;
                                    }

                                    switch (msg.MsgType)
                                    {
                                        case MsgTypeEnum.Link:
                                            // A link message without link data is skipped and not
                                            // added to the chat.
                                            if (msg.Link is null)
                                                continue;

                                            listChild.ShowInfo = new ShowInfoModel()
                                            {
                                                Title = msg.Link.Title,
                                                Description = msg.Link.Summary,
                                                URL = msg.Link.Url
                                            };
                                            if (!string.IsNullOrEmpty(msg.Link.Url))
                                            {
                                                // A relative or malformed URL leaves the domain
                                                // unset and the message is still shown.
                                                if (Uri.TryCreate(msg.Link.Url, UriKind.Absolute, out Uri uri))
                                                    listChild.ShowInfo.Domain = uri.Host;
                                            }
                                            listChild.IMGBytes = msg.MsgThumbnailBytes;

                                            break;
                                        case MsgTypeEnum.LocationMessage:
                                        case MsgTypeEnum.LiveLocation:
                                            // Builds a Google Maps search URL from the message's
                                            // latitude and longitude.
                                            listChild.Location = $@"https://www.google.com/maps/search/?api=1&query={msg.Media.Latitude},{msg.Media.Longitude}";
                                            listChild.IMGBytes = msg.MsgThumbnailBytes;
                                            listChild.Img = GetImageSourceValue("IMG_Attachment_location_default");
                                            break;
                                        case MsgTypeEnum.Poll:
                                            listChild.VoteDatas = msg.VoteAndroidDatas;
                                            break;
                                        case MsgTypeEnum.File:
                                            // File messages without media are skipped.
                                            if (msg.Media is null)
                                                continue;
                                            listChild.ShowInfo = new ShowInfoModel()
                                            {
                                                Title = msg.Media.MediaName,
                                                FileSize = UnitTool.GetFileSizeString(msg.Media.FileSize, 1),
                                                Extension = CorrectStringTool.TryGetExtension(msg.Media.MediaName).Replace(".", "").ToUpper(),
                                            };

                                            // When the file has the unknown-file icon, its
                                            // extension is also stored in FileExtensions.
                                            if (msg.MsgImage == GetImageSourceValue("SVG_WhatsAppMessage_File_Unknown"))
                                            {
                                                listChild.FileExtensions = listChild.ShowInfo.Extension;
                                            }

                                            listChild.Img = msg.MsgImage;
                                            break;
                                        case MsgTypeEnum.Contact:
                                            listChild.IMGBytes = msg.IconBytes;
                                            listChild.Img = GetImageSourceValue("SVG_WhatsApp_Contact");

                                            break;
                                        case MsgTypeEnum.Audio:
                                            if (msg.Media != null)
                                            {
                                                // The audio entry's name is the Android file path's
                                                // file name without its extension, or empty without
                                                // media.
                                                listChild.FileName = CorrectStringTool.TryGetFileNameWithoutExtension(msg.Media.AndroidData.file_path);
                                            }
                                            else
                                            {
                                                listChild.FileName = "";
                                            }
                                            listChild.Img = GetImageSourceValue("SVG_WhatsApp_Audio");
                                            break;
                                        default:
                                            break;
                                    }

                                    ////图文消息
                                    if (!string.IsNullOrEmpty(msg.AttachFileName))//附件和播放按钮一起出现
                                    {
                                        // Messages with an attachment file name are marked
                                        // IsAttachment and keep AttachUri; OnLoadAttachment later
                                        // passes such items to LoadAttachment. A default photo
                                        // icon is used when the type switch set none.
                                        if (listChild.Img == null)
                                        {
                                            listChild.Img = GetImageSourceValue("SVG_WhatsApp_DefaultPhoto");
                                        }
                                        listChild.IsAttachment = true;
                                        listChild.AttacmentUrl = msg.AttachUri;
                                    }

                                    listChild.OriginalData = msg.OriginalData;

                                    listChild.MsgText = msg.MsgText;

                                    listChild.Parent = list;
                                    list.Child.Add(listChild);//添加聊天数据
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // A failure inside one chat is traced and the loop moves on. That
                            // chat's node was already added, so it keeps the messages built before
                            // the failure.
                            Trace.TraceError(ex.Message);
                            continue;
                        }
                    }
                }

                message.ItemCount = message.Child.Count;
                // Clears the loading flag once the tree is built.
                message.IsLoadingData = false;
            });
        }

        /// <summary>
        /// Builds one node per call group with its calls as children, skipping groups that have no
        /// calls. It uses the same early returns as LoadMessage.
        /// </summary>
        private void LoadCallLog()
        {
            DataCategoryBase call = CategoryItems.FirstOrDefault(j => j.CategoryType == DataCategory.WhatsApp_Export_Chat);

            if (call.Child.Count > 0)
            {
                return;
            }

            if (detailModel == null)
                return;

            call.Child.Clear();

            call.ItemCount = detailModel.CallCollection.Count;

            List<SocialCallGroupModel> CallGroupList = detailModel.CallCollection;

            FunctionInvoke.InvokeByMainThread(() =>
            {
                foreach (var item in CallGroupList)
                {
                    if (item.CallList.Count > 0)
                    {
                        DataCallLog calllog = new DataCallLog();
                        // A group without a title is labelled with the localized unknown text.
                        if (string.IsNullOrEmpty(item.CallTitle))
                        {
                            calllog.PhoneNumber = GetResourceValue("WhatsApp_Restore_Export_CallLog_UnKnown");
                        }
                        else
                        {
                            calllog.PhoneNumber = item.CallTitle;
                        }
                        calllog.Parent = call;
                        call.Child.Add(calllog);

                        foreach (var singlecall in item.CallList)
                        {
                            // Duration is cast to uint, and each call keeps its source model as
                            // OriginalData.
                            DataCallLog info = new DataCallLog(singlecall.CallType, false)
                            {
                                PhoneNumber = singlecall.PhoneNumber,//单条通话记录的手机号
                                DateTimeString = singlecall.DatetimeStr,
                                Duration = (uint)singlecall.Duration,
                                OriginalData = singlecall,
                                Parent = calllog
                            };

                            calllog.Child.Add(info);

                        }
                    }
                }
                // ItemCount ends as the number of non-empty groups, not the number of calls.
                call.ItemCount = call.Child.Count;
                call.IsLoadingData = false;
            });
        }


        /// <summary>
        /// Converts the selection for the device-transfer path into Parameter.TransferData, keyed
        /// by SelectedCategory.CategoryType. Call logs keep only each SocialCallModel's WaCall, and
        /// attachments keep only each MediaModel's local path; items of other types are dropped in
        /// these two branches. Messages pass the selected items unchanged after their messages are
        /// counted for tracing.
        /// </summary>
        private void GetTransferData()
        {
            var transferList = new Dictionary<DataCategory, List<object>>();
            List<object> widgetsList = new List<object>();
            var actualDataList = SelectedCategory.GetSelectedItem();

            if (SelectedCategory.CategoryType == DataCategory.WhatsApp_Export_Chat)
            {
                foreach (var item in actualDataList)
                {
                    var call = item as SocialCallModel;
                    if (call != null) 
                    {
                        widgetsList.Add(call.WaCall);
                    }
                }
                transferList.Add(SelectedCategory.CategoryType, widgetsList);
            }
            else if (SelectedCategory.CategoryType == DataCategory.WhatsApp_Restore_Atteachment)
            {
                TracingUserAction.Instance.SubmitAction(EventCategory.BackupPage_Click, EventAction.WaRestore_ThisClickAttachmentExportPipeline, string.Format("Count:{0};", actualDataList.Count));
                foreach (var item in actualDataList)
                {
                    if(item is MediaModel)
                    {
                        widgetsList.Add((item as MediaModel).Localpath);
                    }
                }
                transferList.Add(SelectedCategory.CategoryType, widgetsList);
            }
            else
            {
                int MessageCount = 0;
                foreach (var item in actualDataList)
                {
                    if (item is WAChat)
                    {
                        // For example, two selected chats with 10 and 5 messages report Count:15.
                        MessageCount += (item as WAChat).MessageCount;
                    }
                }
                TracingUserAction.Instance.SubmitAction(EventCategory.BackupPage_Click, EventAction.WaRestore_ClickThis_messageExportPipeline, string.Format("Count:{0};", MessageCount));
                transferList.Add(SelectedCategory.CategoryType, actualDataList);
            }
            Parameter.TransferData = transferList;
        }
        #endregion

    }
}
