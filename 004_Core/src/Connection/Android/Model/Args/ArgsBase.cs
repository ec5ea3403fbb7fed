using System;

namespace Core.Connection.Android.Model.Args
{
    /// <summary>
    /// 包含Type的事件参数
    /// </summary>
    /// <typeparam name="TArgType"></typeparam>
    public abstract class ArgsBase<TArgType>:ArgsBase
        where TArgType : Enum
    {
        /// <summary>
        /// 类型
        /// </summary>
        public TArgType Type { get; internal set; }
    }

    /// <summary>
    /// 包含Device的事件参数
    /// </summary>
    public abstract class ArgsBase
    {
        /// <summary>
        /// 关联的设备
        /// </summary>
        public Project.AndroidData.Connect.AdbDevice Device { get; internal set; }
    }
}
