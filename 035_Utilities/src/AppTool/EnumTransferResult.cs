namespace Utilities.AppTool
{
    /// <summary>
    /// Why an item was not transferred.
    /// </summary>
    public enum EnumTransferResult
    {
        Skip,
        Fail,
        AddFailed,
        Source,
        EnsureDirectory,
        EXPORT_FILE_FAILED,
        NotExport
    }
}
