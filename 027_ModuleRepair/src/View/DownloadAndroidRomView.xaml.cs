using System.Windows.Controls;

namespace Module.Repair.View
{
    /// <summary>
    /// Firmware download progress.
    /// </summary>
    public partial class DownloadAndroidRomView : UserControl
    {
        public DownloadAndroidRomView()
        {
            InitializeComponent();
        }
    }
}
