/*
 * A file entry in the import list that carries its own delete command.
 */
using Module.Base.Model.DataDisplayed.Data;
using Prism.Commands;

namespace Module.DeviceManager.Model
{
    internal class ImportItemFile : DataFiles
    {
        public DelegateCommand<object> CommandDelete { get; set; }
    }
}
