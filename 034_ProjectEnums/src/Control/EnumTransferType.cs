namespace Project.Enums.Control
{
    /// <summary>
    /// Direction of a transfer. The names the pages set are aliases of the ones the two-device page
    /// reads: iPhone (or either phone) as the source and an Android phone as the target.
    /// </summary>
    public enum EnumTransferType
    {
        Bidirectional,
        FromIOSToAndroid,
        ServiceBackup,
        ToAndroid,
        ToComputer,
        ToIphone,
        IOS_TO_Android = ToIphone,
        Android_TO_Android = ToAndroid,
        Cable = ToAndroid,
        ModuleClick = Bidirectional
    }
}
