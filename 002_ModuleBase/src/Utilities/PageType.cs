/*
 * Lists the pages the program can show, in groups. Alias names at the end reuse an earlier
 * member's value and add no new numbers. Members without an explicit value count up from zero in
 * declaration order.
 */
namespace Module.Base.Utilities
{
    public enum PageType
    {
        /// <summary>
        /// Activate is 0 and each later member is one higher, so Activate_Manager is 8 and
        /// Recovery_Lock is 9. Inserting a member shifts the number of every member after it, which
        /// changes any stored integer value.
        /// </summary>
        Activate,
        Activate_Recovery,
        Activate_Extract,
        Activate_Remove,
        Activate_Bypass,
        Activate_Fix,
        Activate_Reinstall,
        Activate_Clean,
        Activate_Manager,

        Recovery_Lock,
        Recovery_Activate,
        Recovery_WhatsApp_ToPC,
        Recovery_WhatsApp_ToDevice,
        Recovery_DeviceData_Quick_ToPC,
        Recovery_DeviceData_Quick_ToDevice,
        Recovery_DeviceData_Deep_ToPC,
        Recovery_DeviceData_Deep_ToDevice,
        Recovery_SDCard_ToPC,

        /// <summary>
        /// Recovery_SDCard_ToPC is 17, so this group starts at 18.
        /// </summary>
        Extract_Lock,
        Extract_Activate,
        Extract_BrokenDevice,
        Extract_GoogleWhatsApp_ToPC,
        Extract_GoogleWhatsApp_ToDevice,
        Extract_GoogleBackup_ToPC,
        Extract_GoogleBackup_ToDevice,
        Extract_GoogleBackup_WiFi_View,
        Extract_GoogleCloud_ToPC,
        Extract_GoogleCloud_ToDevice,
        Extract_SIMCard_ToPC,
        Extract_SIMCard_ToDevice,

        Remove_Lock,
        Remove_Activate,
        Remove_Feature,

        ByPass_Lock,
        ByPass_Activate,
        ByPass_Feature,

        Fix_Lock,
        Fix_Activate,
        Fix_Feature,

        ReinstallOS_Lock,
        ReinstallOS_Activate,
        ReinstallOS_Upgrade,
        ReinstallOS_Reinstall,

        CleanSystem_Lock,
        CleanSystem_Activate,
        CleanSystem_Feature,

        /// <summary>
        /// Expired lies between groups and takes the number after CleanSystem_Feature.
        /// </summary>
        Expired,

        DeviceManage_Lock,
        DeviceManage_Activate,
        DeviceManage_Export,

        DeviceManage_AddContent,
        DeviceManage_Files,
        DeviceManage_ByCategory,
        DeviceManage_ByCategory_Photo,
        DeviceManage_ByCategory_Video,
        DeviceManage_ByCategory_Audio,
        DeviceManage_ByCategory_Message,
        DeviceManage_ByCategory_Ringtone,
        DeviceManage_ByCategory_Contact,
        DeviceManage_ByCategory_CallLog,
        DeviceManage_ByCategory_Calendar,
        DeviceManage_ByCategory_Document,
        DeviceManage_ByCategory_Book,
        DeviceManage_ByCategory_App,
        DeviceManage_ByCategory_Apk,
        DeviceManage_ByCategory_Zip,
        DeviceManage_AM_iPhoneToAndroid,
        DeviceManage_AM_AndroidToAndroid,
        DeviceManage_WM_iPhoneToAndroid,
        DeviceManage_WM_AndroidToAndroid,
        DeviceManage_WM_RestoreBackupToDevice,
        DeviceManage_WM_RestoreToDevice,
        DeviceManage_WM_RestoreToPC,

