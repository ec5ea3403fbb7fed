namespace Core.Connection.Android.Model.Args
{
    /// <summary>
    /// 设备连接成功事件
    /// </summary>
    public class ArgsConnected : ArgsBase
    {

    }
}
