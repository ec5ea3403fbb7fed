using System.Windows.Controls;

namespace Module.Repair.View
{
    /// <summary>
    /// Result of the firmware download.
    /// </summary>
    public partial class DownloadAndroidRomCompleteView : UserControl
    {
        public DownloadAndroidRomCompleteView()
        {
            InitializeComponent();
        }
    }
}
