namespace Project.Enums.Data
{
    /// <summary>
    /// What the extract module reads.
    /// </summary>
    public enum ExtractDataType
    {
        GoogleBackup,
        Messages,
        Restore,
        SocialData,
        WhatsApp,
        Whatsapp = WhatsApp
    }
}
