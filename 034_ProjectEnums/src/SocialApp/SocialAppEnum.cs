namespace Project.Enums.SocialApp
{
    /// <summary>
    /// The social app a chat comes from.
    /// </summary>
    public enum SocialAppEnum
    {
        WhatsApp,
        Line,
        GoogleWhatsApp,
        Android
    }
}
