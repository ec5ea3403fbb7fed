/*
 * Shows the chats, call logs and media files of a WhatsApp backup folder and hands the user's
 * selection to an export-to-PC or restore-to-device flow. Navigation must come first, because
 * OnNavigatedToNew stores the recovery parameter that both commands use. When that parameter asks
 * for a reload, the page builds three categories: messages, calls and media. A worker thread then
 * parses the backup into detailModel, scans the media folder and builds the item trees on the main
 * thread. Both commands sort the selected items into a dictionary with three keys, store it on the
 * shared recovery parameter, and navigate to the extract page.
 */
using Core.PartitionScan.Enum;
using Google.Protobuf;
using Module.Base.Model;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel.CommonControl.DataDisplayed;
using PartitionScan.Utilities;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Project.AndroidData.Connect;
using Project.Enums;
using Project.Enums.Control;
using Project.Enums.Data;
using Service.Export;
using Service.Export.Model.SocailModel;
using Service.Google;
using Service.Google.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Utilities.ThreadInvoke;
using Utilities.Config;
using Utilities.WPF.Photo;
using Module.Recover.Model;
using Resource;
using Utilities.UnitConversion;
using Service.Android.Connection;
using Utilities;
using Utilities.Converts;
using Utilities.CorrectString;
using NavigationRegionName = Project.Enums.Control.RegionNames;

namespace Module.Recover.ViewModel.Analysis.WhatsApp
{
    public class WhatsAppDataDisPlayViewModel : DataDisplayedViewModel
    {
        /// <summary>
        /// Resolved from the service locator in the constructor. Its GetAndroidWhatsAppData call
        /// turns the backup folder into the detailModel that feeds the message and call trees.
        /// </summary>
        private readonly IGoogle _goolgeRetore;
        /// <summary>
        /// Refreshed from the Android connection on every navigation to this page.
        /// </summary>
        private string DeviceIPAndPort { get; set; }
        /// <summary>
        /// Set only in OnNavigatedToNew as a cast of ModuleParameter. Both commands dereference it,
        /// so they depend on navigation having run first.
        /// </summary>
        private RecoverModuleParameter recoverModuleParameter { get; set; }
        /// <summary>
        /// Parsed backup content. It is written on the worker thread and read by LoadMessage and
        /// LoadCallLog. Both commands pass it on to the recovery parameter. It stays null until
        /// parsing ends, or if parsing returns nothing.
        /// </summary>
        private SocialDetailModel detailModel;
        #region 构造函数
        /// <summary>
        /// Flat list of every file under the media folder. GetFolders fills it recursively and
        /// LoadMediaFile clears it at the start of each scan.
        /// </summary>
        List<string> Paths = new List<string>();
        /// <summary>
        /// Backup folder last passed to BackupAndroidTarget_CompleteEvent. OnCommandToDevice copies
        /// it back into BackupPath so the restore step reads the folder this page displayed.
        /// </summary>
        string SourcrPath = "";
        /// <summary>
        /// Only resolves the service and names the display region. No data is read until
        /// navigation.
        /// </summary>
        public WhatsAppDataDisPlayViewModel()
        {
            _goolgeRetore = CommonServiceLocator.ServiceLocator.Current.GetInstance<IGoogle>();
            DataDisplayedRegionName = "Recover_DataDisplayed_WhatsApp";
        }
        #endregion
        #region 重写方法
        public override void OnCommandToPC()
        {
            // The tracking event is sent before the registration check, so a click is recorded
            // even when the check stops the command.
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.RecoverClickCommandToPC, TrackingLableType.Feature, "Click", GetTrackingOfSelectCategory());
            if (!CheckIsRegisted(PageType.RecoverToPCPage, recoverModuleParameter.DeviceRecoverParameter.DeviceNumber))
            {
                return;
            }
            // Read before any state changes. It decides later whether the export format dialog is
            // skipped.
            bool ExtractIsOpen = ConfigTool.Instance.GetValueOfSecondNode<bool>(CRootKey.Common, CSecondNodeKey.ExtractIsOpen);
            // Marks the PC target; OnCommandToDevice sets the same flag to true.
            recoverModuleParameter.IsToDevice = false;
            #region 转储备份界面
            // Attached even when null, unlike OnCommandToDevice, which only overwrites it with a
            // non-null model.
            recoverModuleParameter.whatsAppRecoveryParameter.socialDetailModel = detailModel;
            #endregion
            #region 转储备份界面
            var Items = new List<DataItemBase>();
            Items.AddRange(GetSelectData(false));
            Dictionary<DataCategory, List<object>>
                    TransferData = new Dictionary<DataCategory, List<object>>();
            // Photos, videos, audio and documents all go under one media key, so the transfer step
            // treats every media file as one group; the keys are those GoolgeRestoreServer reads.
            TransferData.Add(DataCategory.RestorePhoto, Items.Where(j => (j.ItemType == DataCategory.Photo|| j.ItemType == DataCategory.Video || j.ItemType == DataCategory.Audio
           || j.ItemType == DataCategory.Document)).Select(j => j.OriginalData).ToList());
            // All three keys are added even when their lists are empty, so readers can index each
            // key without checking. Example: selecting two photos, one video and three chats gives
            // RestorePhoto three entries, RestoreWhatsApp three and CallLog none. Selected items
            // of any other type land under no key.
            TransferData.Add(DataCategory.RestoreWhatsApp, Items.Where(j => j.ItemType == DataCategory.Message).Select(j => j.OriginalData).ToList());
            TransferData.Add(DataCategory.CallLog, Items.Where(j => j.ItemType == DataCategory.CallLog).Select(j => j.OriginalData).ToList());

