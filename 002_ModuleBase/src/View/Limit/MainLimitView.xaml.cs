/*
 * Code-behind for a view holding a popup. Pressing the mouse on the popup activates the window
 * that hosts it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Module.Base.View.Limit
{
    /// <summary>
    /// MainLimitView.xaml 的交互逻辑
    /// </summary>
    public partial class MainLimitView : UserControl
    {
        public MainLimitView()
        {
            InitializeComponent();
        }

        private void PopupBuy_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var popup = sender as System.Windows.Controls.Primitives.Popup;
            activatewindow(popup);
        }

        private void activatewindow(System.Windows.Controls.Primitives.Popup element)
        {
            var window = element.Parent as Window;
            if (window!=null)
            {
                window.Activate();
            }
            else
            {
                // Otherwise the popup must sit in a Grid directly inside this view, and the view
                // must sit directly in a Window.
                var parent = (element.Parent as Grid).Parent as MainLimitView;
                (parent.Parent as Window).Activate();
            }
        }
    }
}
