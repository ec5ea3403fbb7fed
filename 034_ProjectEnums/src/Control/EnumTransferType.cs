namespace Project.Enums.Control
{
    /// <summary>
    /// Direction of a transfer.
    /// </summary>
    public enum EnumTransferType
    {
        Android_TO_Android,
        Bidirectional,
        Cable,
        FromIOSToAndroid,
        IOS_TO_Android,
        ModuleClick,
        ServiceBackup,
        ToAndroid,
        ToComputer,
        ToIphone
    }
}
