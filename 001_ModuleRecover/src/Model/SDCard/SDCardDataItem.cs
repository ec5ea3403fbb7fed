using Module.Base.Model.DataDisplayed;
using PartitionScan.Model.PartitionData;

namespace Module.Recover.Model.SDCard
{
    /// <summary>
    /// A file found on the memory card, as the data page lists it.
    /// </summary>
    public class SDCardDataItem : DataItemBase
    {
        public SDCardDataItem(FileItem file)
        {
            _file = file;
        }

        public FileItem _file { get; }
    }
}
