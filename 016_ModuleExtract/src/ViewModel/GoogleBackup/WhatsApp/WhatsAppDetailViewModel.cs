/*
 * Shows what a Google backup holds for WhatsApp as three categories and passes the user's
 * selection on to the export page. Media comes from files found on disk under the backup folder,
 * while chats and call logs come from the IGoogle service. On arrival, initionCateloge builds the
 * category tree; a worker thread then scans the media, fetches a SocialDetailModel and fills chats
 * and call logs on the UI thread. For export, the selected items are grouped into media, chat and
 * call log lists and stored on the shared extract.googleParameter before navigating to the PC or
 * device export page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Media;
using CommonServiceLocator;
using Core.PartitionScan;
using Core.PartitionScan.Enum;
using Module.Base.Enums;
using Module.Base.Model;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel;
using Module.Base.ViewModel.CommonControl.DataDisplayed;
using Module.Extract.Model;
using Project.AndroidData.Connect;
using Project.Enums;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Project.Enums.Data;
using PartitionScan.Utilities;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Resource.Utilities;
using Service.Export.Model.SocailModel;
using Service.Google;
using Service.Google.Model;
using Utilities;
using Utilities.AppTool;
using Utilities.Config;
using Utilities.Converts;
using Utilities.CorrectString;
using Utilities.ThreadInvoke;
using Utilities.UnitConversion;
using Exception = System.Exception;

namespace Module.Extract.ViewModel.GoogleBackup.WhatsApp
{
    /// <summary>
    /// Builds its tree from the base class's CategoryRoot and CategoryItems and overrides its
    /// navigation, export, selection and attachment hooks. The extract field is set only in
    /// OnNavigatedToNew, so every command handler needs that method to have run first.
    /// </summary>
    public class WhatsAppDetailViewModel : DataDisplayedViewModel
    {
        /// <summary>
        /// Set in OnNavigatedToNew by casting ModuleParameter. Its googleParameter carries the
        /// current backup, the transfer type, the transfer data and the chosen device from one page
        /// to the next.
        /// </summary>
        private ExtractModuleParameter extract;
        /// <summary>
        /// Resolved once in the constructor. Each catalogue build uses it to read the chat and call
        /// data found under the backup path.
        /// </summary>
        private readonly IGoogle _goolgeRetore;
        /// <summary>
        /// GetFolders fills this with the path of every file under the backup's Media folder.
        /// LoadMediaFile clears it first, so a rescan does not add the same files twice.
        /// </summary>
        private List<string> Paths = new List<string>();//文件路径
        /// <summary>
        /// Stays null until the background fetch in initionCateloge returns. While it is null,
        /// LoadMessage and LoadCallLog return without building anything, and the device export
        /// keeps whatever socialDetailModel the shared parameter already holds.
        /// </summary>
        private SocialDetailModel detailModel;
        public WhatsAppDetailViewModel()
        {
            DataDisplayedRegionName = "Extract_DataDisplayed_WhatsApp";
            _goolgeRetore = ServiceLocator.Current.GetInstance<IGoogle>();
        }

        /// <summary>
        /// Leaves the page for the Google backup selection page.
        /// </summary>
        public override void OnGoBackEvent()
        {
            // Unregisters the category selection handler that initionCateloge registered, so a
            // hidden page stops reacting to selection changes.
            UnregistCategorySelectionChangeEvent();
            // Clears the flag so that the next arrival on this page rebuilds the catalogue instead
            // of keeping the old tree.
            extract.googleParameter.isBack = false;
            RequestNavigate("Extract_SwitchFunction", NavigationName.Extract_GoogleBackupSelectGoogle);
            base.OnGoBackEvent();
        }

        public override void OnNavigatedToNew(NavigationContext navigationContext)
        {
            // Submits a Security tracking action first, then reads the shared parameter that every
            // other method here depends on.
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.Security);
            extract = (ExtractModuleParameter)ModuleParameter;
            extract.NavigationBarVM.IsShowBackButton = true;
            extract.NavigationBarVM.IsBackButtonEnabled = true;
            // While the shared isBack flag is set, the tree and data already loaded are kept and
            // no new scan or fetch starts.
            if (extract.googleParameter.isBack)
            {
                return;
            }
            initionCateloge();
        }

        public override void OnCommandToPC()
        {
            // Returns before any shared state changes when CheckIsRegisted fails for the to-PC
            // page type.
            if (!CheckIsRegisted(PageType.ExtractGoogleWhatsAppDetailToPC))
            {
                return;
            }

            // The selection is split into media, chat and call log lists; only categories with
            // selected items appear in the tracking label, e.g. "WhatsAppMedia,RestoreWhatsApp".
            // The keys are the categories GoolgeRestoreServer's transfers switch on.

            ResultDataManager.ClearRecord();
            //是否是备份参数
            bool isBackup = Utilities.Config.ConfigTool.Instance.GetValueOfSecondNode<bool>(CRootKey.UserInformation, CSecondNodeKey.IsbackupPC);
            // Records the PC transfer and the loaded chat model on the shared parameter, ahead of
            // the selection.
            extract.googleParameter.transferType = TransferType.ToPC;
            extract.googleParameter.socialDetailModel = detailModel;
            List<DataItemBase> lst1 = new List<DataItemBase>();
            lst1.AddRange(GetSelectData(false));
            Dictionary<DataCategory, List<object>> dic = new Dictionary<DataCategory, List<object>>();
             
            // Picture and Photos, Music and Audio, Video and Document items all go into the
            // WhatsAppMedia list. Selected items of any other type go into none of the three
            // lists. Each list holds the items' OriginalData, such as the MediaModel objects built
            // in LoadMediaFile.
            dic.Add(DataCategory.WhatsAppMedia, lst1.Where(j => j.ItemType == DataCategory.Picture || j.ItemType == DataCategory.Photos || j.ItemType == DataCategory.Music || j.ItemType == DataCategory.Audio || j.ItemType == DataCategory.Video || j.ItemType == DataCategory.Document).Select(j => j.OriginalData).ToList());
            dic.Add(DataCategory.RestoreWhatsApp, lst1.Where(j => j.ItemType == DataCategory.Chat).Select(j => j.OriginalData).ToList());
            dic.Add(DataCategory.CallLog, lst1.Where(j => j.ItemType == DataCategory.CallLog).Select(j => j.OriginalData).ToList());
            extract.googleParameter.TransferData = dic;
            var lable = "";
            // Joins the keys of the non-empty lists with commas, and the step below removes the
            // last comma.
            dic.Where(j => j.Value.Count > 0).Select(j => j.Key).ToList().ForEach(i => lable += i + ",");
            // When every list is empty the label stays empty and the Substring call is skipped.
            if (lable.Length > 0)
            {
                lable = lable.Substring(0, lable.Length - 1);
            }
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.Generate, TrackingLableType.ToPCLog, new object[] { "Click", lable });
            // When the IsbackupPC config value is true, the page goes straight to export without
            // showing the format dialog. Otherwise the dialog opens only if something is selected,
            // and the page navigates only when the dialog returns a positive result.
            if (isBackup)
            {
                RequestNavigate("Extract_SwitchFunction", NavigationName.Extract_GoogleWhatsAppExport);
            }
            else if (lst1.Any() || lst1.Any(j => j.Child.Count > 0))
            {
                DialogParameters parameters = new DialogParameters();
                // The format dialog gets the whole category dictionary, empty lists included.
                parameters.Add(DialogWindowParameter.DataTypes.ToString(), dic);
                DialogWindowResult name = OpenDialogWindowNew(Project.Enums.Control.DialogWindowName.ExportFomatView,
                    parameters);
                if (name.Result)
                {
                    RequestNavigate("Extract_SwitchFunction", NavigationName.Extract_GoogleWhatsAppExport);
                }
            }
        }

        public override void OnCommandToDevice()
        {
            // Export to device. Unlike the PC path, this path asks for the device before it checks
            // the selection and registration.
            ResultDataManager.ClearRecord();
            extract.googleParameter.transferType = TransferType.ToDevice;
            // While the background fetch has not finished, detailModel is null and the shared
            // parameter keeps its previous socialDetailModel.
            if (detailModel != null)
            {
                extract.googleParameter.socialDetailModel = detailModel;
            }
            // Closing the device dialog without a positive result ends the command with nothing
            // else changed.
            DialogWindowResult name = OpenDialogWindowNew(Project.Enums.Control.DialogWindowName.DeviceConnectionView);
            if (name.Result)
            {
                IDialogParameters ps = name.Parameters;
                AdbDevice device = ps.GetValue<AdbDevice>(DialogWindowParameter.Result.ToString());

                // The chosen device is stored on the shared parameter before any check, so it is
                // kept even if the checks below stop the command.
                extract._currentDevice = device;
                List<DataItemBase> lst1 = new List<DataItemBase>();
                lst1.AddRange(GetSelectData(false));
                // With nothing selected, a confirmation window using the
                // Not_Connect_Device_Dialog_Title resource opens and the command stops.
                if (lst1.Count == 0)
                {
                    OpenConfirmationWindow(GetResourceValue("Not_Connect_Device_Dialog_Title"),
                        ConfirmWindowButtonType.OK
                        );
                    return;
                }
                // The registration check here also receives the device's serial number.
                if (!CheckIsRegisted(PageType.ExtractGoogleWhatsAppDetailToDevice, device.SerialNumber))
                {
                    return;
                }
                Dictionary<DataCategory, List<object>> dic = new Dictionary<DataCategory, List<object>>();
                dic.Add(DataCategory.WhatsAppMedia, lst1.Where(j => j.ItemType == DataCategory.Picture || j.ItemType == DataCategory.Photos || j.ItemType == DataCategory.Music || j.ItemType == DataCategory.Audio || j.ItemType == DataCategory.Video || j.ItemType == DataCategory.Document).Select(j => j.OriginalData).ToList());
                dic.Add(DataCategory.CallLog, lst1.Where(j => j.ItemType == DataCategory.CallLog).Select(j => j.OriginalData).ToList());
                dic.Add(DataCategory.RestoreWhatsApp, lst1.Where(j => j.ItemType == DataCategory.Chat).Select(j => j.OriginalData).ToList());

                extract.googleParameter.TransferData = dic;
                var lable = "";
                dic.Where(j => j.Value.Count > 0).Select(j => j.Key).ToList().ForEach(i => lable += i + ",");
                lable = lable.Substring(0, lable.Length - 1);
                // Tracked as a Backup action, where the PC path uses Generate, with the same
                // comma-joined label.
                ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.Backup, TrackingLableType.ToPCLog, new object[] { "Click", lable });
                // When call logs are among the selection, the FilterCallLogWindow opens on the UI
                // thread with the chosen device, and export follows only on a positive result.
                // Without call logs the page navigates straight to export.
                if (dic[DataCategory.CallLog].Any())
                {
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                    DialogParameters parameters = new DialogParameters();
                        parameters.Add(DialogWindowParameter.CurrentDevice.ToString(), extract._currentDevice);
                        DialogWindowResult names = OpenDialogWindowNew(Project.Enums.Control.DialogWindowName.FilterCallLogWindow,
                            parameters);
                        if (names.Result)
                        {
                            RequestNavigate("Extract_SwitchFunction", NavigationName.Extract_GoogleWhatsAppExport);
                        }
                    });
                }
                else
                {
                    RequestNavigate("Extract_SwitchFunction", NavigationName.Extract_GoogleWhatsAppExport);
                }
            }
        }

        public override void OnItemsClickCommand(object obj)
        {
            // The base class handles the clicked item first, then the page always moves to the
            // export page.
            base.OnItemsClickCommand(obj);
            RequestNavigate("Extract_SwitchFunction", NavigationName.Extract_GoogleWhatsAppExport);
        }

        protected override void OnLoadAttachment(DataItemBase data)
        {
            // After the base handling, photo, music, video and document items get a thumbnail
            // built from their ThumbnailUrl. LoadMediaFile sets that URL to the local file path.
            // Chat items that carry an attachment are passed to LoadAttachment, and other item
            // types get only the base handling.
            base.OnLoadAttachment(data);
            switch (data.ItemType)
            {
                case DataCategory.Photos:
                case DataCategory.Picture:

                    var photodata = data as DataPhoto;
                    if (photodata != null || photodata != null)
                    {
                        // The thumbnail is assigned inside a main-thread call, so the bound image
                        // property changes on the UI thread.
                        FunctionInvoke.InvokeByMainThread(() => { photodata.ThumbnailImage = GetThumbnail(photodata.ThumbnailUrl); });
                    }
                    break;
                case DataCategory.Audio:
                case DataCategory.Music:
                    var Audiodata = data as DataMusic;
                    if (Audiodata != null || Audiodata != null)
                    {
                        FunctionInvoke.InvokeByMainThread(() => { Audiodata.ThumbnailImage = GetThumbnail(Audiodata.ThumbnailUrl); });
                    }
                    break;
                case DataCategory.Video:
                    var Videodata = data as DataVideo;
                    if (Videodata != null || Videodata != null)
                    {
                        FunctionInvoke.InvokeByMainThread(() => { Videodata.ThumbnailImage = GetThumbnail(Videodata.ThumbnailUrl); });
                    }

                    break;
                case DataCategory.Document:
                    var documentdata = data as DataDocument;
                    if (documentdata != null || documentdata != null)
                    {
                        FunctionInvoke.InvokeByMainThread(() => { documentdata.ThumbnailImage = GetThumbnail(documentdata.ThumbnailUrl); });
                    }

                    break;
                case DataCategory.Chat:
                    var itemdata = data as DataChat;
                    if (itemdata != null)
                    {
                        // Only chats that LoadMessage marked with IsAttachment trigger attachment
                        // loading.
                        if (itemdata.IsAttachment)
                        {
                            LoadAttachment(itemdata);
                        }
                    }
                    break;
            }
        }

        private void initionCateloge()
        {
            // Resets the base state and the category list, so each build starts from an empty
            // tree.
            ResetProperty();
            CategoryItems.Clear();
            IsShowToDevice = true;
            var profile = extract.googleParameter.CurrentGoogleBackup;
            // The flag given to the call log and chat categories is true when the backup is not
            // marked Decrypted. It is forced to false when WhatsApp/Databases/db/msgstore.db
            // exists under the backup path. For example, a backup marked not decrypted but holding
            // that file gets false.
            bool decrypted = !extract.googleParameter.CurrentGoogleBackup.Decrypted;
            if (new FileInfo($"{extract.googleParameter.CurrentGoogleBackup.BackupPath}/{@"WhatsApp/Databases/db/msgstore.db"}").Exists)
            {
                decrypted = false;
            }

            CategoryRoot.CategoryName = extract.googleParameter.CurrentGoogleBackup.name;
            // The media category is always built with false, whatever the backup state.
            DataCategoryBase media = new DataCategoryBase(DataCategory.Media, false);
            media.Parent = CategoryRoot;
            CategoryItems.Add(media);
            DataCategoryBase callog = new DataCategoryBase(DataCategory.CallLog, decrypted,false);
            callog.Parent = CategoryRoot;
            DataCategoryBase message = new DataCategoryBase(DataCategory.Chat, decrypted, false);
            message.Parent = CategoryRoot;
            CategoryItems.Add(callog);
            CategoryItems.Add(message);
                // Each category is both listed in CategoryItems and added under CategoryRoot with
                // its Parent set, so the list and the tree hold the same objects.
                CategoryRoot.Child.Add(media);
            CategoryRoot.Child.Add(callog);
            CategoryRoot.Child.Add(message);

            //注册类型改变
            RegistCategorySelectionChangeEvent();
            // Worker thread. After a one-second pause it starts LoadMediaFile, which returns at
            // once because it starts its own thread. It then fetches the WhatsApp data
            // synchronously from the backup path.
            FunctionInvoke.InvokeByThread(() =>
            {
                Thread.Sleep(1000);
                LoadMediaFile();
                detailModel = _goolgeRetore.GetGoogleWhatsAppData(extract.googleParameter.CurrentGoogleBackup.BackupPath);
                // When the fetch returns null, chats and call logs stay empty and this branch's
                // call to LoadDataFinished never runs. The media thread still makes its own call
                // to LoadDataFinished.
                if (detailModel != null)
                {
                    // Chats and then call logs are built on the UI thread. The lambda passed as
                    // third argument calls EncryptionChanged on the backup and LoadDataFinished.
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        LoadMessage();
                        LoadCallLog();
                    }, null, () =>
                       {

                           extract.googleParameter.CurrentGoogleBackup.EncryptionChanged();
                           LoadDataFinished();
                       });
                }
            });
        }

        protected override void OnSelectCategoryChanged(DataCategoryBase category)
        {
            // A category marked encrypted does not reach the base handler. Instead, the WhatsApp
            // password dialog opens with the current backup passed under the CurrentDevice key.
            if (category.IsEncryted)
            {
                DialogParameters parameter = new DialogParameters();
                parameter.Add(DialogWindowParameter.CurrentDevice.ToString(), extract.googleParameter.CurrentGoogleBackup);
                FunctionInvoke.InvokeByMainThread(() =>
               {
                   if (OpenDialogWindow(DialogWindowName.DialogWhatsPassword, parameter))
                   {
                       // After a successful password entry the page navigates to this same detail
                       // page. If isBack is false there, the catalogue is rebuilt and the data
                       // read again.
                       RequestNavigate("Extract_SwitchFunction", NavigationName.Extract_GoogleWhatsAppDetail);
                   }
               });
            }
            else
            {
                base.OnSelectCategoryChanged(category);
            }
        }

        /// <summary>
        /// 加载媒体文件
        /// </summary>
        private void LoadMediaFile()
        {
            Paths.Clear();
            // First throws if no Media category exists, and initionCateloge always adds one before
            // calling this.
            DataCategoryBase media = CategoryItems.First(j => j.CategoryType == DataCategory.Media);
            media.Child.Clear();
            // Runs on a worker thread named LoadWhatsAppMedia, and its result callback calls
            // LoadDataFinished.
            FunctionInvoke.InvokeByThread(() =>
                {
                    ImageSource image = GetImageSourceValue("IMG_Data_FileType_Photo_Grid");
                    // Scans BackupPath/files/Media recursively. If the folder cannot be read,
                    // GetFolders traces the error, Paths stays empty and the media count ends at
                    // zero.
                    GetFolders(Path.Combine(extract.googleParameter.CurrentGoogleBackup.BackupPath, "files", "Media"));
                    //分类和线程处理
                    foreach (var item in Paths)
                    {
                        if (File.Exists(item))
                        {
                            // The file extension is matched to a FileType and then mapped by
                            // TransferSupportType, which returns the enum's default value for any
                            // type it does not map.
                            DataCategory category = TransferSupportType(PartitionTool.Instance.MatchFileCategory(Path.GetExtension(item)));
                            DataFileBase file = null;
                            switch (category)
                            {
                                case DataCategory.Picture:
                                    file = new DataPhoto();
                                    break;
                                case DataCategory.Video:
                                    file = new DataVideo();
                                    break;
                                case DataCategory.Music:
                                    file = new DataMusic();
                                    break;
                                case DataCategory.Document:
                                    file = new DataDocument();
                                    break;
                                // A category outside these four cases skips the file, and no item
                                // is added for it.
                                default:
                                    continue;
                            }

                            // The item is added and named on the worker thread, while its
                            // thumbnail URL and placeholder image are set through a main-thread
                            // call.
                            media.Child.Add(file);
                            file.Parent = media;
                            file.FileName = Path.GetFileName(item);
                            FunctionInvoke.InvokeByMainThread(() =>
                            {
                                file.ThumbnailUrl = item;
                                file.ThumbnailImage = image;
                            });
                            file.IsShowFileName = false;
                            // The local path serves as both DownloadUrl and Localpath. This
                            // MediaModel is the OriginalData that the export commands put into the
                            // WhatsAppMedia list.
                            file.OriginalData = new MediaModel()
                            {
                                FileName = Path.GetFileName(item),
                                DownloadUrl = item,
                                Localpath = item,
                                FileType = file.ItemType
                            };
                        }
                    }

                    // Once every path has been handled, loading ends and the count becomes the
                    // number of items added. The selection handler then runs for media; media was
                    // built with false, so it reaches the base handler.
                    media.IsLoadingData = false;
                    media.ItemCount = media.Child.Count;
                    OnSelectCategoryChanged(media);
                }, "LoadWhatsAppMedia",
                null, result =>
                {

                    LoadDataFinished();
                });
        }

        /// <summary>
        /// 加载聊天记录
        /// </summary>
        private void LoadMessage()
        {
            DataCategoryBase message = CategoryItems.First(j => j.CategoryType == DataCategory.Chat);
            // Returns without change if chats were already built or the data is not loaded yet, so
            // a second call adds no duplicates.
            if (message.Child.Count > 0)
            {
                return;
            }
            if (detailModel == null)
            {
                return;
            }
            message.Child.Clear();
            // Starts as the total number of chats in the model and is replaced by the number of
            // entries actually added once the loop finishes.
            message.ItemCount = detailModel.ChatCollection.Count();
             FunctionInvoke.InvokeByMainThread(() =>
                   {
                       if (detailModel != null)
                       {
                           foreach (SocialChatModel model in detailModel.ChatCollection)
                           {
                               DataChat item = new DataChat(DataCategory.Chat);
                               item.ChatTimeString = model.DateTimeStr;

                               item.Title = model.ChatTitle;


                               (item as DataFileBase).ThumbnailImage = model.IconImage;
                               // The chat's description is built from its last message, or from
                               // null when the chat has no messages.
                               item.Descrition = CreateChatDes(model.IsGroup, model.MsgList.LastOrDefault());

                               item.Parent = message;
                               (item as DataItemBase).OriginalData = model.OriginalData;
                               message.Child.Add(item);
                               //显示详细聊天记录
                               if (model.MsgList.Count > 0)
                               {
                                   // Per-chat state: the last date shown, the sender-to-brush map
                                   // given to SetMessageAccountColor, and the last sender named.
                                   // All three start fresh for each chat.
                                   string lastDate = "";
                                   Dictionary<string, Brush> dic = new Dictionary<string, Brush>();
                                   // ColorPreset is set to the same six colors again for every
                                   // chat that has messages.
                                   ColorPreset = new List<string>() { "#A5B437", "#FF2D74", "#FFC42D", "#2EE477", "#2DB3FF", "#CB2EE4" };
                                   string lastAccount = "";
                                   foreach (SocialMsgModel msg in model.MsgList)
                                   {
                                       if (msg.MsgText != null)
                                       {
                                           msg.MsgText = msg.MsgText.Trim();
                                       }
                                       // A message is skipped only when its type is None and its
                                       // trimmed text is empty.
                                       if (!(msg.MsgType == MsgTypeEnum.None && string.IsNullOrEmpty(msg.MsgText)))
                                       {
                                           DataChat detailitem = new DataChat(DataCategory.Chat);

                                           detailitem.MsgStatus = msg.MsgStatus;
                                           detailitem.IsOneself = msg.IsSend;
                                           detailitem.MsgType = msg.MsgType;
                                           detailitem.Duration = msg.Duration;
                                           // 24-hour time, so a message sent at 2:05 PM shows
                                           // 14:05.
                                           detailitem.MsgTime = msg.MsgDatetime.ToString("HH:mm");
                                           //时间转换
                                           string dateStr = ConvertDateTime.ConvertDateTimeToDateText(msg.MsgDatetime);
                                           // ConvertDateTimeToDateText may return a resource key
                                           // containing MessageDate. Such a key is replaced by its
                                           // resource text, and any other value is used as it is.
                                           if (dateStr.Contains("MessageDate"))
                                           {
                                               dateStr = ResourceManager.GetResourceValue(dateStr);
                                           }
                                           if (model.IsGroup)
                                           {
                                               //群聊显示发言人姓名
                                               if (msg.FromAccountName != lastAccount || lastDate != dateStr)
                                               {
                                                   if (!detailitem.IsOneself)
                                                   {
                                                       detailitem.FromAccountName = msg.FromAccountName;
                                                       SetMessageAccountColor(detailitem, dic);
                                                       lastAccount = detailitem.FromAccountName;
                                                   }
                                                   else
                                                   {
                                                       lastAccount = "";
                                                   }
                                               }
                                           }

                                           // A date header goes only on the first message of each
                                           // date. Three messages on one day followed by one on
                                           // the next day give headers on the first and the
                                           // fourth.
                                           if (string.IsNullOrEmpty(lastDate) || lastDate != dateStr)
                                           {
                                               detailitem.ChatTimeString = dateStr;
                                               lastDate = dateStr;
                                           }

                                           switch (msg.MsgType)
                                           {
                                               case MsgTypeEnum.Link:
                                                   // A link message without link data is dropped with
                                                   // continue and never added to the chat.
                                                   if (msg.Link == null)
                                                   {
                                                       continue;
                                                   }
                                                   detailitem.ShowInfo = new ShowInfoModel()
                                                   {
                                                       Title = msg.Link.Title,
                                                       Description = msg.Link.Summary,
                                                       URL = msg.Link.Url,
                                                   };
                                                   // Only the host is shown as the domain, e.g. a link
                                                   // to a page on example.org shows "example.org". A
                                                   // relative or malformed URL leaves the domain unset.
                                                   if (Uri.TryCreate(msg.Link.Url, UriKind.Absolute, out Uri uri))
                                                   {
                                                       detailitem.ShowInfo.Domain = uri.Host;
                                                   }
                                                   detailitem.IMGBytes = msg.MsgThumbnailBytes;

                                                   break;
                                               case MsgTypeEnum.Location:
                                               case MsgTypeEnum.SharingLocation:
                                                   // Builds a Google Maps search URL from the media
                                                   // latitude and longitude and adds the location
                                                   // placeholder image.
                                                   detailitem.Location = $"https://www.google.com/maps/search/?api=1&query={msg.Media.Latitude},{msg.Media.Longitude}";
                                                   detailitem.IMGBytes = msg.MsgThumbnailBytes;
                                                   detailitem.Img = GetImageSourceValue("IMG_Attachment_location_default");
                                                   break;
                                               case MsgTypeEnum.Vote:
                                                   detailitem.VoteDatas = msg.VoteAndroidDatas;
                                                   break;
                                               case MsgTypeEnum.File:
                                                   // A file message without media data is dropped with
                                                   // continue.
                                                   if (msg.Media == null)
                                                   {
                                                       continue;
                                                   }
                                                   detailitem.ShowInfo = new ShowInfoModel()
                                                   {
                                                       Title = msg.Media.MediaName,
                                                       FileSize = UnitTool.GetFileSizeString(msg.Media.FileSize, 1),
                                                       Extension = CorrectStringTool.TryGetExtension(msg.Media.MediaName).Replace(".", "").ToUpper()
                                                   };
                                                   // When the message image is the unknown-file icon,
                                                   // the extension text is also stored in
                                                   // FileExtensions.
                                                   if (msg.MsgImage == GetImageSourceValue("SVG_WhatsAppMessage_File_Unknown"))
                                                       detailitem.FileExtensions = detailitem.ShowInfo.Extension;
                                                  
                                                   detailitem.Img = msg.MsgImage;
                                                   break;
                                               case MsgTypeEnum.VCard:
                                                   detailitem.IMGBytes = msg.IconBytes;
                                                   detailitem.Img = GetImageSourceValue("SVG_WhatsApp_Contact");

                                                   break;
                                               case MsgTypeEnum.Audio:
                                                   if (msg.Media != null)
                                                   {
                                                       // The audio item's FileName is the Android file
                                                       // path's name without its extension.
                                                       detailitem.FileName = CorrectStringTool.TryGetFileNameWithoutExtension(msg.Media.AndroidData.file_path);
                                                   }
                                                   detailitem.Img = GetImageSourceValue("SVG_WhatsApp_Audio");
                                                   break;
                                           }

                                           // For a message with an attachment name, the default
                                           // photo image is used if no image was set above.
                                           // IsAttachment is set so that OnLoadAttachment later
                                           // calls LoadAttachment for it.
                                           if (!string.IsNullOrEmpty(msg.AttachFileName))
                                           {
                                               //带附件加载默认图
                                               if (detailitem.Img == null)
                                               {
                                                   detailitem.Img = GetImageSourceValue("SVG_WhatsApp_DefaultPhoto");
                                               }
                                               detailitem.IsAttachment = true;
                                               detailitem.AttacmentUrl = msg.AttachUri;
                                           }
                                           detailitem.OriginalData = msg.OriginalData;
                                           detailitem.MsgText = msg.MsgText;
                                           detailitem.Parent = item;
                                           item.Child.Add(detailitem);
                                       }
                                   }
                               }
                           }
                       }
                       // Runs after the loop, so the count equals the number of chat entries
                       // added.
                       message.ItemCount = message.Child.Count;
                       message.IsLoadingData = false;
                   });
        }

        /// <summary>
        /// 加载通话记录
        /// </summary>
        private void LoadCallLog()
        {
            // Called from the UI-thread lambda in initionCateloge, right after LoadMessage, and
            // guarded the same way against reloading and missing data.
            DataCategoryBase callogBase = CategoryItems.FirstOrDefault(j => j.CategoryType == DataCategory.CallLog);
            if (callogBase.Child.Count > 0)
            {
                return;
            }

            if (detailModel == null)
            {
                return;
            }
            callogBase.Child.Clear();
            callogBase.ItemCount = detailModel.CallCollection.Count();
                    foreach (var model in detailModel.CallCollection)
                    {
                        // Entries without calls are skipped. If the model has five entries and two
                        // have no calls, the final count is three.
                        if (model.CallList.Count > 0)
                        {
                            // The parent item carries only the title as its phone number, and each
                            // call becomes a child item with its own type, number, time, duration
                            // and original model.
                            DataCallLog item = new DataCallLog();
                            item.PhoneNumber = model.CallTitle;
                            item.Parent = callogBase;
                            callogBase.Child.Add(item);
                            foreach (var callModel in model.CallList)
                            {
                                DataCallLog datacallog = new DataCallLog(callModel.CallType, false);
                                datacallog.PhoneNumber = callModel.PhoneNumber;

                                datacallog.DateTimeString = callModel.DatetimeStr;
                                // The duration is cast to uint to fit the item's field.
                                datacallog.Duration = (uint)callModel.Duration;
                                datacallog.OriginalData = callModel;
                                datacallog.Parent = item;
                                item.Child.Add(datacallog);
                            }
                        }
                    }
                    callogBase.ItemCount = callogBase.Child.Count;
            // The final count is written back to the backup object so it is kept beyond this page.
            extract.googleParameter.CurrentGoogleBackup.CallCount = callogBase.ItemCount;
            callogBase.IsLoadingData = false;
        }

        /// <summary>
        /// Maps IMG to Picture, MusicImg to Music, MP4 to Video and Document to Document. Every
        /// other FileType returns the enum's default value.
        /// </summary>
        private DataCategory TransferSupportType(FileType fileType)
        {
            DataCategory item = new DataCategory();
            switch (fileType)
            {
                case FileType.IMG:
                    item = DataCategory.Picture;
                    break;
                case FileType.MusicImg:
                    item = DataCategory.Music;
                    break;
                case FileType.MP4:
                    item = DataCategory.Video;
                    break;
                case FileType.Document:
                    item = DataCategory.Document;
                    break;
            }
            return item;
        }

        /// <summary>
        /// 加载文件夹列表
        /// </summary>
        /// <param name="path"></param>
        private void GetFolders(string path)
        {
            // Works depth first. A folder's own files are added before its subfolders are visited.
            // An exception skips the rest of that folder's subtree and is only traced, and paths
            // already added are kept.
            try
            {
                string[] dir = Directory.GetDirectories(path); //文件夹列表         
                string[] file = Directory.GetFiles(path); //文件列表
                Paths.AddRange(file);
                foreach (string f in dir) //遍历文件夹
                {
                    GetFolders(f);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("get dir failed! message : {0} ,path : {1}", e.Message, path);
            }
        }
        /// <summary>
        /// The override has an empty body, so the trash command does nothing on this page.
        /// </summary>
        public override void OnCommandToTrash()
        {
        }
    }
}
