/*
 * Bridges this window's WPF events to the Prism event aggregator: key presses, activation,
 * support-panel resizes and, when a config flag is on, every raw window message are published as
 * events. Support-position requests get back a function that measures the panel on demand. Load
 * and close are forwarded to the view model's commands. The message hook is installed once the
 * native window handle exists.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using CommonServiceLocator;
using CustomControls.Controls;
using Prism.Events;
using Project.Events;
using Utilities.WPF.UI;
using Utilities.Config;

namespace Project.Shell
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : CustomControls.Controls.Window
    {
        /// <summary>
        /// Resolved when the window is constructed and shared by the message hook and the key
        /// handler.
        /// </summary>
        private IEventAggregator _iEvent = ServiceLocator.Current.GetInstance<IEventAggregator>();

        public MainWindow()
        {
            InitializeComponent();
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<EventGetSupportPosition>().Subscribe(OnGetSupportPosition);
        }

        /// <summary>
        /// The requester receives a function rather than a Rect, so the bounds reflect the panel's
        /// layout at the moment the function is called.
        /// </summary>
        private void OnGetSupportPosition(Action<Func<Rect>> obj)
        {
            obj.Invoke(() =>
            {
                // The panel's top-left corner in window coordinates.
                var point = SupportPanel.TranslatePoint(new Point(), this);
                if (FlowDirection == FlowDirection.LeftToRight)
                    return new Rect(point.X, point.Y, SupportPanel.ActualWidth, SupportPanel.ActualHeight);
                // In right-to-left layout X is counted from the window's right edge: a width of
                // 800, point.X of 100 and a panel width of 50 give 650.
                return new Rect(ActualWidth - point.X - SupportPanel.ActualWidth, point.Y, SupportPanel.ActualWidth, SupportPanel.ActualHeight);
            });
        }

        /// <summary>
        /// The view model's start (home page, update and registration checks) runs once the window is shown.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as MainWindowViewModel)?.LoadedCommand.Execute(null);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            (DataContext as MainWindowViewModel)?.ClosingCommand.Execute(null);
        }

        /// <summary>
        /// One shared context menu serves every menu button: it takes the clicked button's data
        /// context and opens anchored to that button.
        /// </summary>
        void MenuBtn_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as Button;
            menu.DataContext = item.DataContext;
            menu.PlacementTarget = item;
            menu.IsOpen = true;
        }

        private void CustomWindow_Activated(object sender, EventArgs e)
        {
            // Published on a thread-pool task, so subscribers using Prism's default
            // publisher-thread option run off the UI thread.
            Task.Factory.StartNew(() =>
            {
                ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<WindowActivated>().Publish();
            });
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The HwndSource only exists after the source is initialized, which is why the hook is
            // added here and not in the constructor.
            var handle = PresentationSource.FromVisual(this) as HwndSource;
            handle.AddHook(new HwndSourceHook(WndProc));
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (ConfigTool.Instance.IsSendWindowHookMsg)
            {
                // Each message is forwarded as a FlashEvent; handled is never set, so WPF still
                // processes every message normally.
                _iEvent.GetEvent<FlashEvent>().Publish(new FlashEventData()
                {
                    msg = msg,
                    wParam = wParam,
                    lParam = lParam
                });
                return IntPtr.Zero;
            }

            return IntPtr.Zero;
        }

        private void IButtonBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Clips the button to rounded corners of radius 5.
            UITool.Clip(sender as FrameworkElement, new CornerRadius(5));
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Subscribers see keys in the preview stage, before the focused control handles them.
            _iEvent.GetEvent<EventKeyDown>().Publish(e);
        }

        private void SupportPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The payload is always true, so the event only signals that the panel's size changed.
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<EventSupportButtonChanges>().Publish(true);
        }
    }
}
