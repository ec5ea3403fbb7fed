namespace Utilities.Config
{
    /// <summary>
    /// First-level nodes of the settings file (the name is the node).
    /// </summary>
    public enum CRootKey
    {
        AppBase,
        BlackFriday,
        COMMON,
        Common,
        Device,
        Export,
        ExportFormatSetting,
        FilePath,
        FirstShowMainWindowBlackFriday,
        FristOpen,
        Function,
        hklm,
        Internet,
        Main,
        Root,
        Safety,
        Setting,
        SoftwareUpgradeData,
        SYSTEM_MODULE,
        SystemSetting,
        UserInformation
    }
}
