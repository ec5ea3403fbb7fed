/*
 * Export-to-PC kinds numbered 0 to 2; ExportMedia is the default value.
 */
namespace GarviVo.CommonEnum
{
    public enum ToPcTypeEnum
    { 
        ExportMedia=0,
        ExportApp=1,
        ExportiTunes=2
    }
}
