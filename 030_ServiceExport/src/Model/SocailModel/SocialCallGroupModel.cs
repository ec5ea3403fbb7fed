/*
 * Groups the calls made with one contact and keeps the group's three-state check in step with its
 * calls. Checking or unchecking the group copies the state to every call through SetSelectState,
 * which raises no event back. Each call's SelectedEvent in turn recounts the calls and sets the
 * group to true, false or null under IsStop, so the group does not push that result down again.
 * CallList must be assigned before IsChecked changes, since both paths read it.
 */
using Project.DB.WhatsApp.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities.WPF.Photo;

namespace Service.Export.Model.SocailModel
{

    /// <summary>
    /// 任意通话类型分组
    /// </summary>
    public class SocialCallGroupModel : SelectableBase
    {

        public SocialCallGroupModel()
        {
        }

        private string callTitle;
        private int callCount;
        private string callCountStr;
        private byte[] iconBytes;
        private System.Windows.Media.ImageSource iconImage;
        private List<SocialCallModel> callList;


        protected override void SelectChanged()
        {
            base.SelectChanged();
            if (IsStop)
                return;
            // A null group state is passed on as unchecked, because SetSelectState takes a plain
            // bool.
            callList.ForEach(p =>
            {
                p.SetSelectState(IsChecked == true);
            });

        }
        /// <summary>
        /// 聊天主题
        /// 一对一时为昵称
        /// 群组时为昵称列表
        /// </summary>
        public string CallTitle
        {
            get
            {
                return callTitle;
            }
            set
            {
                SetProperty(ref callTitle, value);
                Title = callTitle;
            }
        }
        /// <summary>
        /// 通话记录总数
        /// </summary>
        public int CallCount
        {
            get
            {
                return callCount;
            }
            set
            {
                SetProperty(ref callCount, value);

            }
        }
        /// <summary>
        /// 获取通话记录的字符串表示
        /// </summary>
        public string CallCountStr
        {
            get
            {
                return callCountStr;
            }
            set
            {
                SetProperty(ref callCountStr, value);
            }
        }

        /// <summary>
        /// 头像信息
        /// 图片会转成缩略图，所以此值可能不是原来的图片的值
        /// </summary>
        public byte[] IconBytes
        {
            get
            {
                return iconBytes;
            }
            set
            {
                SetProperty(ref iconBytes, value);
            }
        }
        /// <summary>
        /// 头像
        /// </summary>
        public System.Windows.Media.ImageSource IconImage
        {
            get
            {
                if (iconImage != null)
                    return iconImage;
                // Without bytes, the shared default head is returned and nothing is cached; once a
                // bitmap is built it is kept, so later IconBytes changes do not replace it.
                if (IconBytes == null || IconBytes.Length == 0)
                    return DefultHead;
                iconImage = ImageHelper.GetBitMapSource(IconBytes);
                return iconImage;
            }
        }

        /// <summary>
        /// 内部通话列表
        /// </summary>
        public List<SocialCallModel> CallList
        {
            get
            {
                return callList;
            }

            set
            {
                SetProperty(ref callList, value, CallListChanged);
            }
        }

        private void CallListChanged()
        {
            callList.ForEach(p =>
            {
                // Removing before adding keeps exactly one subscription per call, even if the same
                // call was already in an earlier list.
                p.SelectedEvent -= CallSelected;
                p.SelectedEvent += CallSelected;
            });
        }
        private void CallSelected()
        {
            IsStop = true;
            var total = callList.Count;
            var selected = callList.Count(p => p.IsChecked == true);
            // Example: 3 calls with 2 checked gives null (partly checked), 0 checked gives false
            // and 3 gives true; an empty list gives false.
            if (selected == 0)
                IsChecked = false;
            else if (total == selected)
                IsChecked = true;
            else
                IsChecked = null;
            IsStop = false;
        }
    }
}
