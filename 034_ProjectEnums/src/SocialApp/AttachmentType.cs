namespace Project.Enums.SocialApp
{
    /// <summary>
    /// Kinds of attachment of a chat message.
    /// </summary>
    public enum AttachmentType
    {
        Audio,
        Card,
        Files,
        Image,
        Location,
        Text,
        Video
    }
}
