namespace Module.Base.Enums
{
    /// <summary>
    /// 步骤枚举
    /// </summary>
    public enum WhatsAppStepMode
    {
        /// <summary>
        /// Later steps number by position, so UNINSTALL_ENHANCED is 5.
        /// </summary>
        BACKUP = 0,
        INSTALL_ENHANCED,
        OPEN_PERMISSION,
        SIGN_RESTORE,
        INSTALL_OFFCIAL,
        UNINSTALL_ENHANCED,
        // Names the recover module's WhatsApp guide uses.
        WhatsAppBackup = BACKUP,
        GotoWhatsApp = INSTALL_ENHANCED,
        OpenPermission = OPEN_PERMISSION,
        WhatsAppRestore = SIGN_RESTORE,
        // No step chosen yet (the data manager's backup guide on opening).
        None = -1,
    }
}
