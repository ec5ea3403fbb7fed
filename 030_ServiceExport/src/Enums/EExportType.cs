namespace Service.Export.Enums
{
    /// <summary>
    /// Source and target device kinds of an export; Default applies when neither side is specified.
    /// </summary>
    public enum EExportType
    {
        Default,
        PCToAndroid,
        AndroidToAndroid,
        AppleToAndroid,

        // Names the data manager's callers use for the same transfers.
        Export = Default,
        PCToDevice = PCToAndroid,
        DeviceToDevice = AndroidToAndroid,
        Android_To_Android_Native = AndroidToAndroid,
        IOS_To_Android_Native = AppleToAndroid,
        // The recover module writes a phone's recovered data back to the same phone.
        Recover = Default,
        // The data manager restores a backup from the computer to the phone.
        Restore = PCToAndroid
    }
}
