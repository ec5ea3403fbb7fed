using System.Windows.Controls;

namespace Module.Extract.View.SystemBrokenPhone
{
    /// <summary>
    /// The phone's model and system version, to find its firmware.
    /// </summary>
    public partial class RepairSystemBrandView : UserControl
    {
        public RepairSystemBrandView()
        {
            InitializeComponent();
        }
    }
}
