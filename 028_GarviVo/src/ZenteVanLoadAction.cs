/*
 * Load actions: NoSync is 0, SyncPlayCounts is 1, and All aliases SyncPlayCounts.
 */
namespace GarviVo
{
    public enum ZenteVanLoadAction 
    { 
        NoSync =0, 
        SyncPlayCounts,
        All = SyncPlayCounts
    }
}
