/*
 * Steps of a WhatsApp state check on a connected device, numbered 0 to 6 in declaration order.
 */
namespace Module.Base.ViewModel.DialogWindow
{
    /// <summary>
    /// 步骤
    /// 连接设备->未安装->不支持最低版本->已安装->查看账户一致性
    ///       |        |                      ->未登录
    ///       |        |
    ///        |      |--> 加密 
    ///        |
    ///        |——————>加密
    /// </summary>
    public enum GoogleWhatsAppStep
    {
        /// <summary>
        /// Only this value is explicit, so CONNECT_DEVICE is 0 and the default.
        /// </summary>
        CONNECT_DEVICE = 0,
        NOT_INSTALL,
        LOW_VERSION,
        INSTALLED_LOGINED_CHECK_ACCOUNT,
        INSTALLED_NOT_LOGIN,
        INSTALLED_NEED_LOGIN,
        INSTALLED_NEED_DECRYPT,
    }
}
