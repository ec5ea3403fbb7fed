namespace Core.Connection.Android.Interface
{
    /// <summary>
    /// 驱动的接口
    /// </summary>
    internal interface IDriver
    {
        /// <summary>
        /// 是否已经安装
        /// </summary>
        /// <returns></returns>
        bool IsInstalled();

        /// <summary>
        /// 安装驱动
        /// </summary>
        /// <returns></returns>
        bool Install();

        /// <summary>
        /// 反安装驱动
        /// </summary>
        void Uninstall();
    }
}
