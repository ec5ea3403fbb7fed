using System.Windows.Controls;

namespace Module.Repair.View
{
    /// <summary>
    /// Entry page of the repair module.
    /// </summary>
    public partial class RepairHomeView : UserControl
    {
        public RepairHomeView()
        {
            InitializeComponent();
        }
    }
}
