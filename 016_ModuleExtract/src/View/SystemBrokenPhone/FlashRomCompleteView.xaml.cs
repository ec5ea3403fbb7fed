using System.Windows.Controls;

namespace Module.Extract.View.SystemBrokenPhone
{
    /// <summary>
    /// Result of the firmware flash.
    /// </summary>
    public partial class FlashRomCompleteView : UserControl
    {
        public FlashRomCompleteView()
        {
            InitializeComponent();
        }
    }
}
