/*
 * Holds one chat message for display and export: its text, type, time, direction, attachment paths
 * and status, plus avatar and preview images that load on first read. SocialChatModel fills these
 * fields when it converts source messages, and the image getters later read the paths it left.
 * Avatars come from IconPath; previews come from the thumbnail path, then the attachment path,
 * then a default chosen by MsgType. Two vCard helpers turn contact names into localized MsgText
 * through resource strings. VoteData carries one poll option and its count as text, and
 * WhatsAppChatModel groups a chat icon, name and message list.
 */
using Project.DB.WhatsApp.Model;
using Service.Export.ExportService.Android;
using System;
using Project.Enums.SocialApp;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Resource.Utilities;
using Utilities;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Utilities.WPF.Photo;


namespace Service.Export.Model.SocailModel
{
    /// <summary>
    /// Selection state comes from SelectableBase; SocialChatModel subscribes to SelectedEvent on
    /// each message it builds to keep its own checkbox in sync.
    /// </summary>
    public class SocialMsgModel : SelectableBase
    {
        internal global::Service.Export.ExportService.Android.DownloadModel DownloadedAttachment { get; set; }

        private List<SocialMsgModel> _MsgChild;
        public List<SocialMsgModel> MesChild
        {
            get { return _MsgChild; }
            set { SetProperty(ref _MsgChild, value); }
        }

        private string msgDateStr;
        public string MsgDateStr
        {
            get
            {
                // When no text was set, the getter falls back once to MsgDatetime's default
                // ToString and keeps that value.
                if (string.IsNullOrEmpty(msgDateStr))
                {
                    msgDateStr = MsgDatetime.ToString();
                }
                return msgDateStr;
            }
            set { SetProperty(ref msgDateStr, value); }
        }

        private bool isShowDate;
        public bool IsShowDate { get => isShowDate; set => SetProperty(ref isShowDate, value); }

        private bool isSend;
        public bool IsSend
        {
            get { return isSend; }
            set { SetProperty(ref isSend, value); }
        }

        private byte[] iconBytes;//Headpicture
        public byte[] IconBytes
        {
            get
            {
                // Bytes load on first read from IconPath, but only when the path names an existing
                // file; otherwise they stay null and IconImage uses the default head.
                if (iconBytes == null && !String.IsNullOrEmpty(IconPath) && IconPath.IsExistsFile())
                {
                    iconBytes = ImageHelper.GetBitmapSourceBytes(IconPath);
                }
                return iconBytes;
            }
            set { iconBytes = value; }
        }

        public string IconPath { get; internal set; }

