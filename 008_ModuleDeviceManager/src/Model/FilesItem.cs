/*
 * A file entry that also records whether it is a folder.
 */
using Module.Base.Model.DataDisplayed;

namespace Module.DeviceManager.Model
{
    internal class FilesItem : DataFileBase
    {
        public bool IsFolder { get; set; }
    }
}
