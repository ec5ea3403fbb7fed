namespace Utilities.Config
{
    /// <summary>
    /// Second-level nodes of the settings file (the name is the node).
    /// </summary>
    public enum CSecondNodeKey
    {
        Calendar,
        CalFileFormat,
        CallLogForamt,
        ConfirmSaveToTrash,
        ContactForamt,
        CSV_PC,
        DefaultExportFolderPath,
        Export_Path,
        ExportDefaultPath,
        ExportFile,
        ExtractIsOpen,
        HanlderFolderPath,
        HTML,
        HTML_PC,
        ICS_PC,
        IsbackupPC,
        IsContactExprtNoReminder,
        IsEnableSpecialVersionUpgrades,
        isFakeUsername,
        Language,
        lineFileFormat,
        List10,
        List11,
        LST_PC,
        machine_code,
        Messages,
        MsgFileFormat,
        PRINT_EXPORTPATH,
        SOCIAL_HTML_PC,
        SpecialVersionUpgradesNumber,
        User_Email,
        User_UserName,
        UserInfo,
        VCF,
        WAppAttach,
        WAppMsg,
        WhatsApp,
        WhatsApp_BackupFilePath,
        WhatsApp_Export_Chat,
        WhatsApp_Export_Message,
        WhatsAppBackup,
        WhatsAppCallLog,
        whatsappFileFormat,
        WiFi,
        WifiFormart
    }
}
