using System.Windows.Controls;

namespace Module.Extract.View.SystemBrokenPhone
{
    /// <summary>
    /// Where to download the firmware by hand, and the file chosen.
    /// </summary>
    public partial class WebDownloadAndroidRomView : UserControl
    {
        public WebDownloadAndroidRomView()
        {
            InitializeComponent();
        }
    }
}
