/*
 * Code-behind for the web ROM download page; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Module.Repair.View
{
    /// <summary>
    /// WebDownloadAndroidRomView.xaml 的交互逻辑
    /// </summary>
    public partial class WebDownloadAndroidRomView : UserControl
    {
        public WebDownloadAndroidRomView()
        {
            InitializeComponent();
        }
    }
}
