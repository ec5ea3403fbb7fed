/*
 * Keeps AniPanel moving up and down for as long as the control stays loaded. Each run builds a new
 * storyboard that moves the panel's translate Y to -40, or to 320 when heading down, over 1.6
 * seconds. When a run completes, the next one starts in the opposite direction. Unloaded sets a
 * stop flag so the chain ends at the next completion. Loaded clears the flag and restarts the
 * motion upward.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Module.Base.View.Animation
{
    public partial class AnimationCheckRootView : UserControl
    {
        /// <summary>
        /// Set by Unloaded and checked at the start of each run, so a completing storyboard does
        /// not start another one.
        /// </summary>
        bool _isStop;
        /// <summary>
        /// Holds the direction of the run now playing, so Sb_Completed can flip it.
        /// </summary>
        bool _isToBottom;
        public AnimationCheckRootView()
        {
            this.InitializeComponent();
            this.Loaded += AnimationCheckRootView_Loaded;
            this.Unloaded += AnimationCheckRootView_Unloaded;
        }

        private void AnimationCheckRootView_Unloaded(object sender, RoutedEventArgs e)
        {
            _isStop = true;
        }

        private void AnimationCheckRootView_Loaded(object sender, RoutedEventArgs e)
        {
            _isStop = false;
            StartAnimation();
        }

        private void StartAnimation(bool isToBottom = false)
        {
            if (_isStop)
            {
                return;
            }
            else
            {
                _isToBottom = isToBottom;
                // Turns ART to 180 degrees when heading down and back to 0 when heading up.
                ART.Angle = isToBottom ? 180 : 0;
                var sb = new Storyboard();
                var daukf1 = new DoubleAnimationUsingKeyFrames();
                var ekf1 = new EasingDoubleKeyFrame(isToBottom ? 320 : -40, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1.6)));
                daukf1.KeyFrames.Add(ekf1);
                Storyboard.SetTarget(daukf1, AniPanel);
                // The property path only resolves if the panel's RenderTransform is a group whose
                // second child has a Y property.
                Storyboard.SetTargetProperty(daukf1, new PropertyPath("RenderTransform.Children[1].Y"));
                sb.Children.Add(daukf1);
                // Each run has its own storyboard, so this handler fires once per run and chains
                // the next.
                sb.Completed += Sb_Completed;
                sb.Begin();
            }


        }

        private void Sb_Completed(object sender, EventArgs e)
        {
            StartAnimation(!_isToBottom);
        }



    }
}
