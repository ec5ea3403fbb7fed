namespace Module.DeviceManager.Resources.Languages
{
    /// <summary>
    /// Keys of the WhatsApp manager's texts in the language packs (the value is the key itself).
    /// </summary>
    public static class WhatsAppRestoreResources
    {
        public const string WhatsApp_Source_No_Install_Whatsapp = nameof(WhatsApp_Source_No_Install_Whatsapp);
        public const string WhatsApp_Source_iOS_No_Install_Whatsapp = nameof(WhatsApp_Source_iOS_No_Install_Whatsapp);
        public const string WhatsApp_Target_No_Install_Whatsapp = nameof(WhatsApp_Target_No_Install_Whatsapp);
    }
}
