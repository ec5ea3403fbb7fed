using System.Windows.Controls;

namespace Module.Reinstall.View
{
    /// <summary>
    /// Result of the flash.
    /// </summary>
    public partial class ReinstallFlashRomCompleteView : UserControl
    {
        public ReinstallFlashRomCompleteView()
        {
            InitializeComponent();
        }
    }
}
