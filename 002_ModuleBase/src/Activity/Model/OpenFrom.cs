namespace Module.Base.Activity.Model
{
    /// <summary>
    /// 页面的打开来源
    /// </summary>
    public enum OpenFrom
    {
        /// <summary>
        /// 从激活码
        /// </summary>
        MainActivate = 0,
        /// <summary>
        /// 从解锁主流程
        /// </summary>
        MainUnlock = 1,
        /// <summary>
        /// 从模块激活码
        /// </summary>
        ModuleActivate = 2,
        /// <summary>
        /// 从模块功能界面
        /// </summary>
        ModuleOperation = 3
    }
}
