/*
 * Builds the event names sent to tracking from a data category and a toolbar button, through one
 * shared instance reached via GetInstance. SetTrackingContent names the button click and
 * SetTrackingResult names the result shown afterward. Both turn the category into a label with
 * GetGoogleTrackingType and join it with an action word in a "DM_..." template. A few category and
 * button pairs bypass the template with fixed strings. Any category or button without a mapping
 * contributes an empty string rather than failing.
 */
using Project.Enums.Control;
using Project.Enums.Data;
using Utilities.Extensions;

namespace Module.DeviceManager.Model
{
    /// <summary>
    /// 埋点公共处理帮助类
    /// </summary>
    public class TrackingHelper
    {
        /// <summary>
        /// Lazily created single instance; it stays null until the first read of GetInstance.
        /// </summary>
        private static TrackingHelper trackingHelper;

        /// <summary>
        /// Lock object that serialises the first creation of the instance.
        /// </summary>
        private static object _lockInit = new object();

        #region 构造函数

        /// <summary>
        /// Private, so the only instance comes from GetInstance.
        /// </summary>
        private TrackingHelper()
        {
        }

        #endregion

        #region 属性

        public static TrackingHelper GetInstance
        {
            get
            {
                // The unlocked check lets every read after the first creation skip the lock.
                if (trackingHelper == null)
                {
                    lock (_lockInit)
                    {
                        // Checked again inside the lock because two threads can both pass the
                        // outer check; without it each would create its own instance.
                        if (trackingHelper == null)
                        {
                            trackingHelper = new TrackingHelper();
                        }
                    }
                }

                return trackingHelper;
            }
        }

        #endregion

        /// <summary>
        /// 透过数据类型 按钮类型 获取埋点action结尾
        /// </summary>
        /// <param name="category">数据类型</param>
        /// <param name="toolButton">按钮类型</param>
        /// <returns>DM_Photos_To_PC</returns>
        public string SetTrackingContent(DataCategory category, Base.Model.ToolButtonType toolButton)
        {
            // Create is checked first, so it wins for every category, including Contact: Photo
            // gives "DM_Photos_Enter".
            if (toolButton == Base.Model.ToolButtonType.Create)
            {
                return "DM_{0}_Enter".Format(GetGoogleTrackingType(category));
            }
            else if (category == DataCategory.Contact && toolButton == Base.Model.ToolButtonType.Add)
            {
                // Contact with Add returns this fixed name instead of going through the
                // "DM_{0}_{1}" template.
                return "DM import from Contacts App";
            }
            else
            {
                string action = "";
                // Buttons not listed here leave action empty, so the name ends in an underscore,
                // e.g. "DM_Photos_".
                switch (toolButton)
                {
                    case Base.Model.ToolButtonType.Message:
                        action = "Add";
                        // ContactGroup turns the Message button into "Create", giving
                        // "DM_ContactGroup_Create"; every other category gets "Add".
                        if (category == DataCategory.ContactGroup)
                        {
                            action = "Create";
                        }

                        break;
                    case Base.Model.ToolButtonType.Add:
                        action = "Add";
                        break;
                    case Base.Model.ToolButtonType.Delete:
                        action = "Delete";
                        break;
                    case Base.Model.ToolButtonType.Refresh:
                        action = "Refresh";
                        break;
                    case Base.Model.ToolButtonType.ToPC:
                        action = "To_PC";
                        break;
                    case Base.Model.ToolButtonType.Search:
                        action = "Search";
                        break;
                    case Base.Model.ToolButtonType.ToDevice:
                        action = "To Device";
                        break;
                }

                // Photo with ToPC traces to "DM_Photos_To_PC"; a category with no label gives
                // "DM__" followed by the action.
                string e = GetGoogleTrackingType(category);
                return "DM_{0}_{1}".Format(e, action);
            }
        }

        /// <summary>
        /// 获取数据类型
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        private static string GetGoogleTrackingType(DataCategory category)
        {
            string t = "";
            switch (category)
            {
                case DataCategory.Photo:
                    t = "Photos";
                    break;
                case DataCategory.Video:
                // Video falls through to the "Music" label, so video and music events carry the
                // same name.
                case DataCategory.Music:
                    t = "Music";
                    break;
                case DataCategory.CallLog:
                    t = "Call_Log";
                    break;
                case DataCategory.App:
                    t = "APK_Files";
                    break;
                case DataCategory.ZippedFile:
                    t = "Zipped_Files";
                    break;
                case DataCategory.Ringtone:
                    t = "Ringtone";
                    break;
                case DataCategory.File:
                    t = "Files";
                    break;

                case DataCategory.SystemSetting:
                case DataCategory.Notes:
                case DataCategory.Contact:
                case DataCategory.ContactGroup:
                case DataCategory.Messages:
                case DataCategory.Bookmarks:
                case DataCategory.WhatsApp:
                case DataCategory.WhatsAppAttachment:
                    // These categories use the enum member name itself, e.g. ContactGroup gives
                    // "ContactGroup".
                    t = category.ToString();
                    break;

                // These categories, and any not listed at all, keep the empty label.
                case DataCategory.Wallpaper:
                case DataCategory.EBook:
                case DataCategory.VoiceMemo:
                case DataCategory.Voicemail:
                case DataCategory.OtherAudio:
                case DataCategory.YouTube:
                case DataCategory.Applications:
                case DataCategory.SelectFile:
                case DataCategory.AppDocumentsData:
                case DataCategory.WhatsAppMessages:
                case DataCategory.Attachment:
                    break;
            }

            return t;
        }

        /// <summary>
        /// 获取埋点选中action类型
        /// </summary>
        /// <param name="category">分类</param>
        /// <param name="toolButton">按钮</param>
        /// <returns></returns>
        public string SetTrackingResult(DataCategory category, Base.Model.ToolButtonType toolButton)
        {
            // Same fixed case for Contact with Add as in SetTrackingContent, here with a Result
            // Show suffix.
            if (category == DataCategory.Contact && toolButton == Base.Model.ToolButtonType.Add)
            {
                return "DM import from Contacts App Result Show";
            }
            else
            {
                string template = "DM_{0}_{1}_Result_Show";
                string dataType = GetGoogleTrackingType(category);
                // GetOperate maps fewer buttons than SetTrackingContent: Message always gives
                // "Add", so ContactGroup with Message yields "DM_ContactGroup_Add_Result_Show". A
                // button such as Delete gives "DM_Photos__Result_Show".
                string operate = GetOperate(toolButton);

                return template.Format(dataType, operate);
            }
        }

        /// <summary>
        /// 获取操作类型
        /// </summary>
        /// <param name="toolButton">工具按钮</param>
        /// <returns></returns>
        private string GetOperate(Base.Model.ToolButtonType toolButton)
        {
            string t = "";
            // Only ToPC, Add, Message and ToDevice are mapped; every other button returns the
            // empty string.
            switch (toolButton)
            {
                case Base.Model.ToolButtonType.ToPC:
                    t = "To_PC";
                    break;
                case Base.Model.ToolButtonType.Add:
                case Base.Model.ToolButtonType.Message:
                    t = "Add";
                    break;
                case Base.Model.ToolButtonType.ToDevice:
                    t = "To Device";
                    break;
            }

            return t;
        }
    }
}
