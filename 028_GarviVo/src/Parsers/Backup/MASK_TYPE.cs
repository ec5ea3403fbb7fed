/*
 * File-type codes with the same values as the POSIX mode bits for a link, a regular file and a
 * directory.
 */
namespace GarviVo.Parsers.Backup
{
    public enum MASK_TYPE : int
    {
         MASK_SYMBOLIC_LINK = 0xA000,
         MASK_REGULAR_FILE  = 0x8000,
         MASK_DIRECTORY = 0x4000,
    }
}
