using System.Windows.Controls;

namespace Module.Repair.View.Guide
{
    /// <summary>
    /// How to put the phone into recovery mode.
    /// </summary>
    public partial class RecoveryGuideView : UserControl
    {
        public RecoveryGuideView()
        {
            InitializeComponent();
        }
    }
}
