using System.Windows.Controls;

namespace Module.Extract.View.SystemBrokenPhone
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
