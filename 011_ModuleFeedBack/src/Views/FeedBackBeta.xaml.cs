/*
 * Code-behind for the FeedBackBeta user control, whose constructor loads the layout defined in
 * markup through InitializeComponent before any of its handlers can run.
 */
using System.Windows;
using System.Windows.Controls;

namespace Module.FeedBack.Views
{
    /// <summary>
    /// FeedBackBeta.xaml 的交互逻辑
    /// </summary>
    public partial class FeedBackBeta : UserControl
    {
        public FeedBackBeta()
        {
            InitializeComponent();
        }

        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
