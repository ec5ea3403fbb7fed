/*
 * Code-behind for a brand picker that pages a row of products sideways and draws an underline
 * beneath the chosen product. Paging animates the WrapPanel's left margin rather than scrolling.
 * The left and right buttons switch their enabled state when each slide finishes. Checking a
 * product resets the panel, moves the underline to that product's position and width, and slides
 * back to the first page. Back returns the underline to its start.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Project.Shell.View.AndroidGuide
{
    /// <summary>
    /// Interaction logic for SelectBrandView.xaml
    /// </summary>
    public partial class SelectBrandView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectBrandView" /> class.
        /// </summary>
        public SelectBrandView()
        {
            InitializeComponent();
        }

        TranslateTransform transform;
        private void WrapPanel_Loaded(object sender, RoutedEventArgs e)
        {
            wrapPanel = sender as WrapPanel;
            // The panel is twice the control's current ActualWidth, so items past the visible area
            // stay laid out and a negative margin can bring them into view.
            wrapPanel.Width = ActualWidth * 2;
            transform = new TranslateTransform();
            wrapPanel.RenderTransform = transform;
        }

        private void Left_Click(object sender, RoutedEventArgs e)
        {
            // Left_Click is also called with null arguments from DeviceProduct_Checked and
            // Back_Click, and the panel may not have loaded yet.
            if (wrapPanel == null)
                return;
            LR.IsChecked = true;
            Storyboard sb = new Storyboard
            {
                Children = { CreateThicknessAnimation(wrapPanel,new PropertyPath(FrameworkElement.MarginProperty),new Thickness(0,0,0,0),240) }
            };
            // Button states change only when the slide completes, so at the start position LB ends
            // disabled and RB enabled.
            sb.Completed += Sb_Completed1;
            sb.Begin();
        }

        private void Sb_Completed1(object sender, EventArgs e)
        {
            LB.IsEnabled = false;
            RB.IsEnabled = true;
        }

        private void Right_Click(object sender, RoutedEventArgs e)
        {
            // The slide moves one 232-unit step for each child beyond the first four. For example,
            // 7 children give d = 3, num = 696 and a left margin of -696.
            var d = (wrapPanel.Children.Count - 4);
            double num = d * 232;
            RR.IsChecked = true;
            Storyboard sb = new Storyboard
            {
                Children = {CreateThicknessAnimation(wrapPanel,new PropertyPath(FrameworkElement.MarginProperty),
                new Thickness(-num,0,0,0),240.0)}
            };
            sb.Completed += Sb_Completed;
            sb.Begin();
        }

        private void Sb_Completed(object sender, EventArgs e)
        {
            LB.IsEnabled = true;
            RB.IsEnabled = false;
        }

        /// <summary>
        /// Builds a 500 ms (by default) sine ease-in-out margin animation and binds it directly to
        /// the element and property, so the Storyboard needs no name scope. Both paging handlers
        /// pass 240 ms.
        /// </summary>
        private ThicknessAnimation CreateThicknessAnimation(FrameworkElement el, PropertyPath propertyPath, Thickness to, double time = 500)
        {
            var sine = new SineEase()
            {
                EasingMode = EasingMode.EaseInOut
            };
            ThicknessAnimation animation = new ThicknessAnimation
            {
                To = to,
                EasingFunction = sine,
                Duration = TimeSpan.FromMilliseconds(time)
            };

            Storyboard.SetTargetProperty(animation, propertyPath);
            Storyboard.SetTarget(animation, el);

            return animation;
        }


        RadioButton lastSelectedProduct;
        WrapPanel wrapPanel;

        private void DeviceProduct_Checked(object sender, RoutedEventArgs e)
        {
            lastSelectedProduct = sender as RadioButton;
            // Checked can fire while the XAML is still being initialized; before load, only the
            // selection is recorded and no layout or animation work runs.
            if (IsLoaded)
            {
                if (wrapPanel != null)
                {
                    // Re-running the load handler recomputes the doubled width from the current
                    // ActualWidth and installs a fresh transform.
                    WrapPanel_Loaded(wrapPanel, null);
                }
                AnimationSelectionLine(lastSelectedProduct);
                // The buttons are set here at once, and set again when the slide back completes.
                LB.IsEnabled = false;
                RB.IsEnabled = true;
                LR.IsChecked = true;
                Left_Click(null, null);
            }
        }

        private void AnimationSelectionLine(RadioButton radioButton)
        {
            if (wrapPanel == null)
                return;
            // The button's top-left corner relative to SelectionProductPanel gives the underline's
            // target X, and its ActualWidth becomes the underline's width.
            var p = radioButton.TranslatePoint(new Point(), SelectionProductPanel);
            Storyboard sb = new Storyboard();
            sb.Children.Add(CreateAnimation(SelectionLine, new PropertyPath("RenderTransform.X"), p.X));
            sb.Children.Add(CreateAnimation(SelectionLine, new PropertyPath(FrameworkElement.WidthProperty), radioButton.ActualWidth));
            // SnapshotAndReplace lets a new selection take over a running underline animation from
            // its current value instead of jumping.
            sb.Begin(SelectionLine, HandoffBehavior.SnapshotAndReplace, true);
        }

        /// <summary>
        /// This is the double-valued counterpart of CreateThicknessAnimation, with the same easing
        /// and default duration, used for the underline's X offset and width.
        /// </summary>
        private DoubleAnimation CreateAnimation(FrameworkElement el, PropertyPath propertyPath, double to, double time = 500)
        {

            var sine = new SineEase() { EasingMode = EasingMode.EaseInOut };
            var animation = new DoubleAnimation
            {
                To = to,
                EasingFunction = sine,
                Duration = TimeSpan.FromMilliseconds(time)
            };

            Storyboard.SetTargetProperty(animation, propertyPath);
            Storyboard.SetTarget(animation, el);

            return animation;
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            Storyboard sb = new Storyboard();
            // Back puts the underline at X 0 with width 200, then slides the panel to the first
            // page.
            sb.Children.Add(CreateAnimation(SelectionLine, new PropertyPath("RenderTransform.X"), 0));
            sb.Children.Add(CreateAnimation(SelectionLine, new PropertyPath(FrameworkElement.WidthProperty), 200));
            sb.Begin(SelectionLine, HandoffBehavior.SnapshotAndReplace, true);
            Left_Click(null, null);
        }
    }
}
