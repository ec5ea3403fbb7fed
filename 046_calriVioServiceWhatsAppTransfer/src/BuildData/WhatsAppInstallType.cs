namespace calriVio.Service.WhatsAppTransfer.BuildData
{
    /// <summary>
    /// Which WhatsApp a phone holds.
    /// </summary>
    public enum WhatsAppInstallType
    {
        NotExisted,

        /// <summary>
        /// The old WhatsApp (2.11 and before) that the USB backup installs.
        /// </summary>
        LowVersion,

        OnlyWhatsApp
    }
}
