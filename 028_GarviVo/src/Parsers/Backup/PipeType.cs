/*
 * Two pipe modes: BackUp is 0, Restore is 1.
 */
namespace GarviVo.Parsers.Backup
{
    public enum PipeType 
    { 
        BackUp=0, 
        Restore=1
    }

}
