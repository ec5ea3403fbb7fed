/*
 * Shared base for selectable rows in the social export views: it holds a three-state check value,
 * a selection callback and default images. Setting IsChecked to a new value runs SelectChanged,
 * which invokes SelectedEvent unless IsStop is set. SetSelectState raises IsStop around the
 * assignment, so the value changes and bindings are notified, but no callback fires. Subclasses
 * use that flag to push states down or up without looping.
 */
using System;
using System.Windows.Media;
using Prism.Mvvm;
using Resource.Utilities;
using Utilities.ThreadInvoke;

namespace Service.Export.Model.SocailModel
{
    public class SelectableBase : BindableBase
    {
        /// <summary>
        /// A single multicast callback rather than an event; a parent subscribes to it to hear when
        /// this row's check state changes.
        /// </summary>
        public Action SelectedEvent;
        protected ImageSource DefultHead;
        protected ImageSource DefultGroupHead;
        protected ImageSource DefultLocation_L;
        protected ImageSource DefultLocation_R;
        protected ImageSource DefultFile;
        protected ImageSource DefultVideo;
        protected ImageSource DefultPackage;
        protected ImageSource DefultMusic;
        protected ImageSource DefultImage;
        public object OriginalData { get; set; }

        public string Title { get; set; } = "";
        public SelectableBase()
        {
            // The default images are fetched through FunctionInvoke.InvokeByMainThread rather than
            // inline in the constructor, so subclasses read these fields only after that call has
            // filled them.
            FunctionInvoke.InvokeByMainThread(() =>
            {
                DefultHead = GetResourceValue("SVG_WhatsApp_Chat_Contact");
                DefultGroupHead = GetResourceValue("SVG_WhatsApp_Chat_Contacts");
                DefultLocation_R = GetResourceValue("IMG_file_right_address");
                DefultLocation_L = GetResourceValue("IMG_file_left_address");
                DefultFile = GetResourceValue("IMG_Chat_Attachment_Default");
                DefultMusic = GetResourceValue("IMG_file_music");
                DefultImage = GetResourceValue("IMG_file_picture");
                DefultVideo = GetResourceValue("IMG_file_video");
                DefultPackage = GetResourceValue("IMG_file_package");
            });
        }

        private ImageSource GetResourceValue(string key)
        {
            return ResourceManager.GetImageSourceValue(key);
        }

        protected bool IsStop;
        protected bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                SetProperty(ref isSelected, value);
            }
        }

        /// <summary>
        /// Three-state value: null means partly checked, which a group uses when only some of its
        /// calls are checked. Rows start checked: the services hand on only the rows chosen.
        /// </summary>
        protected Nullable<bool> isChecked = true;
        public Nullable<bool> IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                // Prism's SetProperty runs SelectChanged only when the value actually differs, so
                // assigning the current state again raises nothing.
                SetProperty(ref isChecked, value, SelectChanged);
            }
        }
        protected virtual void SelectChanged()
        {
            if (IsStop)
                return;
            SelectedEvent?.Invoke();
        }

        protected void IsSelectedChanged()
        {
            if (IsStop)
                return;
            SelectedEvent?.Invoke();
        }
        /// <summary>
        /// 设置属性，不会出发改变
        /// </summary>
        /// <param name="isSelected"></param>
        public void SetSelectState(bool isSelected)
        {
            // IsStop must be raised before the assignment and cleared after it; otherwise a group
            // pushing state to its calls would get each call's SelectedEvent back and recount
            // itself.
            IsStop = true;
            IsChecked = isSelected;
            IsStop = false;
        }

    }
}
