namespace Core.Samsung.Model
{
    public enum FlashStep
    {
        Extract,
        ExtractAP,
        BaleAP,
        FlashRom
    }

    /// <summary>
    /// Steps shown in download progress reports.
    /// </summary>
    public enum PrepareRomStep
    {
        download,
        check,
        /// <summary>
        /// Set while the downloaded archive is being checked.
        /// </summary>
        decrypt
    }
}