        private ImageSource iconImage;
        public ImageSource IconImage
        {
            get
            {
                // The built image is cached, and conversion runs on the main thread; without
                // bytes, the default head is returned and not cached.
                if (iconImage != null) return iconImage;

                if (IconBytes != null)
                {
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        iconImage = ImageHelper.GetBitMapSource(IconBytes);
                    });
                    return iconImage;
                }
                else
                {
                    return DefultHead;
                }
            }
            set
            {
                SetProperty(ref iconImage, value);
            }
        }

        //Attach
        private ImageSource msgImage;
        public ImageSource MsgImage
        {
            get
            {
                // Lookup order: the cached image, a preview from the thumbnail file, a preview
                // from the attachment file, then a default by MsgType. Each file step runs only
                // when its path exists, and a null result falls through to the next step.
                if (msgImage != null) return msgImage;

                if (!String.IsNullOrEmpty(AttachThumbUri) && AttachThumbUri.IsExistsFile())
                {
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        msgImage = ImageHelper.GetSMSAttaThumbnailData(AttachThumbUri);
                    });
                    if (msgImage != null)
                    {
                        return msgImage;
                    }
                }
                if (!String.IsNullOrEmpty(AttachUri) && AttachUri.IsExistsFile())
                {
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        msgImage = ImageHelper.GetSMSAttaThumbnailData(AttachUri);
                    });
                    if (msgImage != null)
                    {
                        return msgImage;
                    }
                }


                // Defaults are not stored, so a later read tries the files again. Location picks a
                // right- or left-side picture by IsSend; contacts, files and all other types get
                // the generic file picture.
                switch (msgType)
                {
                    case MsgTypeEnum.Image:
                    case MsgTypeEnum.ImageRemark:
                        return DefultImage;
                    case MsgTypeEnum.Video:
                    case MsgTypeEnum.VideoRemark:
                        return DefultVideo;
                    case MsgTypeEnum.Location:

                        if (IsSend)
                        {
                            return DefultLocation_R;
                        }
                        else
                        {
                            return DefultLocation_L;
                        }
                    case MsgTypeEnum.RealTimeLocation:
                    case MsgTypeEnum.Contact:
                    case MsgTypeEnum.Contacts:
                    case MsgTypeEnum.File:
                    default:
                        return DefultFile;
                }

            }
            set { SetProperty(ref msgImage, value); }
        }

        private string msgText;
        public string MsgText
        {
            get
            {
                return msgText;
            }
            set
            {
                SetProperty(ref msgText, value);
            }
        }

        private byte[] _MsgThumbnailBytes;
        public byte[] MsgThumbnailBytes
        {
            get
            {
                return _MsgThumbnailBytes;
            }
            set
            {
                _MsgThumbnailBytes = value;
            }
        }

        private MsgTypeEnum msgType;
        public MsgTypeEnum MsgType
        {
            get { return msgType; }
            set { SetProperty(ref msgType, value); }
        }

        private string gifImage;
        public string VideoImage
        {
            get { return gifImage; }
            set { SetProperty(ref gifImage, value); }
        }

        private MsgStatus _msgStatus;
        public MsgStatus MsgStatus
        {
            get { return _msgStatus; }
            set { SetProperty(ref _msgStatus, value); }
        }


        /// <summary>
        /// Local attachment path used for previews and extension-based icons; MsgImage tries
        /// AttachThumbUri before this path.
        /// </summary>
        public string AttachUri { get; internal set; }
        public string AttachThumbUri { get; internal set; }

        /// <summary>
        /// 消息发送时间
        /// </summary>
        public double MsgSendDate { get; set; }
        /// <summary>
        /// Converted time used for date display and the 60-second gap check, while MsgSendDate
        /// keeps the raw source value that missed calls are matched against.
        /// </summary>
        public DateTime MsgDatetime { get; set; }
        /// <summary>
        /// Call type, used only for missed calls
        /// </summary>
        public CallEnum CallType { get; set; }
        /// <summary>
        /// 时长
        /// </summary>
        public int Duration { get; internal set; }

        /// <summary>
        /// Number of contacts in a multi-contact vCard name; only CreateWhatsAppVcard sets it.
        /// </summary>
        public int VcardCount { get; private set; }/*Display amount*/
        public string AttachFileName { get; internal set; }

        public string FromAccountName { get; internal set; }

        public WALink Link { get; set; }

        public WAMedia Media { get; set; }
        
        public ObservableCollection<VoteData> VoteAndroidDatas { get; set; }/*调查内容*/


        internal void CreateWhatsAppVcard(string attachVcardName)
        {
            if (attachVcardName.Contains("_$!<Name-Separator>!$_"))
            {
                string name = "";
                // Example: separator, Ann, separator, Bob, separator, Cy splits into an empty
                // first piece and three names. The loop stops at index 3, so name is "Ann, Bob, ",
                // trimmed to "Ann, Bob". VcardCount is 3, which is above 2, so the Etc text comes
                // before the Contacts text formatted with 3.
                string[] gropVcard = attachVcardName.Split(new string[] { "_$!<Name-Separator>!$_" }, StringSplitOptions.None);
                if (gropVcard.Length > 1)
                {
                    // The piece before the first separator is never shown, and at most two names
                    // are listed however many follow.
                    for (int i = 1; i < gropVcard.Length; i++)
                    {
                        if (i >= 3) break;
                        name += gropVcard[i] + ", ";
                    }
                    VcardCount = gropVcard.Length - 1;
                }
                MsgText = $"{name.TrimEnd(' ').TrimEnd(',')} " +
                    $"{(VcardCount > 2 ? ResourceManager.GetResourceValue("SocialDetail_Etc") : "")} " +
                    $"{ResourceManager.GetResourceValue("SocialDetail_Contacts").Format(VcardCount)}";
            }
            else
            {
                // Without the separator, the whole name fills the single-contact resource text.
                MsgText = ResourceManager.GetResourceValue("SocialDetail_Contact").Format(attachVcardName);
            }
        }
        /// <summary>
        /// Viber contacts always use the single-contact text, whatever the input holds.
        /// </summary>
        internal void CreateViberVcard(string msgText) 
        {
            MsgText = ResourceManager.GetResourceValue("SocialDetail_Contact").Format(msgText);
        }

    }
    /// <summary>
    /// Vote counts are kept as text; SocialChatModel converts them from the poll totals.
    /// </summary>
    public class VoteData
    {
        public string OptionName { get; set; }
        public string VoteCount { get; set; }
    }

    public class WhatsAppChatModel
    {
        public string chat_icon { get; set; }
        public string chat_name { get; set; }
        public List<WhatsAppMessageModel> chat_list { get; set; }
    }
}
