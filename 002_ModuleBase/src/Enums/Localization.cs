namespace Module.Base.Enums
{
    /// <summary>
    /// Resource keys of the texts that callers pass by name (the value is the key itself).
    /// </summary>
    public static class Localization
    {
        public const string Module_DataManager_DeviceManager = nameof(Module_DataManager_DeviceManager);
        public const string Module_DataManager_AndroidMover = nameof(Module_DataManager_AndroidMover);
        public const string Module_DataManager_WhatsAppManager = nameof(Module_DataManager_WhatsAppManager);
    }
}