            // The recovery parameter is updated here, before any dialog. A later cancel leaves it
            // holding this selection.
            recoverModuleParameter.whatsAppRecoveryParameter.TransferData = TransferData;
            #endregion
            // With extraction enabled in config, the format dialog is skipped and the page
            // navigates straight on.
            if (ExtractIsOpen)
            {
                RequestNavigate(NavigationRegionName.Recover_SwitchFunction, NavigationName.ExtractPage);
            }
            else
            {
                // With an empty selection, this branch neither opens a dialog nor navigates.
                if (Items.Any() || Items.Any(j => j.Child.Count > 0))
                {
                    DialogParameters parameters = new DialogParameters();
                    parameters.Add(DialogWindowParameter.DataTypes.ToString(), TransferData);
                    // The page navigates only when the dialog result is confirmed. Cancelling
                    // keeps the user on this page.
                    if (OpenDialogWindowNew(DialogWindowName.ExportFomatView, parameters, "", true).Result)
                    {
                        RequestNavigate(NavigationRegionName.Recover_SwitchFunction, NavigationName.ExtractPage);
                    }
                }
            }
        }

        public override void OnCommandToDevice()
        {
            // Here the registration check runs before the tracking event, the reverse of
            // OnCommandToPC, so a refused click sends no event.
            if (!CheckIsRegisted(PageType.RecoverToPhonePage, recoverModuleParameter.DeviceRecoverParameter.DeviceNumber))
            {
                return;
            }
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.RecoverClickCommandToPhone, TrackingLableType.Feature, "Click", GetTrackingOfSelectCategory());
            recoverModuleParameter.whatsAppRecoveryParameter.BackupPath = SourcrPath;
            recoverModuleParameter.IsToDevice = true;
            // A null model is not written, so any model already on the parameter is kept.
            if (detailModel != null)
            {
                recoverModuleParameter.whatsAppRecoveryParameter.socialDetailModel = detailModel;
            }
            // The device is chosen before the selection is checked. With nothing selected, the
            // user picks a device first and is then shown the confirmation window.
            DialogWindowResult chooseDeviceResult = OpenDialogWindowNew(DialogWindowName.ChooseDeviceWindow, "", true);
            if (!chooseDeviceResult.Result)
            {
                return;
            }

            // The chosen device comes back under the Result key of the dialog parameters and is
            // stored for the restore step.
            AdbDevice AdbDevice = chooseDeviceResult.Parameters.GetValue<AdbDevice>(DialogWindowParameter.Result.ToString());
            recoverModuleParameter.whatsAppRecoveryParameter._currentDevice = AdbDevice;

