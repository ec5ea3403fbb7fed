// Stands in for the PartitionScan engine's PartitionTool (the partition scan of SD cards and disks is not rebuilt).
namespace PartitionScan.Utilities
{
    public class PartitionTool
    {
        private static readonly object _lock = new object();
        private static PartitionTool _instance;

        public static PartitionTool Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new PartitionTool();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// Prepares the engine's file filter at start; without the engine there is no scan to filter.
        /// </summary>
        public void GetFileFilter()
        {
        }
    }
}
