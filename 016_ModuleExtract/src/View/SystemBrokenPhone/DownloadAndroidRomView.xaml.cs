using System.Windows.Controls;

namespace Module.Extract.View.SystemBrokenPhone
{
    /// <summary>
    /// Progress of the firmware download.
    /// </summary>
    public partial class DownloadAndroidRomView : UserControl
    {
        public DownloadAndroidRomView()
        {
            InitializeComponent();
        }
    }
}
