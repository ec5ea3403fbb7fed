/*
 * Holds one chat or chat message for display, with text, timing, sender, image and attachment
 * data, and turns checked messages back into platform chat records for saving or restoring. The
 * setters for ChatDateTime, Duration and IMGBytes keep derived display fields in step with the
 * value set: the date and time strings, a trimmed duration string and the attachment flag. Search
 * reads from _cacheChild and puts the matches into Child. GetSelectedItem prefers _cacheChild when
 * it is not null, so a checked message that a search left out of Child is still collected.
 * Selection rebuilds an SMS, WhatsApp or Line chat object that holds only the chosen messages,
 * while a Hangouts chat passes through whole.
 */
using DB.AndroidDataBase.Model.InfomationModel;
using Project.DB.WhatsApp.Model;
using Project.Enums.Data;
using Project.Enums.SocialApp;
using Resource.Utilities;
using Service.Android;
using Service.Apple;
using Service.Export;
using Service.Export.Model.SocailModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace Module.Base.Model.DataDisplayed.Data
{
    /// <summary>
    /// 聊天数据
    /// </summary>
    public class DataChat : DataFileBase
    {
        private string _Title;

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }

        private RichTextBox mutAttachment;

        /// <summary>
        /// 附件显示
        /// </summary>
        public RichTextBox MutAttachment
        {
            get { return mutAttachment; }
            set { SetProperty(ref mutAttachment, value); }
        }

        private string _descrition;

        /// <summary>
        /// Fb描述
        /// </summary>
        public string Descrition
        {
            get { return _descrition; }
            set { SetProperty(ref _descrition, value); }
        }

        /// <summary>
        /// 附件列表
        /// </summary>
        public ObservableCollection<DataChat> Attachments { get; private set; }
        /// <summary>
        /// Shown until Duration is first set; the Duration setter replaces it.
        /// </summary>
        public string DurationString { get; private set; } = "--";
        int _duration;
        public int Duration
        {
            get { return _duration; }
            set
            {
                // The "c" format gives [-][d.]hh:mm:ss, so 75 seconds becomes "00:01:15" and 3725
                // seconds becomes "01:02:05".
                DurationString = TimeSpan.FromSeconds(value).ToString("c");
                // A leading "00:" means under one hour and is cut, so "00:01:15" shows as "01:15".
                // Values of an hour or more keep their full form, as do a day or more
                // ("1.01:00:00" for 90000) and negative values ("-00:00:05"), because none of them
                // starts with "00:".
                if (DurationString.Substring(0, 3) == "00:")
                {
                    DurationString = DurationString.Remove(0, 3);
                }
                _duration = value;
            }
        }

        private string _msgText;

        /// <summary>
        /// 文本信息
        /// </summary>
        public string MsgText
        {
            get { return _msgText; }
            set { SetProperty(ref _msgText, value); }
        }

        private MsgStatus _msgStatus;

        /// <summary>
        /// 发送状态 是否读取
        /// </summary>
        public MsgStatus MsgStatus
        {
            get { return _msgStatus; }
            set { SetProperty(ref _msgStatus, value); }
        }

        private string _time;

        /// <summary>
        /// 发送时间 Android
        /// </summary>
        public string MsgTime
        {
            get { return _time; }
            set { SetProperty(ref _time, value); }
        }


        public int OtherType { get; set; }

        DateTime chatDateTime;

        /// <summary>
        /// 发送时间
        /// </summary>
        public DateTime ChatDateTime
        {
            get { return chatDateTime; }
            set
            {
                // Both display strings are refreshed each time ChatDateTime is set, before the
                // value is stored. The date uses month-day-year order and the time string adds a
                // 24-hour clock. Setting either string directly afterwards overrides it until the
                // next ChatDateTime assignment.
                ChatDateString = value.ToString("MM-dd-yyyy");
                ChatTimeString = value.ToString("MM-dd-yyyy HH:mm:ss");
                SetProperty(ref chatDateTime, value);
            }
        }
        private string chatDateString;

        /// <summary>
        /// 发送时间 日期
        /// </summary>
        public string ChatDateString
        {
            get { return chatDateString; }
            set { SetProperty(ref chatDateString, value); }
        }

        private string _ChatTimeString;
        /// <summary>
        /// 发送时间 字符串显示
        /// </summary>
        public string ChatTimeString
        {
            get { return _ChatTimeString; }
            set { SetProperty(ref _ChatTimeString, value); }
        }


        private bool _IsOneself;

        /// <summary>
        /// 是否为发送方
        /// </summary>
        public bool IsOneself
        {
            get { return _IsOneself; }
            set { SetProperty(ref _IsOneself, value); }
        }

        private ImageSource _Img;

        /// <summary>
        /// 图片
        /// </summary>
        public ImageSource Img
        {
            get { return _Img; }
            set { SetProperty(ref _Img, value); }
        }

        private bool _IsAttachment;

        /// <summary>
        /// 是否有附件
        /// </summary>
        public bool IsAttachment
        {
            get { return _IsAttachment; }
            set { SetProperty(ref _IsAttachment, value); }
        }

        private bool _isAndroidMessage;

        /// <summary>
        /// 是否为Android SMS
        /// </summary>
        public bool isAndroidMessage
        {
            get { return _isAndroidMessage; }
            set { SetProperty(ref _isAndroidMessage, value); }
        }

        /// <summary>
        /// A message counts as text until MsgType is set to something else.
        /// </summary>
        private MsgTypeEnum _MsgType = MsgTypeEnum.Text;
        /// <summary>
        /// 类型
        /// </summary>
        public MsgTypeEnum MsgType
        {
            get { return _MsgType; }
            set { SetProperty(ref _MsgType, value); }
        }

        private string _location;
        /// <summary>
        /// 位置信息
        /// </summary>
        public string Location
        {
            get { return _location; }
            set { SetProperty(ref _location, value); }
        }

        /// <summary>
        /// 提示信息
        /// </summary>
        public ShowInfoModel ShowInfo { get; set; }

        string _attacmentUrl;
        /// <summary>
        /// FB分享的链接
        /// </summary>
        public string AttacmentUrl
        {
            get { return _attacmentUrl; }
            set { SetProperty(ref _attacmentUrl, value); }
        }

        private string _fromAccountName;

        /// <summary>
        /// 发送人昵称
        /// </summary>
        public string FromAccountName
        {
            get { return _fromAccountName; }
            set { SetProperty(ref _fromAccountName, value); }
        }

        private Brush _fromAccounColor;

        /// <summary>
        /// 发送人用户名字颜色
        /// </summary>
        public Brush FromAccounColor
        {
            get { return _fromAccounColor; }
            set { SetProperty(ref _fromAccounColor, value); }
        }

        ObservableCollection<VoteData> voteDatas;

        /// <summary>
        /// 调查表
        /// </summary>
        public ObservableCollection<VoteData> VoteDatas
        {
            get { return voteDatas; }
            set { SetProperty(ref voteDatas, value); }
        }

        private byte[] _imgBytes;

        /// <summary>
        /// 图片数据
        /// </summary>
        public byte[] IMGBytes
        {
            get { return _imgBytes; }
            set
            {
                // IsAttachment follows the image bytes: any non-null array, even an empty one,
                // marks the message as having an attachment, and null clears the flag.
                IsAttachment = value != null;
                SetProperty(ref _imgBytes, value);
            }
        }

        /// <summary>
        /// 有消息类型的构造
        /// </summary>
        /// <param name="category">消息体类型</param>
        public DataChat(DataCategory category)
        {
            // The category decides which branch GetSelectedItem takes. Attachments starts empty so
            // callers can add to it without a null check.
            ItemType = category;
            Attachments = new ObservableCollection<DataChat>();
        }

        /// <summary>
        /// 不区分大小写匹配数据
        /// </summary>
        /// <param name="searchText">搜索关键字</param>
        protected override void OnSearchData(string searchText)
        {
            // When the chat itself matches, every cached child is shown. The method then returns
            // without filtering the children and without calling base.OnSearchData.
            if (IsMatchSearch(searchText))
            {
                Child.AddRange(_cacheChild);
                return;
            }
            // Otherwise each cached child is kept if it matches, or if its own search leaves it
            // with at least one matching child.
            foreach (DataItemBase item in _cacheChild)
            {
                if (item.IsMatchSearch(searchText))
                {
                    Child.Add(item);
                }
                else
                {
                    item.SearchData(searchText);
                    if (item.Child.Count > 0)
                    {
                        Child.Add(item);
                    }
                }
            }
            base.OnSearchData(searchText);
        }

        /// <summary>
        /// 不区分大小写模糊查询信息
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public override bool IsMatchSearch(string searchText)
        {
            // Both sides are lowercased, so "Hello" finds "hello world". searchText must not be
            // null because ToLower is called on it. Null text fields count as no match, and only
            // MsgText, Descrition and Title are searched.
            searchText = searchText.ToLower();
            if ((MsgText?.ToLower().Contains(searchText) ?? false)
                || (Descrition?.ToLower().Contains(searchText) ?? false)
                || (Title?.ToLower().Contains(searchText) ?? false))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取选中需要保存和恢复的数据集
        /// </summary>
        /// <param name="isDeleted">是否已经删除</param>
        /// <param name="limitCount">限制获取数量 -1 获取全部</param>
        /// <returns></returns>
        public override List<object> GetSelectedItem(bool isDeleted, int limitCount = -1)
        {
            //判断列当前为没有选中 是直接返回，不需要看子集
            if (IsChecked == false)
            {
                return new List<object>();
            }
            // Each branch below adds at most one object: a chat record holding only the chosen
            // messages, added only if at least one message was chosen. Categories not handled
            // below return this list empty.
            List<object> resultList = new List<object>();
            //是否为短信类型
            if (ItemType == DataCategory.Message)
            {
                //IOS设备
                if (OriginalData is IMBSMSChat iosSMS)
                {
                    // A new IMBSMSChat is built from the original, and its SmsMessage list is
                    // emptied and then refilled with the selected messages. Each selected child's
                    // OriginalData must be an IMBSMSChat.Types.Message, or the cast throws.
                    IMBSMSChat temp = new IMBSMSChat(iosSMS);
                    temp.SmsMessage.Clear();
                    // _cacheChild, when present, is the list search reads from, so checked
                    // messages hidden by the current filter are still collected. Child is the
                    // fallback when no cache exists.
                    if (_cacheChild == null)
                    {
                        //获取选中的数据
                        foreach (var child in Child)
                        {
                            // A child is taken only when checked. With isDeleted true it must also
                            // be marked deleted; with isDeleted false every checked child is
                            // taken, deleted or not.
                            if (child.IsChecked == true)
                            {
                                //如果是已删除，则判断该数据是否已经删除
                                if (isDeleted && child.IsDeleted || !isDeleted)
                                {
                                    temp.SmsMessage.Add((IMBSMSChat.Types.Message)child.OriginalData);
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (var child in _cacheChild)
                        {
                            if (child.IsChecked == true)
                            {
                                //如果是已删除，则判断该数据是否已经删除
                                if (isDeleted && child.IsDeleted || !isDeleted)
                                {
                                    temp.SmsMessage.Add((IMBSMSChat.Types.Message)child.OriginalData);
                                }
                            }
                        }
                    }
                    // The rebuilt chat is returned only when something was chosen, so a checked
                    // chat with no eligible messages yields an empty list.
                    if (temp.SmsMessage.Count > 0)
                        resultList.Add(temp);
                }
                else if (OriginalData is SMSChatDALModel andSMS)
                {
                    // Android SMS follows the same pattern on a Clone of SMSChatDALModel, whose
                    // MessageList is cleared and refilled with SMSMessageDALModel items.
                    SMSChatDALModel temp = andSMS.Clone();
                    temp.MessageList.Clear();
                    //如果不存在子项则使用父项数据下子项为空case
                    if (_cacheChild == null)
                    {
                        //获取选中的数据
                        foreach (var child in Child)
                        {
                            if (child.IsChecked == true)
                            {
                                //如果是已删除，则判断该数据是否已经删除
                                if (isDeleted && child.IsDeleted || !isDeleted)
                                {
                                    temp.MessageList.Add((SMSMessageDALModel)child.OriginalData);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Applies the same checked and deleted rule as the Child loop above, this
                        // time to the cached list.
                        _cacheChild.ForEach(item =>
                        {
                            if (item.IsChecked == true)
                            {
                                //如果是已删除，则判断该数据是否已经删除
                                if (isDeleted && item.IsDeleted || !isDeleted)
                                {
                                    temp.MessageList.Add((SMSMessageDALModel)item.OriginalData);
                                }
                            }
                        });
                    }
                    if (temp.MessageList.Count > 0)
                        resultList.Add(temp);
                }
            }
            //是否为WA
            else if (ItemType == DataCategory.WhatsApp || ItemType == DataCategory.WhatsApp_Export_Message)
            {
                // A WhatsApp chat arrives either as a WAChatDALModel or as a WAChat, and each is
                // rebuilt the same way with its own message type.
                if (OriginalData is WAChatDALModel andWA)
                {
                    WAChatDALModel temp = andWA.Clone();
                    temp.MsgModelList.Clear();
                    //如果不存在子项则使用父项数据下子项为空case
                    if (_cacheChild == null)
                    {
                        //获取选中的数据
                        foreach (var child in Child)
                        {
                            if (child.IsChecked == true)
                            {
                                //如果是已删除，则判断该数据是否已经删除
                                if (isDeleted && child.IsDeleted || !isDeleted)
                                {
                                    temp.MsgModelList.Add((WAMessageModel)child.OriginalData);
                                }
                            }
                        }
                    }
                    else
                    {
                        _cacheChild.ForEach(item =>
                        {
                            if (item.IsChecked == true)
                            {
                                //如果是已删除，则判断该数据是否已经删除
                                if (isDeleted && item.IsDeleted || !isDeleted)
                                {
                                    temp.MsgModelList.Add((WAMessageModel)item.OriginalData);
                                }
                            }
                        });
                    }
                    if (temp.MsgModelList.Count > 0)
                        resultList.Add(temp);
                }
                else if (OriginalData is WAChat waChat)
                {
                    // For WAChat the isDeleted flag is not applied: every checked message is
                    // taken.
                    WAChat temp = waChat.Clone();
                    temp.Messages.Clear();
                    if (_cacheChild == null)
                    {
                        //获取选中的数据
                        foreach (var child in Child)
                        {
                            if (child.IsChecked == true)
                            {
                                temp.Messages.Add((WAMessage)child.OriginalData);
                            }
                        }
                    }
                    else
                    {
                        foreach(var child in _cacheChild)
                        {
                            if (child.IsChecked == true)
                            {
                                temp.Messages.Add((WAMessage)child.OriginalData);
                            }
                        }
                    }
                    if (temp.Messages.Count > 0)
                        resultList.Add(temp);
                }
            }
            //是否为Line
            else if (ItemType == DataCategory.Line)
            {
                // Line chats follow the Android pattern, using LineChatDALModel and
                // LineMessageModel.
                if (OriginalData is LineChatDALModel lineModel)
                {
                    LineChatDALModel temp = lineModel.Clone();
                    temp.MsgModelList.Clear();
                    //如果不存在子项则使用父项数据下子项为空case
                    if (_cacheChild == null)
                    {
                        //获取选中的数据
                        foreach (var child in Child)
                        {
                            if (child.IsChecked == true)
                            {
                                //如果是已删除，则判断该数据是否已经删除
                                if (isDeleted && child.IsDeleted || !isDeleted)
                                {
                                    temp.MsgModelList.Add((LineMessageModel)child.OriginalData);
                                }
                            }
                        }
                    }
                    else
                    {
                        _cacheChild.ForEach(item =>
                        {
                            if (item.IsChecked == true)
                            {
                                //如果是已删除，则判断该数据是否已经删除
                                if (isDeleted && item.IsDeleted || !isDeleted)
                                {
                                    temp.MsgModelList.Add((LineMessageModel)item.OriginalData);
                                }
                            }
                        });
                    }
                    if (temp.MsgModelList.Count > 0)
                        resultList.Add(temp);
                }
            }
            else if (ItemType == DataCategory.Google_Hangouts)
            {
                // A Hangouts chat is added whole from OriginalData once it has passed the check at
                // the top. Which of its messages are checked is not looked at.
                resultList.Add(OriginalData);
            }
            return resultList;
        }
    }

    /// <summary>
    /// 提示信息
    /// </summary>
    public class ShowInfoModel
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 大小
        /// </summary>
        public string FileSize { get; set; }
        /// <summary>
        /// 附件类型
        /// </summary>
        public string Extension { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 域名
        /// </summary>
        public string Domain { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public string URL { get; set; }
    }

    /// <summary>
    /// 聊天内容附件
    /// </summary>
    public class DataChatAttachment : DataFileBase
    {
        /// <summary>
        /// 附件类型
        /// </summary>
        public AttachmentType Type { get; set; }
    }

}
