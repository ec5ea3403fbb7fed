// Stands in for the partition-scan engine.
namespace PartitionScan.Model.Recover
{
    /// <summary>
    /// How a recovery ended.
    /// </summary>
    public class RecoverResult
    {
        public RecoverResultType resultType { get; set; }

        public int successCount { get; set; }

        public int failedCount { get; set; }
    }
}
