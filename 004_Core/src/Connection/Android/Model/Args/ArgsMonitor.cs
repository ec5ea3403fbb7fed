using Project.AndroidData.Connect.Enums;

namespace Core.Connection.Android.Model.Args
{
    /// <summary>
    /// 监听错误事件
    /// </summary>
    public class ArgsMonitor : ArgsBase<MonitorErrorType>
    {
    }
}
