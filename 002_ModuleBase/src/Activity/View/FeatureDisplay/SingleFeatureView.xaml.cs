/*
 * Code-behind for a feature view control that loads its XAML. On every SizeChanged of a bordered
 * element, it calls UITool.Clip on that element with the value 10, so the clip is worked out again
 * for the new size.
 */
using Module.Base.Model.Activation.Preferences;
using System.Windows;
using System.Windows.Controls;
using Utilities.WPF.UI;

namespace Module.Base.Activity.View.FeatureDisplay
{
    /// <summary>
    /// SingleFeatureView.xaml 的交互逻辑
    /// </summary>
    public partial class SingleFeatureView : UserControl
    {
        public SingleFeatureView()
        {
            InitializeComponent();
        }
        private void Border_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UITool.Clip(sender as FrameworkElement,10);
        }
    }
}
