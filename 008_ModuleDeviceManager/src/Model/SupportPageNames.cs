namespace Module.DeviceManager.Model
{
    /// <summary>
    /// Support dialog pages the data manager opens by name (the support dialog's SupportType).
    /// </summary>
    public static class SupportPageNames
    {
        /// <summary>
        /// The general questions page, the support dialog's default.
        /// </summary>
        public const int DataManager_General_Question = 0;
    }
}
