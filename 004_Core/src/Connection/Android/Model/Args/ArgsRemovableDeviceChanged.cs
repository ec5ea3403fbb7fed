using Project.AndroidData.Connect;

namespace Core.Connection.Android.Model.Args
{
    /// <summary>
    /// USB移动设备变更事件
    /// </summary>
    public class ArgsRemovableDeviceChanged : ArgsBase
    {
        /// <summary>
        /// USB设备
        /// </summary>
        public new UsbDevice Device { get; internal set; }

        /// <summary>
        /// 是否移除
        /// </summary>
        public bool IsRemove { get; internal set; }
    }
}
