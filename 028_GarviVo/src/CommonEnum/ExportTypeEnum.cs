/*
 * Export kinds numbered 1 to 3; the default zero is unnamed.
 */
namespace GarviVo.CommonEnum
{
    public enum ExportTypeEnum
    { 
        Tracks=1,
        SinglePlaylist=2,
        Rebuild=3
    }
}
