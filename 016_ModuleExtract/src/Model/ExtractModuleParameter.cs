using Module.Base.Model.Parameter;
using Module.Extract.Model.Phone;
using Module.Extract.Model.SIM;
using Project.AndroidData.Connect;

namespace Module.Extract.Model
{
    /// <summary>
    /// The state the extract module's pages hand on to each other: the device in use, the
    /// selected data types, and one parameter for each function (Google backup, SIM card, broken
    /// phone).
    /// </summary>
    public class ExtractModuleParameter : ModuleParameterBase
    {
        public AdbDevice _currentDevice { get; set; }

        /// <summary>
        /// The selected data types as one comma separated string, for tracking.
        /// </summary>
        public string SelectedTypeString { get; set; }

        public GoogleParameter googleParameter { get; set; } = new GoogleParameter();

        public SIMParameter sIMParameter { get; set; } = new SIMParameter();

        public PhoneParameter phoneParameter { get; set; } = new PhoneParameter();
    }
}
