using System.Windows.Controls;

namespace Module.Repair.View
{
    /// <summary>
    /// Result of the flash.
    /// </summary>
    public partial class FlashRomCompleteView : UserControl
    {
        public FlashRomCompleteView()
        {
            InitializeComponent();
        }
    }
}
