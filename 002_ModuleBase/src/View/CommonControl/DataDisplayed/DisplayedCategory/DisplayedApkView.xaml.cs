/*
 * Code-behind with no logic of its own; everything it shows and does comes from the XAML.
 */
using System.Windows.Controls;

namespace Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory
{
    /// <summary>
    /// DisplayedApkView.xaml 的交互逻辑
    /// </summary>
    public partial class DisplayedApkView : UserControl
    {
        public DisplayedApkView()
        {
            InitializeComponent();
        }
    }
}
