/*
 * Code-behind for a popup user control; the constructor only loads the control's XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Module.Base.Activity.View.FeatureDisplay
{
    /// <summary>
    /// BuyPop.xaml 的交互逻辑
    /// </summary>
    public partial class BuyPop : UserControl
    {
        public BuyPop()
        {
            InitializeComponent();
        }
    }
}
