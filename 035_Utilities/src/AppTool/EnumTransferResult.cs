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
        NotExport,
        Error_NoSupport,
        File_Export_Skiped,
        Connect_Device_Failed,
        File_Name_Missing,
        File_Export_Failed,
        Error_NoDownload,
        File_Export_Success,
        File_Dose_Not_Exists,
        FileNotExist,
        FileCopyFailed,
        DeviceCannotConnectNetwork
    }
}
