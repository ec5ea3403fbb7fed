// Stands in for the partition-scan engine.
namespace PartitionScan.Model.Recover
{
    public enum RecoverResultType
    {
        /// <summary>
        /// Every file was recovered.
        /// </summary>
        Success,
        /// <summary>
        /// Some files were recovered.
        /// </summary>
        Partial,
        /// <summary>
        /// No file was recovered.
        /// </summary>
        Nofile
    }
}
