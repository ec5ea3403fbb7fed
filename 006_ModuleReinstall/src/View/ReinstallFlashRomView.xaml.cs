using System.Windows.Controls;

namespace Module.Reinstall.View
{
    /// <summary>
    /// Flash progress.
    /// </summary>
    public partial class ReinstallFlashRomView : UserControl
    {
        public ReinstallFlashRomView()
        {
            InitializeComponent();
        }
    }
}