            var Items = new List<DataItemBase>();
            Items.AddRange(GetSelectData(false));
            // With no selected items the command shows a confirmation window and stops, leaving
            // TransferData from any earlier call on the parameter.
            if (Items.Count == 0)
            {
                OpenConfirmationWindow(GetResourceValue("Not_Connect_Device_Dialog_Title"));
                return;
            }
            Dictionary<DataCategory, List<object>>
                       TransferData = new Dictionary<DataCategory, List<object>>();
            TransferData.Add(DataCategory.RestorePhoto, Items.Where(j => (j.ItemType == DataCategory.Photo || j.ItemType == DataCategory.Audio || j.ItemType == DataCategory.Video || j.ItemType == DataCategory.Document)).Select
                (j => j.OriginalData).ToList());
            TransferData.Add(DataCategory.CallLog, Items.Where(j => j.ItemType == DataCategory.CallLog).Select(j => j.OriginalData).ToList());
            TransferData.Add(DataCategory.RestoreWhatsApp, Items.Where(j => j.ItemType == DataCategory.Message).Select(j => j.OriginalData).ToList());
            recoverModuleParameter.whatsAppRecoveryParameter.TransferData = TransferData;

            // Restoring messages goes through the app install dialog for the chosen device. Media
            // and call logs alone navigate directly.
            if (TransferData[DataCategory.RestoreWhatsApp].Any())
            {
                // The dialog is opened through the main-thread invoker. Navigation happens only
                // when the dialog result is confirmed.
                FunctionInvoke.InvokeByMainThread(() =>
                 {
                     DialogParameters parameters = new DialogParameters();
                     parameters.Add(DialogWindowParameter.Device_InstallAppWindow_Device.ToString(), recoverModuleParameter.whatsAppRecoveryParameter._currentDevice);
                     if (OpenDialogWindowNew(DialogWindowName.RecoverAppInstall, parameters, "", true).Result)
                     {
                         RequestNavigate(NavigationRegionName.Recover_SwitchFunction, NavigationName.ExtractPage);
                     }
                 });
            }
            else
            {
                RequestNavigate(NavigationRegionName.Recover_SwitchFunction, NavigationName.ExtractPage);
            }
        }

        public override void OnNavigatedToNew(NavigationContext navigationContext)
        {
            // The cast below must come before any command runs, since both commands read
            // recoverModuleParameter.
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.UnlockExploreClickBookmark);
            recoverModuleParameter = (RecoverModuleParameter)ModuleParameter;
            DeviceIPAndPort = AndroidConnect.Instance.GetDeviceIpAndPort;
            // Shows the to-device button. SetSelectionTip separately keeps it disabled after each
            // selection update.
            IsShowToDevice = true;

            recoverModuleParameter.NavigationBarVM.IsShowBackButton = true;
            recoverModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            // Without this flag, navigating back to the page keeps the existing categories and
            // items instead of rebuilding them.
            if (recoverModuleParameter.whatsAppRecoveryParameter.IsNeedReadData)
            {
                // CreateCategory must come first, because the load methods look up the categories
                // by type with First, which throws when a category is missing.
                CreateCategory();
                LoadData();
            }
        }

        public override void OnItemsClickCommand(object obj)
        {
            base.OnItemsClickCommand(obj);
            // Opens the detail page in the Extract region after the base has handled the click,
            // not in the Recover region used by the other navigations.
            RequestNavigate(NavigationRegionName.Extract_SwitchFunction, NavigationName.ExtractDetailPage);
        }

        /// <summary>
        /// The page shows no trash button; the base asks every data page for this command.
        /// </summary>
        public override void OnCommandToTrash()
        {
        }

        public override void SetSelectionTip()
        {
            base.SetSelectionTip();
            // Whatever the base computed, the to-device command ends disabled after every
            // selection tip update.
            IsToDeviceEnabled = false;
        }
        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            // Going back always returns to the recovery step page, after the base's own back
            // handling.
            RequestNavigate(NavigationRegionName.Recover_SwitchFunction, NavigationName.RecoverStepPage);
        }
        #endregion
        #region 加载资源
        /// <summary>
        /// Fills in display data when the base asks for an item's attachment. Media items get a
        /// thumbnail built from ThumbnailUrl, which LoadMediaFile set to the file's path. Chat
        /// items are passed on only when flagged as attachments. Every other type is ignored.
        /// </summary>
        protected override void OnLoadAttachment(DataItemBase data)
        {
            base.OnLoadAttachment(data);
            switch (data.ItemType)
            {
                case DataCategory.Photo:
                    var photodata = data as DataPhoto;
                    if (photodata != null && photodata is DataPhoto)
                    {
                        // The image is assigned on the main thread, since ThumbnailImage is an
                        // ImageSource shown by the view.
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            photodata.ThumbnailImage = (ImageSource)GetThumbnail(photodata.ThumbnailUrl);
                        });
                    }
                    break;
                case DataCategory.Audio:
                    var Audiodata = data as DataMusic;
                    if (Audiodata != null && Audiodata is DataMusic)
                    {
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            Audiodata.ThumbnailImage = (ImageSource)GetThumbnail(Audiodata.ThumbnailUrl);
                        });
                    }
                    break;
                case DataCategory.Video:
                    var Videodata = data as DataVideo;
                    if (Videodata != null && Videodata is DataVideo)
                    {
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            Videodata.ThumbnailImage = (ImageSource)GetThumbnail(Videodata.ThumbnailUrl);
                        });
                    }
                    break;
                case DataCategory.Document:
                    var documentdata = data as DataDocument;
                    if (documentdata != null && documentdata is DataDocument)
                    {
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            documentdata.ThumbnailImage = (ImageSource)GetThumbnail(documentdata.ThumbnailUrl);
                        });
                    }
                    break;
                case DataCategory.Message:
                    {
                        var Data_Chat = data as DataChat;
                        // Only message items flagged as attachments in LoadMessage (locations, or
                        // messages with an attached file name) reach LoadAttachment.
                        if (Data_Chat != null && Data_Chat.IsAttachment)
                        {
                            LoadAttachment(Data_Chat);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the category tree from scratch. The root is named after the connected device,
        /// and three fresh categories replace any old ones. They are added to both lists in the
        /// order Message, Call, Media, which is their display order. The selection-change handlers
        /// are registered only after all children exist.
        /// </summary>
        private void CreateCategory()
        {
            ResetProperty();
            CategoryItems.Clear();
            CategoryRoot.CategoryName = AndroidConnect.Instance.GetDevice.DeviceInfo.deviceName;

            DataCategoryBase Media = new DataCategoryBase(DataCategory.Media);
            Media.Parent = CategoryRoot;

            DataCategoryBase Call = new DataCategoryBase(DataCategory.CallLog);
            Call.Parent = CategoryRoot;

            DataCategoryBase Message = new DataCategoryBase(DataCategory.Message);
            Message.Parent = CategoryRoot;
            CategoryItems.Add(Message);
            CategoryItems.Add(Call);
            CategoryItems.Add(Media);
            CategoryRoot.Child.Add(Message);
            CategoryRoot.Child.Add(Call);
            CategoryRoot.Child.Add(Media);
            RegistCategorySelectionChangeEvent();
        }
        /// <summary>
        /// Always takes the success branch of BackupAndroidTarget_CompleteEvent, using the backup
        /// path stored on the recovery parameter.
        /// </summary>
        void LoadData()
        {
            RecoverModuleParameter moduleParameter = (RecoverModuleParameter)ModuleParameter;
            BackupAndroidTarget_CompleteEvent(true, moduleParameter.whatsAppRecoveryParameter.BackupPath);

        }
        /// <summary>
        /// On success, remembers the folder and does all loading on a worker thread. Parsing has to
        /// come before LoadMessage and LoadCallLog, since both return early while detailModel is
        /// null. On failure it only signals that loading finished.
        /// </summary>
        private void BackupAndroidTarget_CompleteEvent(bool arg1, string arg2)
        {
            if (arg1)
            {
                SourcrPath = arg2;
                FunctionInvoke.InvokeByThread(() =>
                {
                    detailModel = _goolgeRetore.GetAndroidWhatsAppData(arg2);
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
        /// <summary>
        /// Builds a two-level tree: one entry per chat under the Message category, and one entry
        /// per displayable message under each chat. It returns early when the category already has
        /// children, so a second call on the same tree adds nothing. The first ItemCount is the
        /// chat count, set before the main-thread build; the final value is the number of chat
        /// entries actually added.
        /// </summary>
        private void LoadMessage()
        {
            DataCategoryBase Message = CategoryItems.First(j => j.CategoryType == DataCategory.Message);
            if (Message.Child.Count > 0)
            {
                return;
            }
            if (detailModel == null)
            {
                return;
            }
            Message.Child.Clear();
            Message.ItemCount = detailModel.ChatCollection.Count();
            FunctionInvoke.InvokeByMainThread(() =>
            {
                if (detailModel != null)
                {
                    //显示在左边的联系人列表
                    foreach (SocialChatModel Chat in detailModel.ChatCollection)
                    {
                        DataChat chat = new DataChat(DataCategory.Message);
                        chat.ChatTimeString = Chat.DateTimeStr;
                        chat.Title = Chat.ChatTitle;
                        chat.ThumbnailImage = Chat.IconImage;
                        // The chat's description comes from its last message, whatever its type,
                        // or from null when the chat has no messages.
                        chat.Descrition = CreateChatDes(Chat.IsGroup, Chat.MsgList.LastOrDefault());
                        chat.Parent = Message;
                        chat.OriginalData = Chat.OriginalData;
                        Message.Child.Add(chat);
                        if (Chat.MsgList.Count > 0)
                        {
                            // Per-chat tracking state. CurrentMsgTime holds the last date header
                            // and CurrentIsOneself the last shown sender, so each one appears only
                            // when it changes.
                            string CurrentMsgTime = "";
                            // Created fresh for each chat, so any name-to-brush entries
                            // SetMessageAccountColor records start empty per chat.
                            Dictionary<string, Brush> AccountNameColorDics =
                                                             new Dictionary<string, Brush>();
                            ColorPreset = new List<string>()
                            {
                                "#A5B437","#FF2D74","#FFC42D","#2EE477","#2DB3FF","#CB2EE4"
                            };
                            string CurrentIsOneself = "";
                            foreach (var msg in Chat.MsgList)
                            {
                                // Trimming comes before the empty check, so text messages that
                                // contain only whitespace are dropped.
                                if (msg.MsgText != null)
                                {
                                    msg.MsgText = msg.MsgText.Trim();
                                }
                                if (msg.MsgType == MsgTypeEnum.文本 && string.IsNullOrEmpty(msg.MsgText))
                                {
                                    continue;
                                }
                                DataChat Dchat = new DataChat(DataCategory.Message);
                                Dchat.MsgStatus = msg.MsgStatus;
                                Dchat.IsOneself = msg.IsSend;
                                Dchat.MsgType = msg.MsgType;
                                Dchat.Duration = msg.Duration;
                                // Time of day in 24-hour form, for example 14:05. The date text
                                // below is used for the date headers.
                                Dchat.MsgTime = msg.MsgDatetime.ToString("HH:mm");
                                string Time = msg.MsgDatetime.ConvertDateTimeToDateText();
                                // ConvertDateTimeToDateText may return a resource key containing
                                // MessageDate, which is swapped for its localized text. Headers
                                // are compared on the resolved text.
                                if (Time.Contains("MessageDate"))
                                {
                                    Time = Resource.Utilities.ResourceManager.GetResourceValue(Time);
                                }
                                if (Chat.IsGroup)
                                {
                                    // Example in a group: A, A, then B on the same day. The first
                                    // message shows A and the date, the second shows nothing
                                    // extra, and the third shows B. A message from the user clears
                                    // CurrentIsOneself, so A's name shows again after it.
                                    if (msg.FromAccountName != CurrentIsOneself || CurrentMsgTime != Time)
                                    {
                                        if (!Dchat.IsOneself)
                                        {
                                            Dchat.FromAccountName = msg.FromAccountName;
                                            SetMessageAccountColor(Dchat, AccountNameColorDics);
                                            CurrentIsOneself = Dchat.FromAccountName;
                                        }
                                        else
                                        {
                                            CurrentIsOneself = "";
                                        }
                                    }
                                }
                                if (string.IsNullOrEmpty(CurrentMsgTime) || CurrentMsgTime != Time)
                                {
                                    Dchat.ChatTimeString = Time;
                                    CurrentMsgTime = Time;
                                }
                                // A Url message without a Link, or a File message without Media,
                                // is skipped entirely by continue and never added. Text and other
                                // unhandled types pass through with no extra data.
                                switch (msg.MsgType)
                                {
                                    case MsgTypeEnum.Url:
                                        {
                                            if (msg.Link == null)
                                            {
                                                continue;
                                            }
                                            Dchat.ShowInfo = new ShowInfoModel()
                                            {
                                                Title = msg.Link.Title,
                                                Description = msg.Link.Summary,
                                                URL = msg.Link.Url,
                                            };
                                            Uri uriResult;
                                            // Domain is set only when the link parses as an
                                            // absolute URI. Relative or malformed text leaves it
                                            // unset.
                                            if (!string.IsNullOrEmpty(msg.Link.Url) && Uri.TryCreate(msg.Link.Url, UriKind.Absolute, out uriResult))
                                            {
                                                Dchat.ShowInfo.Domain = uriResult.Host;
                                            }
                                            Dchat.Img = ImageHelper.GetBitMapSource(msg.MsgThumbnailBytes, 100);
                                        }
                                        break;
                                    case MsgTypeEnum.GPS:
                                        {
                                            Dchat.IsAttachment = true;
                                            // The location becomes a map search query built from
                                            // latitude and longitude. GPS and LiveGPS are handled
                                            // the same way, and the default location image is used
                                            // when the thumbnail bytes yield no image.
                                            Dchat.Location = $@"https://www.google.com/maps/search/?api=1&query={msg.Media.Latitude},{msg.Media.Longitude}";
                                            Dchat.Img = ImageHelper.GetBitMapSource(msg.MsgThumbnailBytes, 100);
                                            if (Dchat.Img == null)
                                            {
                                                Dchat.Img = GetImageSourceValue(ImageNameKey.IMG_Attachment_location_default);
                                            }
                                        }
                                        break;
                                    case MsgTypeEnum.LiveGPS:
                                        {
                                            Dchat.IsAttachment = true;
                                            Dchat.Location = $@"https://www.google.com/maps/search/?api=1&query={msg.Media.Latitude},{msg.Media.Longitude}";
                                            Dchat.Img = ImageHelper.GetBitMapSource(msg.MsgThumbnailBytes, 100);
                                            if (Dchat.Img == null)
                                            {
                                                Dchat.Img = GetImageSourceValue(ImageNameKey.IMG_Attachment_location_default);
                                            }
                                        }
                                        break;
                                    case MsgTypeEnum.Vote:
                                        {
                                            Dchat.VoteDatas = msg.VoteAndroidDatas;
                                        }
                                        break;
                                    case MsgTypeEnum.File:
                                        {
                                            if (msg.Media == null)
                                            {
                                                continue;
                                            }
                                            // The extension comes from the media name with its dot
                                            // removed and in upper case; for example, report.pdf
                                            // gives PDF. FileExtensions is set only when the
                                            // message carries the unknown-file image.
                                            Dchat.ShowInfo = new ShowInfoModel() { Title = msg.Media.MediaName, FileSize = msg.Media.FileSize.GetFileSizeString(1), Extension = msg.Media.MediaName.TryGetExtension().Replace(".", "").ToUpper() };
                                            if (msg.MsgImage == GetImageSourceValue("SVG_WhatsAppMessage_File_Unknown"))
                                            {
                                                Dchat.FileExtensions = Dchat.ShowInfo.Extension;
                                            }
                                            Dchat.Img = msg.MsgImage;
                                        }
                                        break;
                                    case MsgTypeEnum.Contact:
                                        {
                                            // The contact image is decoded from the icon bytes,
                                            // with the contact icon as fallback when decoding
                                            // yields null.
                                            Dchat.Img = ImageHelper.GetBitMapSource(msg.IconBytes, 48);
                                            if (Dchat.Img == null)
                                            {
                                                Dchat.Img = GetImageSourceValue(ImageNameKey.SVG_WhatsApp_Contact);
                                            }
                                        }
                                        break;
                                    case MsgTypeEnum.Voice:
                                        {

                                            // This reads the file path of the voice note's media,
                                            // leaving the name empty when Media or its data is missing.
                                            Dchat.FileName = msg.Media?.AndroidData?.file_path.TryGetFileNameWithoutExtension();
                                            Dchat.Img = GetImageSourceValue(ImageNameKey.SVG_WhatsApp_Audio);
                                        }
                                        break;
                                }
                                // This check applies to every message type. Any message with an
                                // attached file name is flagged as an attachment pointing at
                                // AttachUri. The default photo is used only when the type handling
                                // above set no image.
                                if (!string.IsNullOrEmpty(msg.AttachFileName))
                                {
                                    if (Dchat.Img == null)
                                    {
                                        Dchat.Img = GetImageSourceValue(ImageNameKey.SVG_WhatsApp_DefaultPhoto);
                                    }
                                    Dchat.IsAttachment = true;
                                    Dchat.AttacmentUrl = msg.AttachUri;
                                }
                                Dchat.OriginalData = msg.OriginalData;
                                Dchat.MsgText = msg.MsgText;
                                Dchat.Parent = chat;
                                chat.Child.Add(Dchat);
                            }
                        }
                    }
                }

                // Replaces the provisional count with the number of chat entries built.
                Message.ItemCount = Message.Child.Count;
                Message.IsLoadingData = false;
            });
        }
        /// <summary>
        /// Builds call logs in two levels: a group node per call group, titled with the group's
        /// title and stored as PhoneNumber, and one node per call under it. It shares LoadMessage's
        /// early returns for an already-filled category or a null model.
        /// </summary>
        void LoadCallLog()
        {
            DataCategoryBase Call = CategoryItems.FirstOrDefault(j => j.CategoryType == DataCategory.CallLog);
            if (Call.Child.Count > 0)
            {
                return;
            }
            if (detailModel == null)
            {
                return;
            }
            Call.Child.Clear();
            // Provisional count of all groups. Empty groups are skipped below, so the final count
            // can be lower; for example, 5 groups with 1 empty give 5 here and 4 at the end.
            Call.ItemCount = detailModel.CallCollection.Count;
            List<SocialCallGroupModel> CallGroupList = detailModel.CallCollection;
            FunctionInvoke.InvokeByMainThread(() =>
            {
                foreach (SocialCallGroupModel callGroup in CallGroupList)
                {
                    if (callGroup.CallList.Count > 0)
                    {
                        DataCallLog dataCallGroup = new DataCallLog();
                        dataCallGroup.PhoneNumber = callGroup.CallTitle;
                        dataCallGroup.Parent = Call;
                        Call.Child.Add(dataCallGroup);
                        foreach (SocialCallModel call in callGroup.CallList)
                        {
                            DataCallLog group = new DataCallLog(call.CallType, false);
                            group.PhoneNumber = call.PhoneNumber;
                            group.DateTimeString = call.DatetimeStr;
                            // The call's duration is converted to uint for the display model.
                            group.Duration = (uint)call.Duration;
                            group.OriginalData = call;
                            group.Parent = dataCallGroup;
                            dataCallGroup.Child.Add(group);
                        }
                    }
                }
                Call.ItemCount = Call.Child.Count;
                Call.IsLoadingData = false;
            });
        }
        /// <summary>
        /// Clears the path list and the media category at once, then scans on a worker thread and
        /// builds items on the main thread. The completion callback signals that loading finished.
        /// Each file's OriginalData becomes a MediaModel, and these are the objects gathered under
        /// RestorePhoto by the commands.
        /// </summary>
        void LoadMediaFile(string BakcupPath)
        {
            Paths.Clear();
            DataCategoryBase Media = CategoryItems.First(j => j.CategoryType == DataCategory.Media);
            Media.Child.Clear();
            FunctionInvoke.InvokeByThread(() =>
            {
                // The media folder is looked for directly under the backup folder first, then
                // under WhatsApp/Media. If neither exists, GetFolders adds nothing and the
                // category ends empty.
                string MditryPath = Path.Combine(BakcupPath, "Media");
                if (!Directory.Exists(MditryPath))
                {
                    MditryPath = Path.Combine(BakcupPath, "WhatsApp", "Media");
                }
                GetFolders(MditryPath);
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    foreach (var path in Paths)
                    {
                        // Each collected path is checked again before an item is created, so a
                        // file missing at this point is left out.
                        if (File.Exists(path))
                        {
                            // The extension is matched to a file type and then mapped to a display
                            // category, which decides the item class created below.
                            DataCategory IconImageType = TransferSupportType(PartitionTool.Instance.MatchFileCategory(Path.GetExtension(path)));
                            DataFileBase Data = null;
                            switch (IconImageType)
                            {
                                case DataCategory.Photo:
                                    Data = new DataPhoto();
                                    break;
                                case DataCategory.Video:
                                    Data = new DataVideo();
                                    break;
                                case DataCategory.Audio:
                                    Data = new DataMusic();
                                    break;
                                case DataCategory.Document:
                                    Data = new DataDocument();
                                    break;
                                default:
                                    continue;
                            };
                            Media.Child.Add(Data);
                            Data.Parent = Media;
                            Data.FileName = Path.GetFileName(path);
                            Data.ThumbnailUrl = path;
                            Data.IsShowFileName = false;
                            // The local path serves as both download URL and local path. FileType
                            // copies the created item's ItemType.
                            Data.OriginalData = new MediaModel() 
                            { 
                                FileName = Path.GetFileName(path), 
                                DownloadUrl = path, 
                                Localpath = path, 
                                FileType = Data.ItemType 
                            };
                        }
                    }
                    Media.IsLoadingData = false;
                    Media.ItemCount = Media.Child.Count;
                    // The base is told about the media category only after its items and count are
                    // in place.
                    OnSelectCategoryChanged(Media);
                });
            }, "LoadWhatsAppMedia", null, (bool result) =>
            {
                LoadDataFinished();
            });
        }
        /// <summary>
        /// Depth-first walk: a folder's files are added before its subfolders are visited. For
        /// example, Media with a.jpg and a subfolder Images holding b.jpg yields a.jpg then
        /// Images/b.jpg. A missing path adds nothing.
        /// </summary>
        void GetFolders(string path)
        {
            if (!Directory.Exists(path))
            {
                return;
            }
            string[] dirctorys = Directory.GetDirectories(path);
            string[] files = Directory.GetFiles(path);
            Paths.AddRange(files);
            foreach (string diry in dirctorys)
            {
                GetFolders(diry);
            }
        }

        /// <summary>
        /// Maps a scanner file type to a display category. Image, audio and video map one to one.
        /// Document and every other value map to Document, so files with unrecognised extensions
        /// are listed as documents.
        /// </summary>
        DataCategory TransferSupportType(FileType fileType)
        {
            DataCategory SupportType = DataCategory.Unknown;
            switch (fileType)
            {
                case FileType.Image:
                    SupportType = DataCategory.Photo;
                    break;
                case FileType.Audio:
                    SupportType = DataCategory.Audio;
                    break;
                case FileType.Video:
                    SupportType = DataCategory.Video;
                    break;
                case FileType.Document:
                    SupportType = DataCategory.Document;
                    break;
                default:
                    SupportType = DataCategory.Document;
                    break;
            }
            return SupportType;

        }
        #endregion
    }
}
