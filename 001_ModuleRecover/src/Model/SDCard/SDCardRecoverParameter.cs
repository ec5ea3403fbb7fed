using PartitionScan.Model;
using PartitionScan.Partition;
using System.Collections.Generic;

namespace Module.Recover.Model.SDCard
{
    /// <summary>
    /// SD card recovery: the mode, the card, its partition, and what was chosen and where it goes.
    /// </summary>
    public class SDCardRecoverParameter
    {
        /// <summary>
        /// True for standard recovery (deleted data), false for advanced.
        /// </summary>
        public bool isScanDeletedData { get; set; }

        public RemovableDisk partition { get; set; }

        public PartitionBase partitionScan { get; set; }

        /// <summary>
        /// Asks the data page to scan the partition afresh.
        /// </summary>
        public bool isNeedScaning { get; set; }

        public string saveFolderPath { get; set; }

        public List<SDCardDataItem> SelectedItems { get; set; } = new List<SDCardDataItem>();
    }
}
