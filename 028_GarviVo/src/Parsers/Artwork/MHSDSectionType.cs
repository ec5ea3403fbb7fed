
/*
 * Internal section kinds numbered 1 to 3; zero matches no member.
 */
namespace GarviVo.Parsers.Artwork
{
    internal enum MHSDSectionType
    {
        Images = 1,
        Albums = 2,
        Files = 3
    }
}
