namespace Resource
{
    /// <summary>
    /// Names of the image resources (the language packs' keys) that code looks up by constant.
    /// </summary>
    public static class ImageNameKey
    {
        public const string IMG_Attachment_location_default = nameof(IMG_Attachment_location_default);
        public const string SVG_WhatsApp_Audio = nameof(SVG_WhatsApp_Audio);
        public const string SVG_WhatsApp_Contact = nameof(SVG_WhatsApp_Contact);
        public const string SVG_WhatsApp_DefaultPhoto = nameof(SVG_WhatsApp_DefaultPhoto);
    }
}
