namespace Module.DeviceManager.Resources.Languages
{
    /// <summary>
    /// Keys of the prompt window texts in the language packs (the value is the key itself).
    /// </summary>
    public static class WindowsTipResources
    {
        public const string PromptWindow_UnsetBackupEncryption = nameof(PromptWindow_UnsetBackupEncryption);
    }
}
