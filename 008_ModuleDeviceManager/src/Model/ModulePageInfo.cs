namespace Module.DeviceManager.Model
{
    /// <summary>
    /// Support dialog pages the WhatsApp manager opens (the support dialog's SupportType).
    /// </summary>
    public enum ModulePageInfo
    {
        /// <summary>
        /// The page for a WhatsApp backup that could not be read, as the other modules open it.
        /// </summary>
        WAAnalyzeFailed = 2,
    }
}
