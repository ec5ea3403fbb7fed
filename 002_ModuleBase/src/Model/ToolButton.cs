/*
 * Model for one toolbar button of a fixed ToolButtonType, holding its visibility, enabled state,
 * command, icon and label. The constructor records the type and index, then Init maps the type to
 * an image resource key and a text resource key and loads both through ResourceManager.
 * OnLanguageChanged, subscribed by ModelBase, reruns Init so the label follows the language.
 * ToolButtonManager creates the buttons and sets IsShowToolButton and IsEnabled from flag masks.
 * CommandClick stays null until it is assigned.
 */
using Prism.Commands;
using Prism.Events;
using Resource.Utilities;
using System.Windows.Media;

namespace Module.Base.Model
{
    public class ToolButton : ModelBase
    {
        private bool isShowToolButton = true;
        /// <summary>
        /// 是否显示工具按钮
        /// </summary>
        public bool IsShowToolButton
        {
            get { return isShowToolButton; }
            set { SetProperty(ref isShowToolButton, value); }
        }

        private bool isEnabled = true;
        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { SetProperty(ref isEnabled, value); }
        }



        private DelegateCommand<object> commandClick;
        /// <summary>
        /// 点击事件
        /// </summary>
        public DelegateCommand<object> CommandClick
        {
            get { return commandClick; }
            set { SetProperty(ref commandClick,value); }
        }

        private ImageSource buttonImage;
        /// <summary>
        /// 按钮图标
        /// </summary>
        public ImageSource ButtonImage
        {
            get { return buttonImage; }
            set { SetProperty(ref buttonImage, value); }
        }
        private string buttonText;
        /// <summary>
        /// 按钮文字
        /// </summary>
        public string ButtonText
        {
            get { return buttonText; }
            set { SetProperty(ref buttonText, value); }
        }

        public ToolButtonType ButtonType { get; private set; }
        /// <summary>
        /// Position of this type among the enum values enumerated by
        /// ToolButtonManager.GetAllButtons.
        /// </summary>
        public int Index { get; private set; }

        public ToolButton(ToolButtonType buttonType, int index)
        {
            this.Index = index;
            ButtonType = buttonType;
            Init();
        }

        private void Init()
        {
            // A type without a case below keeps both keys empty, and the empty keys are still
            // passed to ResourceManager.
            string imageKey = "";
            string textKey = "";
            switch (ButtonType)
            {
                case ToolButtonType.Refresh:
                    imageKey = "SVG_ToolButton_Refresh";
                    textKey = "ToolButton_Refresh";
                    break;
                case ToolButtonType.ToDevice:
                    imageKey = "SVG_ToolButton_ToDevice";
                    textKey = "ToolButton_Add";
                    break;
                // AddContact, AddCalendar and Add share one image key and differ only in their
                // label key.
                case ToolButtonType.AddContact:
                    imageKey = "SVG_ToolButton_Add";
                    textKey = "ToolButton_New_Contact";
                    break;
                case ToolButtonType.AddCalendar:
                    imageKey = "SVG_ToolButton_Add";
                    textKey = "ToolButton_New_Calendar";
                    break;
                case ToolButtonType.ToPC:
                    imageKey = "SVG_ToolButton_Export";
                    textKey = "ToolButton_ToPC";
                    break;
                case ToolButtonType.Delete:
                    imageKey = "SVG_ToolButton_Delete";
                    textKey = "ToolButton_Delete";
                    break;
                case ToolButtonType.Rename:
                    imageKey = "SVG_ToolButton_Rename";
                    textKey = "ToolButton_Rename";
                    break;
                case ToolButtonType.Add:
                    imageKey = "SVG_ToolButton_Add";
                    textKey = "ToolButton_ToDevice";
                    break;
                case ToolButtonType.AddFolder:
                    imageKey = "SVG_ToolButton_NewFolder";
                    textKey = "ToolButton_AddFolder";
                    break;
                case ToolButtonType.DeviceToDevice:
                    imageKey = "SVG_ToolButton_DeviceToDevice";
                    textKey = "ToolButton_DeviceToDevice";
                    break;
            }
            // The icon is reloaded along with the text on every call, so a language change also
            // reassigns ButtonImage.
            this.ButtonImage = ResourceManager.GetImageSourceValue(imageKey);
            this.ButtonText = ResourceManager.GetResourceValue(textKey);
        }

        public override void OnLanguageChanged()
        {
            // Runs the full mapping again rather than only the text lookup. ButtonType is fixed
            // after construction, so the keys are the same each time.
            Init();
        }


    }
}
