using Prism.Services.Dialogs;

namespace Module.Base.Model
{
    /// <summary>
    /// 对话框返回结果
    /// </summary>
    public class DialogWindowResult
    {
        /// <summary>
        /// 操作结果
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// 对话框返回的参数
        /// </summary>
        public IDialogParameters Parameters { get; set; }
    }
}
