/*
 * Code-behind with no logic beyond its constructor, which builds the element tree from the XAML.
 */
using System.Windows.Controls;

namespace Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory
{
    /// <summary>
    /// DisplayedCacheView.xaml 的交互逻辑
    /// </summary>
    public partial class DisplayedCacheView : UserControl
    {
        public DisplayedCacheView()
        {
            InitializeComponent();
        }
    }
}
