// Stands in for the partition-scan engine.
namespace PartitionScan.Model
{
    /// <summary>
    /// Whether a removable disk came or went.
    /// </summary>
    public enum DiskStatusType
    {
        ADD,
        REMOVE
    }
}
