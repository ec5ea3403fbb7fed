namespace Service.DllResSvrLibrary
{
    /// <summary>
    /// The counted uses of the unregistered program. TimeLimitService stores each by its number.
    /// </summary>
    public enum LimitType
    {
        Export,
        Import,
        BackupData,
        InstallApp,
        Device_Manage,
        Device_ManageUsedCount,
        DeviceManager_ExportFiles,
        DeviceManager_ImportFiles,
        DataManager_ExportCount,
        FreeExportCount,
        FreeImportCount,
        ImportItemCount,
        Phone2PCLimit,
        Phone2PhoneLimit,
        android_content,
        pc_content
    }
}
