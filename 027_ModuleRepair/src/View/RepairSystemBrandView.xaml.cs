using System.Windows.Controls;

namespace Module.Repair.View
{
    /// <summary>
    /// The user types the firmware (PDA) version of the phone.
    /// </summary>
    public partial class RepairSystemBrandView : UserControl
    {
        public RepairSystemBrandView()
        {
            InitializeComponent();
        }
    }
}
