/*
 * Describes one backup entry for display: its source device type, name, path, creation date and
 * size as text, plus select, view and delete commands that each receive the item.
 */
using Module.Base.Model;
using Prism.Commands;

namespace Module.DeviceManager.Model
{
    public class BackupItem : ModelBase
    {
        public DeviceType BackupSourceType { get; internal set; }

        public string BackupName { get; set; }

        public string ItemPath { get; set; }

        public string CreateDate { get; set; }

        public string Size { get; set; }

        public DelegateCommand<BackupItem> SelectCommand { get; set; }

        public DelegateCommand<BackupItem> ViewCommand { get; set; }

        public DelegateCommand<BackupItem> DeleteCommand { get; set; }
    }
}