        /// <summary>
        /// The BuyNow group ends the counted members, so a new counted member added after
        /// BuyNow_Manager shifts no existing number.
        /// </summary>
        BuyNow,
        BuyNow_Recovery,
        BuyNow_Extract,
        BuyNow_Unlock,
        BuyNow_Bypass,
        BuyNow_Repair,
        BuyNow_Reinstall,
        BuyNow_Clean,
        BuyNow_Manager,
        /// <summary>
        /// Each alias equals an earlier member, so comparing an alias with its target gives true.
        /// Enum.ToString on such a value may return either name.
        /// </summary>
        CLEAN = CleanSystem_Feature,
        AnalysisDRDeviceType = Recovery_DeviceData_Deep_ToPC,
        AnalysisQRDeviceType = Recovery_DeviceData_Quick_ToPC,
        AndroidMaster = DeviceManage_AM_AndroidToAndroid,
        AndroidMover = DeviceManage_AM_iPhoneToAndroid,
        Chat = DeviceManage_WM_RestoreToPC,
        DM_AllData_App = DeviceManage_ByCategory_App,
        DM_AllData_Books = DeviceManage_ByCategory_Book,
        DM_AllData_Calendar = DeviceManage_ByCategory_Calendar,
        DM_AllData_CallLog = DeviceManage_ByCategory_CallLog,
        DM_AllData_Contact = DeviceManage_ByCategory_Contact,
        DM_AllData_Document = DeviceManage_ByCategory_Document,
        /// <summary>
        /// DM_AllData_Found, DM_AllData_WhatsApp, DM_AllData_WhatsAppBusiness and DM_DataClean all
        /// equal DeviceManage_ByCategory. They cannot be told apart at run time, and a switch
        /// cannot list two of them as separate cases.
        /// </summary>
        DM_AllData_Found = DeviceManage_ByCategory,
        DM_AllData_Message = DeviceManage_ByCategory_Message,
        DM_AllData_Music = DeviceManage_ByCategory_Audio,
        DM_AllData_Photo = DeviceManage_ByCategory_Photo,
        DM_AllData_Videos = DeviceManage_ByCategory_Video,
        DM_AllData_WhatsApp = DeviceManage_ByCategory,
        DM_AllData_WhatsAppBusiness = DeviceManage_ByCategory,
        DM_DataClean = DeviceManage_ByCategory,
        /// <summary>
        /// This name and DataManager_Export_Main both equal DeviceManage_Export.
        /// </summary>
        DataManagerTransfComplete = DeviceManage_Export,
        DataManager_Export_Main = DeviceManage_Export,
        DeviceManagerPage = DeviceManage_Files,
        ExtractGoogleWhatsAppDetailToDevice = Extract_GoogleWhatsApp_ToDevice,
        ExtractGoogleWhatsAppDetailToPC = Extract_GoogleWhatsApp_ToPC,
        /// <summary>
        /// ExtractPhoneData and SystemBroken both equal Extract_BrokenDevice.
        /// </summary>
        ExtractPhoneData = Extract_BrokenDevice,
        Import_Register = DeviceManage_AddContent,
        PageBackupRestore = Extract_GoogleBackup_ToDevice,
        RecoverToPCPage = Recovery_WhatsApp_ToPC,
        RecoverToPhonePage = Recovery_WhatsApp_ToDevice,
        SIMCArd = Extract_SIMCard_ToPC,
        SystemBroken = Extract_BrokenDevice,
        TransferDRDeviceType = Recovery_DeviceData_Deep_ToDevice,
        TransferQRDeviceType = Recovery_DeviceData_Quick_ToDevice,
        WhatsAppComputerToAndroid = DeviceManage_WM_AndroidToAndroid,
        WhatsAppComputerToPhone = DeviceManage_WM_iPhoneToAndroid,
        WhatsApp_Transfer_InComplete_Android_Traffic_Permission = DeviceManage_WM_RestoreToDevice,
        WhattsApp_Restore_Steup = DeviceManage_WM_RestoreBackupToDevice,
        /// <summary>
        /// cComplete equals Recovery_Activate, which is 10, so it names no separate page.
        /// </summary>
        cComplete = Recovery_Activate
    }
}
