/*
 * Names attachment kinds; Unknown comes first, so it is the zero default.
 */
namespace Service.Export.Enums
{
    public enum EAttachmentType
    {
        Unknown,
        Document,
        Audio,
        Zip,
        Contact,
        Emoji,
        File,
        Image,
        Location,
        Video
    }
}
