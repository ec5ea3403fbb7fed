namespace Core.Tracing.Enum
{
    /// <summary>
    /// Category values are also positional, and None is 0 and the default. The two year-named
    /// categories are ordinary members, and removing them would renumber every category after them.
    /// </summary>
    public enum EventCategory
    {
        None,
        ManagerDeviceData,
        OpenOrClose,
        Activate,
        DeviceConnection,
        FeedBack,
        SoftWare_Update,
        Share,
        Recover_WhatsApp,
        Recover_Quick,
        Recover_Deep,
        Recover_SDCard,
        Extract_Device,
        Extract_GoogleWhatsApp,
        Extract_GoogleBackup,
        Extract_GoogleSync,
        Extract_SIMCard,
        FixOS,
        ReinstallOS,
        UnlockScreen,
        BypassFRP,
        SystemClean,
        Christmas_Incoming_2021,
        Christmas_Countdown_2021,
        /// <summary>
        /// These later categories name flows that match the DM_, AM_, WM_ and RW_ action groups in
        /// EventAction.
        /// </summary>
        Data_Manager_Homepage,
        DM_Export_Content,
        DM_Add_Content,
        DM_Files,
        DM_Manage_by_Category,
        Support_Window,
        Android_Mover,
        WhatsApp_Manager,
        Back_Up_WhatsApp,
        WhatsApp_to_Device,
        Restore_WhatsApp
    }
}
