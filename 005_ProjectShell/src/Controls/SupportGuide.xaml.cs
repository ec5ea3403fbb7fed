/*
 * Shows a guide overlay that darkens everything except a highlighted support-button area, with a
 * tip placed below that area. The constructor subscribes to aggregated events. Every key-down
 * event is marked handled, and each support-button change event rebuilds the clip. CreateClip
 * publishes a callback to ask for the button's current rectangle. If no subscriber answers, it
 * uses a fixed default rectangle. It is called on load and on every button change.
 */
using Prism.Events;
using Project.Events;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Project.Shell.Controls
{
    /// <summary>
    /// SupportGuide.xaml 的交互逻辑
    /// </summary>
    public partial class SupportGuide : UserControl
    {
        public SupportGuide()
        {
            InitializeComponent();
            CommonServiceLocator.ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<EventKeyDown>().Subscribe
                (
                    OnKeyDownEvent
                );
            CommonServiceLocator.ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<EventSupportButtonChanges>().Subscribe
                (
                    OnCreateClip
                );
        }

        private void OnCreateClip(bool obj)
        {
            this.CreateClip();
        }

        /// <summary>
        /// 屏蔽所有的键盘事件
        /// </summary>
        /// <param name="obj"></param>
        private void OnKeyDownEvent(KeyEventArgs obj)
        {
            obj.Handled = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focus();
            this.CreateClip();
        }

        private void CreateClip()
        {
            Rect rect = new Rect(900, 10, 100, 60);
            // A subscriber receives this callback and passes in a Func. Its result replaces rect
            // before the geometry is built, provided the subscriber runs on the publishing thread.
            CommonServiceLocator.ServiceLocator.Current.GetInstance<IEventAggregator>().
                GetEvent<EventGetSupportPosition>().Publish
                (
                    (Func<Rect> action) =>
                    {
                        rect = action.Invoke();
                    }
                );
            // Xor of the full 1010x600 area with the padded rectangle leaves a hole over the
            // button, so MG shows everywhere else.
            CombinedGeometry geometry = new CombinedGeometry() { GeometryCombineMode = GeometryCombineMode.Xor };
            Rect rect1 = new Rect(0, 0, 1010, 600);
            geometry.Geometry1 = new RectangleGeometry(rect1, 0, 0);
            var offset = 4;
            // Pads by 4 on each side, so the default 900,10,100,60 becomes 896,6,108,68.
            Rect rect2 = new Rect(rect.X - offset, rect.Y - offset, rect.Width + 2 * offset, rect.Height + 2 * offset);
            geometry.Geometry2 = new RectangleGeometry(rect2, 5, 5);
            MG.Clip = geometry;
            // Centres the tip under the hole and places it 10 below the button's bottom edge
            // (offset 4 plus 6).
            this.TipTT.X = rect2.X - ((Tip.ActualWidth - rect2.Width) / 2);
            this.TipTT.Y = rect.Y + rect.Height + offset + 6;
        }
    }
}
