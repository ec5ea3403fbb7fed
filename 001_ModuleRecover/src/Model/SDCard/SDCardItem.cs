using Module.Base.Model;
using PartitionScan.Model;

namespace Module.Recover.Model.SDCard
{
    /// <summary>
    /// A memory card the user can pick on the connected page.
    /// </summary>
    public class SDCardItem : ModelBase
    {
        public SDCardItem(RemovableDisk removableDisk)
        {
            _removableDisk = removableDisk;
        }

        public RemovableDisk _removableDisk { get; }
    }
}
