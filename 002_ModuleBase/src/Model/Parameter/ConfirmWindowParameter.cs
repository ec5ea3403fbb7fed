using Module.Base.Model.Parameter.Dialog;
using Project.Enums.Control.ConfirmWindow;
using System.Windows.Media;


namespace Module.Base.Model.Parameter
{
    /// <summary>
    /// ConfirmWindow界面参数
    /// </summary>
    public class ConfirmWindowParameter : DialogWindowParameterBase
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string tile;

        /// <summary>
        /// 描述内容
        /// </summary>
        public object description;

        /// <summary>
        /// 图标
        /// </summary>
        public ImageSource icon;

        /// <summary>
        /// 按钮类型
        /// </summary>
        public ConfirmWindowButtonType buttonType;

        /// <summary>
        /// 左边按钮的文字
        /// </summary>
        public string yesButtonContent;

        /// <summary>
        /// 右边按钮的文字
        /// </summary>
        public string noButtonContent;
    }
}
