/*
 * Slides a highlight element, PART_BD, sideways beneath the function radio buttons. Hovering a
 * button moves the highlight under it, and leaving moves it back under the checked button. Each
 * position is measured against PART_P1 and animated over 0.3 seconds unless a time is given.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Module.DeviceManager.View
{
    /// <summary>
    /// Interaction logic for SelectFunctionView.xaml
    /// </summary>
    public partial class SelectFunctionView : UserControl
    {
        /// <summary>
        /// The last checked button stays null until a button is checked or loads checked, and while
        /// it is null every animation targets X = 0.
        /// </summary>
        private RadioButton _lastCkecked;
        public SelectFunctionView()
        {
            InitializeComponent();
        }
        private void Animation(object sender, double time = 0.3)
        {
            // X is the sender's left edge relative to PART_P1; for example, a button sitting 120
            // px right of PART_P1 moves the highlight to X = 120.
            var x = _lastCkecked != null ? ((RadioButton)sender).TranslatePoint(new Point(), PART_P1).X : 0;
            var animation = new DoubleAnimationUsingKeyFrames();
            animation.KeyFrames.Add(new EasingDoubleKeyFrame { KeyTime = TimeSpan.FromSeconds(time), Value = x });
            Storyboard.SetTarget(animation, PART_BD);
            Storyboard.SetTargetProperty(animation, new PropertyPath("RenderTransform.X"));
            var storyboard = new Storyboard { Children = { animation } };
            storyboard.Begin();
        }
        private void IRadioButtonBase_Checked(object sender, RoutedEventArgs e)
        {
            _lastCkecked = (RadioButton)sender;
        }
        private void IRadioButtonBase_Loaded(object sender, RoutedEventArgs e)
        {
            var rb = (RadioButton)sender;
            if (rb != null)
            {
                if (rb.IsChecked == true)
                {
                    _lastCkecked = rb;
                    // A time of 0 places the highlight under the initially checked button at once,
                    // with no visible slide.
                    Animation(_lastCkecked, 0);
                }
            }
        }
        private void IRadioButtonBase_MouseEnter(object sender, MouseEventArgs e)
        {
            Animation(sender);
        }
        private void IRadioButtonBase_MouseLeave(object sender, MouseEventArgs e)
        {
            // If no button has been checked, the null sender is never cast, because the position
            // lookup is skipped and 0 is used.
            Animation(_lastCkecked);
        }
    }
}
