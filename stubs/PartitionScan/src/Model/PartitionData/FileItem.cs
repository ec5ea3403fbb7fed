// Stands in for the partition-scan engine.
using System.Collections.Generic;

namespace PartitionScan.Model.PartitionData
{
    /// <summary>
    /// A file or folder found on a partition; a root only groups the items to recover.
    /// </summary>
    public class FileItem
    {
        public bool IsRoot { get; set; }

        /// <summary>
        /// Where the item is on the partition.
        /// </summary>
        public string Path { get; set; }

        public List<FileItem> Child { get; } = new List<FileItem>();
    }
}
