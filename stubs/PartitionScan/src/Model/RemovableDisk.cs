// Stands in for the partition-scan engine.
namespace PartitionScan.Model
{
    /// <summary>
    /// A removable disk (a memory card in a reader) seen on this computer.
    /// </summary>
    public class RemovableDisk
    {
        /// <summary>
        /// The volume label, else the drive letter.
        /// </summary>
        public string DiskName { get; set; }

        /// <summary>
        /// The drive's root, e.g. "E:\".
        /// </summary>
        public string DiskLetter { get; set; }

        /// <summary>
        /// True when the disk is ready to be read.
        /// </summary>
        public bool IsAvailable { get; set; }

        public DiskStatusType ChangeType { get; set; }
    }
}
