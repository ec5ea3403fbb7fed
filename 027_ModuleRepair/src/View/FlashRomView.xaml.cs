using System.Windows.Controls;

namespace Module.Repair.View
{
    /// <summary>
    /// Flash progress.
    /// </summary>
    public partial class FlashRomView : UserControl
    {
        public FlashRomView()
        {
            InitializeComponent();
        }
    }
}
