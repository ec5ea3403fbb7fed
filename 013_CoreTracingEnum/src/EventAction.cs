namespace Core.Tracing.Enum
{
    /// <summary>
    /// Values are implicit and follow declaration order. A new action placed anywhere but the end
    /// shifts the number of every later action, so any stored or compared numeric value would then
    /// name a different action.
    /// </summary>
    public enum EventAction
    {
        /// <summary>
        /// None is first, so it gets 0. That makes it the value of default(EventAction) and of any
        /// uninitialised EventAction field.
        /// </summary>
        None,
        /// <summary>
        /// HP_ members cover the homepage flow, from showing it through confirming the device
        /// connection.
        /// </summary>
        HP_Show,
        HP_Pop_Show,
        HP_Click_Start,
        HP_Click_Continue,
        HP_Device_Connection_Confirm_Show,
        HP_Device_Connection_Confirm_Result,
        /// <summary>
        /// The From_HP and From_Interrupt pairs record the same unconnected screen reached by two
        /// routes, so keep them separate.
        /// </summary>
        Unconnected_Show_From_HP,
        Unconnected_Show_From_Interrupt,
        Connected_Show,
        Connected_Click_Next,
        /// <summary>
        /// The numeric suffixes in Operate_Click_Next1 to Next4 and Click_Active1 to Click_Active3
        /// are part of the member names. Their numbers do not follow from their position in the
        /// list.
        /// </summary>
        Operate_Click_Next1,
        Operate_Click_Next2,
        Operate_Click_Next3,
        Operate_Click_Next4,
        Data_Show,
        Data_Export_to_Device,
        Data_Export_to_PC,
        Data_Export_Result,
        Unroot_Show,
        Unroot_Click_Root,
        Unroot_Click_QR,
        Root_Failed_Show,
        Root_Failed_Click_QR,
        Root_Failed_Click_Back,
        Recovery_Mode_Show,
        Find_Code_Click_Download,
        Download_Result,
        Click_Repair,
        Download_Mode_Show,
        Download_Mode_Click_Next,
        Click_Extract,
        Click_Sign_in,
        Click_Sign_in_Result,
        Click_authorized,
        Backup_History_Show,
        Backup_Click_Download,
        Backup_Click_Next,
        Result,
        Firmware_Show,
        Firmware_Click_Download,
        Firmware_Click_Start,
        Firmware_Not_Matched_Show,
        Firmware_download,
        Firmware_Operate,
        Preparate_Complete_Show,
        Preparate_Complete_Click_Unlock,
        Preparate_Complete_Click_Bypass,
        Brand_Choose_Show,
        Brand_Choose_Click_Other,
        Brand_Choose_Click_Next,
        Brand_Choose,
        Guide_Show,
        Result_Show,
        OS1112_Step4_Click_Website,
        OS1112_Step9_Click_Button,
        Choose_OS_Show,
        Choose_OS_Click_Next,
        OS_Step_Show,
        OS_Step_Click_Button,
        OS_Result,
        Data_Click_Clean,
        Data_Clean_Result,
        /// <summary>
        /// First, Open, Close, Show, Send and SendResult carry no group prefix, so their meaning
        /// depends on the EventCategory they are paired with.
        /// </summary>
        First,
        Open,
        Close,
        Show,
        Click_Buy,
        Click_Active1,
        Click_Active2,
        Click_Active3,
        Active_Result,
        Send,
        SendResult,
        DM_Show,
        /// <summary>
        /// From here the DM_ actions are grouped by content type. Within each group, a Result_Show
        /// member follows the action it reports on.
        /// </summary>
        DM_Click_Start,
        DM_Device_Unconnected_Show_From_HP,
        DM_Device_Show,
        DM_Export_Content_Show,
        DM_Export_Content_Next,
        DM_Export_Content_Result_Show,
        DM_Export_Content_Result_Operate,

        /// <summary>
        /// The blank lines only separate groups. They have no effect on the numbering, which runs
        /// on without gaps.
        /// </summary>
        DM_AC_Show,
        DM_AC_Next,
        DM_AC_Result_Show,
        DM_AC_Result_Operate,
        DM_Files_Show,
        DM_Files_Add,
        DM_Files_Result_Operate,
        DM_Files_To_PC,
        DM_Files_To_PC_Result_Show,
        DM_Files_Deleted,
        DM_Files_Rename,
        DM_Files_Refresh,
        DM_Files_New_Folder,

        /// <summary>
        /// Media groups use Enter rather than Show for opening their list. Ringtone, Call_Log and
        /// Calender have no Add member.
        /// </summary>
        DM_Photos_Enter,
        DM_Photos_Add,
        DM_Photos_Add_Result_Show,
        DM_Photos_To_PC,
        DM_Photos_To_PC_Result_Show,
        DM_Photos_Create_Album,
        DM_Photos_Search,
        DM_Photos_Delete,
        DM_Photos_Delete_Result_Show,
        DM_Photos_Refresh,

        DM_Music_Enter,
        DM_Music_Add,
        DM_Music_Add_Result_Show,
        DM_Music_To_PC,
        DM_Music_To_PC_Result_Show,
        DM_Music_Delete,
        DM_Music_Delete_Result_Show,
        DM_Music_Refresh,
        DM_Music_Search,

        DM_Video_Enter,
        DM_Video_Add,
        DM_Video_Add_Result_Show,
        DM_Video_To_PC,
        DM_Video_To_PC_Result_Show,
        DM_Video_Delete,
        DM_Video_Delete_Result_Show,
        DM_Video_Refresh,
        DM_Video_Search,

        DM_Ringtone_Enter,
        DM_Ringtone_To_PC,
        DM_Ringtone_To_PC_Result_Show,
        DM_Ringtone_Refresh,
        DM_Ringtone_Search,

        DM_Contact_Enter,
        DM_Contact_Add,
        DM_Contact_Add_Result_Show,
        DM_Contact_To_PC,
        DM_Contact_To_PC_Result_Show,
        /// <summary>
        /// DM_import_from_Contacts_App keeps its lowercase casing. Enum.ToString reproduces a name
        /// exactly, so any text produced from it keeps the casing as written.
        /// </summary>
        DM_import_from_Contacts_App,
        DM_import_from_Contacts_App_Result_Show,
        DM_Export_to_Contacts_App,
        DM_Export_to_Contacts_App_Result_Show,
        DM_Contact_Delete,
        DM_Contact_Delete_Result_Show,
        DM_Contact_Refresh,
        DM_Contact_Search,
        DM_Contact_Edit,

        DM_Message_Enter,
        DM_Message_To_PC,
        DM_Message_To_PC_Result_Show,
        DM_Message_Refresh,
        DM_Message_Search,
        DM_Message_Delete,
        DM_Message_Delete_Result_Show,

        DM_Call_Log_Enter,
        DM_Call_Log_To_PC,
        DM_Call_Log_To_PC_Result_Show,
        DM_Call_Log_Refresh,
        DM_Call_Log_Search,
        DM_Call_Log_Delete,
        DM_Call_Log_Delete_Result_Show,

        DM_Calender_Enter,
        DM_Calender_Refresh,
        DM_Calender_Search,
        DM_Calender_Edit,
        DM_Calender_Create,

        DM_Document_Enter,
        DM_Document_Add,
        DM_Document_Add_Result_Show,
        DM_Document_To_PC,
        DM_Document_To_PC_Result_Show,
        DM_Document_Delete,
        DM_Document_Refresh,
        DM_Document_Search,

        DM_Apps_Enter,
        DM_Apps_Add,
        DM_Apps_To_PC,
        DM_Apps_Delete,
        DM_Apps_Refresh,
        DM_Apps_Search,

        DM_APK_Files_Enter,
        DM_APK_Files_Add,
        DM_APK_Files_To_PC,
        DM_APK_Files_Delete,
        DM_APK_Files_Refresh,
        DM_APK_Files_Search,

        DM_Zipped_Files_Enter,
        DM_Zipped_Files_Add,
        DM_Zipped_Files_To_PC,
        DM_Zipped_Files_Delete,
        DM_Zipped_Files_Refresh,
        DM_Zipped_Files_Search,

        DM_Books_Enter,
        DM_Books_Add,
        DM_Books_To_PC,
        DM_Books_Delete,
        DM_Books_Refresh,
        DM_Books_Search,

        /// <summary>
        /// These connection states come after every DM_ content group. Adding one next to the
        /// earlier DM_ connection members would renumber all of the groups above.
        /// </summary>
        DM_Device_Unconnected_Show_From_Interrupt,
        DM_Connected_Show,
        DM_Unconnected_Show_From_HP,
        DM_Unconnected_Show_From_Interrupt,
        Click_Shopping_Cart,
        Firmware_Not_Support_11_Above,
        // Share
        Share_On_Facebook,
        Share_On_Twitter,
        // Feed back
        SW_Click_Live_Support,
        SW_Click_Quick_Ticket,
        SW_Click_Selfservice,
        SW_Click_Selfservice_Support,
        SW_Click_Selfservice_FAQ,
        SW_Click_Selfservice_Guide,
        SW_Old,
        SW_Show,
        // Android mover
        Choose_Brand_Show,
        Choose_Brand_Click,
        // Bypass FRP
        Start_Bypass,
        /// <summary>
        /// DC_ members are device connection prompts, covering detection, choosing between several
        /// devices, and the USB and trust dialogs.
        /// </summary>
        DC_Device_Undetect_Show,
        DC_Multipute_Device_Count,
        DC_Multipute_Device_Choose,
        DC_Remove_SM_Secure_Folder,
        DC_MTP_Mode_Show,
        DC_USB_Debug_Show,
        DC_iOS_Trust_Show,
        /// <summary>
        /// AM_ members follow the Android mover flow. AM_HP_32bit_Show is a separate homepage event
        /// from AM_HP_Show.
        /// </summary>
        AM_HP_Show,
        AM_HP_Click,
        AM_HP_32bit_Show,
        AM_Click_Transfer,
        AM_Inside_Page_Show,
        AM_Inside_Page_Click,
        AM_Inside_Page_Click_BackUp,
        AM_Inside_Page_BackUp_Result,
        AM_Inside_Page_Turn_iCloud_Off_Show,
        AM_Inside_Page_Turn_iCloud_Off_Click,
        AM_Inside_Page_iTunes_Show,
        AM_Result,
        // WhatsApp Manager
        WM_HP_Show,
        WM_HP_Click,
        WM_Backup_On_Device_Guide_Show,
        WM_Grant_Access_Guide_Show,
        WM_Install_Old_Version_Show,
        WM_Install_Old_Version_Faild,
        WM_Install_Old_Version_Click_Reinstall,
        WM_Set_Backup_Password,
        WM_Inpute_Backup_Password,
        WM_Source_Device_WhatsApp_Undetected_Click,
        WM_Target_Device_WhatsApp_Undetected_Click,
        WM_Inpute_Wrong_Backup_Password_Show,
        WM_Inpute_Wrong_Backup_Password_Click,
        WM_Ask_If_Restore_Successful_Show,
        WM_Ask_If_Restore_Successful_Click,

        /// <summary>
        /// This block and the WhatsApp_to_Device block pair with the Back_Up_WhatsApp and
        /// WhatsApp_to_Device categories.
        /// </summary>
        Back_Up_WhatsApp_Click_Transfer,
        Back_Up_WhatsApp_Change_Path,
        Back_Up_WhatsApp_Result,

        WhatsApp_to_Device_Click_Transfer,
        WhatsApp_to_Device_iTunes_Show,
        WhatsApp_to_Device_Transfer_Result,
        WhatsApp_to_Device_Transfer_Failed_Click,

        /// <summary>
        /// RW_ members belong to restoring a WhatsApp backup. Each _to_PC and _to_Device action
        /// here has a matching _Result member in the block below.
        /// </summary>
        RW_List_Page_Click_View,
        RW_List_Page_Click_Delete,
        RW_List_Page_Click_Restore,
        RW_List_Page_Click_Restore_Pop_Show,
        RW_List_Page_Click_Restore_Pop_Click,

        RW_Whole_Restore_Result,
        RW_Whole_Restore_Failed_Click,

        RW_Backup_Content_Show,
        RW_Backup_Content_Click_Attachment,
        RW_Backup_Content_Click_Call,
        RW_Backup_Content_Click_Message,

        RW_Backup_Content_Call_to_PC,
        RW_Backup_Content_Message_to_Device,
        RW_Backup_Content_Message_to_PC,
        RW_Backup_Content_Attachment_to_Device,
        RW_Backup_Content_Attachment_to_PC,

        RW_Backup_Content_Call_to_PC_Result,
        RW_Backup_Content_Message_to_Device_Result,
        RW_Backup_Content_Message_to_PC_Result,
        RW_Backup_Content_Attachment_to_Device_Result,
        RW_Backup_Content_Attachment_to_PC_Result,

        /// <summary>
        /// New actions belong at the end of the list, as these last members were added, so that no
        /// existing value shifts.
        /// </summary>
        Firmware_DL_Falied,

        Firmware_DL_Link,
        //Repair_OS Tutorial
        RO_Click_Firmware_DL_Guide,

        //Easy Download
        ED_Click_Firmware_DL_Guide
    }
}
