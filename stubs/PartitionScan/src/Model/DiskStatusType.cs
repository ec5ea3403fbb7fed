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
