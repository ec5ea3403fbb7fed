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
        AppleToAndroid
    }
}
