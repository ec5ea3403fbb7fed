using System.Windows.Controls;

namespace Module.Extract.View.SystemBrokenPhone
{
    /// <summary>
    /// Progress of the firmware flash.
    /// </summary>
    public partial class FlashRomView : UserControl
    {
        public FlashRomView()
        {
            InitializeComponent();
        }
    }
}
