/*
 * Code-behind for a view defined entirely in XAML; the constructor only runs InitializeComponent.
 */
using System.Windows.Controls;

namespace Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory
{
    /// <summary>
    /// DisplayedBooksView.xaml 的交互逻辑
    /// </summary>
    public partial class DisplayedBooksView : UserControl
    {
        public DisplayedBooksView()
        {
            InitializeComponent();
        }
    }
}
