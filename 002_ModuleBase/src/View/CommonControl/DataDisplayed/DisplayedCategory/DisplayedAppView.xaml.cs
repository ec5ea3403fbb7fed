/*
 * Code-behind with no logic of its own; its constructor only loads the markup-defined element
 * tree.
 */
using System.Windows.Controls;

namespace Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory
{
    /// <summary>
    /// DisplayedAppView.xaml 的交互逻辑
    /// </summary>
    public partial class DisplayedAppView : UserControl
    {
        public DisplayedAppView()
        {
            InitializeComponent();
        }
    }
}
