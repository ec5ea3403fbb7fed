namespace Core.Tracing.Enum
{
    /// <summary>
    /// Members take implicit values by position from 0, so inserting or reordering a page renumbers
    /// every page after it. Enum.ToString returns the member name as written, so renaming a page
    /// changes any text produced from it.
    /// </summary>
    public enum EventPage
    {
        DK_Main,
        Main,
        DataDisplay,
        Transmission,
        CheckRoot,
        UnRoot,
        Rooting,
        RootFailed,
        NotConnect,
        Connecting,
        Connected,
        Brand,
        Firmware_Download,
        Firmware_DownloadCompleted,
        Firmware_Flash,
        Firmware_FlashCompleted,
        Completed,
        Login,
        List,
        Auth,
        Wiping,
        Select_Version,
        EnterRecoveryMode,
        FRP_Removing,
        FRP,
        Cleaning,
        Guide,
    }
}
