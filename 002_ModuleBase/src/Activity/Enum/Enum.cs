namespace Module.Base.Activity.Enum
{
    /// <summary>
    /// 激活类型
    /// </summary>
    public enum ActivityEnum
    {
        Pro = 0,
        Free = 1,
    }

    /// <summary>
    /// 功能模块
    /// </summary>
    public enum FunctionModel
    {
        /// <summary>
        /// Only values 2 to 9 map to a "35-00x" code. Full_ToolKit has none and builds no rows.
        /// </summary>
        None = 0,
        Full_ToolKit = 1,
        Recover_Lost_Data = 2,
        Extract_Importtant_Data = 3,
        Repair_System_Problem = 4,
        Upgrade_OS = 5,
        Clear_System_Cache = 6,
        Remove_FRP_Lock = 7,
        Bypass_FRP_Lock = 8,
        Manage_Device_Data = 9,
    }
}
