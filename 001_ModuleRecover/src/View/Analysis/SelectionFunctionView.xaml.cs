/*
 * Slides a highlight element, PART_BD, along the row of function radio buttons. On hover it moves
 * under the hovered button, and on mouse leave it returns under the last checked one. Each target
 * is measured relative to PART_P1 and applied to the highlight's RenderTransform.X by a storyboard
 * with a single keyframe.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Module.Recover.View.Analysis
{
    public partial class SelectionFunctionView : UserControl
    {
        /// <summary>
        /// Holds the checked button, set when one loads already checked or becomes checked, and
        /// null until then.
        /// </summary>
        RadioButton _lastCkecked = null;

        public SelectionFunctionView()
        {
            InitializeComponent();
        }

        private void IRadioButtonBase_Loaded(object sender, RoutedEventArgs e)
        {
            var item = (RadioButton)sender;
            if(item != null && item.IsChecked == true)
            {
                _lastCkecked = item;
                // A zero duration puts the highlight in place at once on load instead of sliding
                // it in.
                Animation(_lastCkecked, 0);
            }
        }

        private void IRadioButtonBase_Checked(object sender, RoutedEventArgs e)
        {
            _lastCkecked = (RadioButton)sender;
        }

        private void IRadioButtonBase_MouseEnter(object sender, MouseEventArgs e)
        {
            Animation(sender);
        }

        private void IRadioButtonBase_MouseLeave(object sender, MouseEventArgs e)
        {
            Animation(_lastCkecked);
        }

        private void Animation(object sender, double time = 0.3)
        {
            double point = 0;

            // While nothing has been checked, the target stays 0 whatever button is hovered, and
            // MouseLeave's null sender is never cast. Otherwise a button whose left edge is 120 px
            // right of PART_P1 gives a target of 120.
            if(_lastCkecked != null)
            {
                RadioButton radioButton = (RadioButton)sender;
                var p = radioButton.TranslatePoint(new Point(), PART_P1);
                point = p.X;
            }

            System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames animation = new System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames();
            animation.KeyFrames.Add(new System.Windows.Media.Animation.EasingDoubleKeyFrame() { KeyTime = System.TimeSpan.FromSeconds(time), Value = point });
            System.Windows.Media.Animation.Storyboard.SetTarget(animation, PART_BD);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(animation, new PropertyPath("RenderTransform.X"));

            System.Windows.Media.Animation.Storyboard storyboard = new System.Windows.Media.Animation.Storyboard();
            storyboard.Children.Add(animation);
            storyboard.Begin();
        }
    }
}
