/*
 * Android superuser-request view whose height is kept equal to its stack panel's height.
 */
using System.Windows;
using System.Windows.Controls;

namespace Module.Base.View.DialogWindow.Permission.Android
{
    /// <summary>
    /// RequestSuperuserView.xaml 的交互逻辑
    /// </summary>
    public partial class RequestSuperuserView : UserControl
    {

        public RequestSuperuserView()
        {
            InitializeComponent();
        }

        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // On every panel resize, the panel's new height becomes this control's explicit
            // Height.
            this.Height = e.NewSize.Height;
        }
    }
}
