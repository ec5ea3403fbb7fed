// Stands in for the partition-scan engine.
namespace PartitionScan.Model.Recover
{
    /// <summary>
    /// One file recovered (or not): where it came from and where it was written.
    /// </summary>
    public class RecoverySignleFile
    {
        public string SourcePath { get; set; }

        public string SavePath { get; set; }

        public bool IsSuccess { get; set; }
    }
}
