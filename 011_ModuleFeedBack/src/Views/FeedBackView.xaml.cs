/*
 * Code-behind for the feedback dialog view that keeps the control's height equal to the height of
 * a panel inside it whenever that panel resizes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Module.FeedBack.Views
{
    /// <summary>
    /// FeedBackView.xaml 的交互逻辑
    /// </summary>
    public partial class FeedBackView : UserControl
    {
        public FeedBackView()
        {
            InitializeComponent();
        }

        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // If the panel grows to 300, Height becomes 300, and that fixed value holds until the
            // panel's next resize.
            this.Height = e.NewSize.Height;
        }
    }
}
