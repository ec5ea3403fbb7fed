namespace Core.Samsung.Model
{
    public enum FlashStep
    {
        Extract,
        ExtractAP,
        BaleAP,
        FlashRom,
        // Names the repair and reinstall pages use for the same four stages, in order.
        Downloading = Extract,
        FlashBegin = ExtractAP,
        FlashCompleting = BaleAP,
        FlashTomato = FlashRom,
        Erase = Extract,
        CompatibleCheck = ExtractAP,
        Pit = BaleAP,
        Flash = FlashRom,
        FlashUsBoot = Extract,
        FlashUsPit = ExtractAP,
        FlashUsModem = BaleAP,
        FlashSystem = FlashRom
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
        decrypt,
        // Names the pages use for the download step.
        Step1 = download,
        ReadInfo = download,
        DownLoadRom = download
    }
}
