using System.Windows.Controls;

namespace Module.DeviceManager.View.DeviceManager.Import
{
    /// <summary>
    /// Selects the computer files to copy into the phone.
    /// </summary>
    public partial class ImportSelectView : UserControl
    {
        public ImportSelectView()
        {
            InitializeComponent();
        }
    }
}
