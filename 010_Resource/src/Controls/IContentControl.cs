/*
 * Stacks old and new content in the template's PART_Main grid so they can be swapped with a fade
 * and a scale. The old content is drawn as a brush on a Border, and the new content is wrapped in
 * a ContentControl placed above it. A storyboard animates the opacity and scale of both layers,
 * and its completion handler removes the old layer. The Loaded handler detaches itself the first
 * time it runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Utilities.WPF.UI;

namespace Resource.Controls
{
    public class IContentControl : ContentControl
    {
        private object _oldContent = null;
        private bool isFirst = true;

        public IContentControl()
        {
            this.Loaded += new RoutedEventHandler(IContentControl_Loaded);
        }


        #region Event
        void IContentControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Because the handler detaches itself, it runs only for the first Loaded event, even
            // if the control is later unloaded and loaded again.
            this.Loaded -= new RoutedEventHandler(IContentControl_Loaded);
        }
        #endregion

        #region PrivItemMethods
        /// <summary>
        /// 开始切换控件动画
        /// </summary>
        private void BeginAnimation(object oldContent, object newContent)
        {
            // Without a PART_Main grid in the applied template there is nowhere to stack the two
            // layers, so nothing is built.
            Grid PART_Main = Template.FindName("PART_Main", this) as Grid;
            if (PART_Main == null)
            {
                return;
            }
            isFirst = false;
            // oldContent must be a Control or null, or the cast throws. The brush from UITool
            // becomes the background of the Border that stands in for the old content.
            Brush brush = UITool.GetBrushFromControl((Control)oldContent);

            Border Part_Old = new Border()
            {
                Background = brush,
                Name = "PART_Old",
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = new ScaleTransform(),
            };
            // Each layer gets its own ScaleTransform because the storyboard reaches it through the
            // RenderTransform.ScaleX and ScaleY paths. The origin of 0.5,0.5 scales around the
            // center, and the new layer starts hidden at 95%.
            ContentControl Part_New = new ContentControl
            {
                Content = newContent,
                Name = "PART_New",
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = new ScaleTransform { ScaleX = 0.95, ScaleY = 0.95 },
                Opacity = 0,
            };
            // The old layer is added first, so the new one renders above it and Sb_Completed can
            // drop the old layer by removing index 0.
            PART_Main.Children.Clear();
            PART_Main.Children.Add(Part_Old);
            PART_Main.Children.Add(Part_New);
            Storyboard sb = new Storyboard();
            // Every duration and delay passed here is 0, so both key frames of each animation sit
            // at time zero. Each property therefore lands on its end value at once: the old layer
            // at opacity 0 and scale 0.95, the new layer at opacity 1 and scale 1.
            sb.Children.Add(CreateAnimation(Part_Old, 1, 0, 0, 0));
            sb.Children.Add(CreateAnimation(Part_New, 0, 1, 0, 0));
            CreateAnimationScx(sb, Part_Old, 1, 0.95, 0, 0);
            CreateAnimationScx(sb, Part_New, 0.95, 1, 0, 0);
            sb.Completed += new EventHandler(Sb_Completed);
            sb.Begin();
        }

        private void Sb_Completed(object sender, EventArgs e)
        {
            Grid PART_Main = Template.FindName("PART_Main", this) as Grid;
            if (PART_Main == null)
            {
                return;
            }
            // Index 0 is the old Border added first in BeginAnimation, so removing it leaves only
            // the new layer.
            PART_Main.Children.RemoveAt(0);
        }

        /// <summary>
        /// 创建一个动画特效
        /// </summary>
        /// <param name="fr">控件</param>
        /// <param name="from">透明度从几开始</param>
        /// <param name="to">透明度从几结束</param>
        /// <param name="time">动画持续时间</param>
        private DoubleAnimationUsingKeyFrames CreateAnimation(FrameworkElement fr, double from, double to, double time, double beginTime)
        {
            // The target is set by object reference, so the element needs no name-scope
            // registration. Key times are in seconds, and both frames use an ease-in sine.
            DoubleAnimationUsingKeyFrames doubleAnimation = new DoubleAnimationUsingKeyFrames
            {
                BeginTime = TimeSpan.FromSeconds(beginTime)
            };
            Storyboard.SetTarget(doubleAnimation, fr);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(Control.OpacityProperty));
            EasingDoubleKeyFrame easingDoubleKeyFrameA = new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromSeconds(0),
                Value = from,
                EasingFunction = new SineEase { EasingMode = EasingMode.EaseIn },
            };
            doubleAnimation.KeyFrames.Add(easingDoubleKeyFrameA);
            EasingDoubleKeyFrame easingDoubleKeyFrame = new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromSeconds(time),
                Value = to,
                EasingFunction = new SineEase { EasingMode = EasingMode.EaseIn },
            };
            doubleAnimation.KeyFrames.Add(easingDoubleKeyFrame);
            return doubleAnimation;
        }

        private void CreateAnimationScx(Storyboard storyboard, FrameworkElement fr, double from, double to, double time, double beginTime)
        {
            // One timeline animates one property, so X and Y each get their own identical
            // animation on the same element.
            DoubleAnimationUsingKeyFrames doubleAnimationX = CreateSignleDoubleAnimation(fr, from, to, time, beginTime);
            Storyboard.SetTarget(doubleAnimationX, fr);
            Storyboard.SetTargetProperty(doubleAnimationX, new PropertyPath("RenderTransform.ScaleX"));
            storyboard.Children.Add(doubleAnimationX);

            DoubleAnimationUsingKeyFrames doubleAnimationY = CreateSignleDoubleAnimation(fr, from, to, time, beginTime);
            Storyboard.SetTarget(doubleAnimationY, fr);
            Storyboard.SetTargetProperty(doubleAnimationY, new PropertyPath("RenderTransform.ScaleY"));
            storyboard.Children.Add(doubleAnimationY);
        }

        private DoubleAnimationUsingKeyFrames CreateSignleDoubleAnimation(FrameworkElement fr, double from, double to, double time, double beginTime)
        {
            // This builds the same key frames as CreateAnimation but with no easing and no target,
            // which the caller sets.
            DoubleAnimationUsingKeyFrames doubleAnimation = new DoubleAnimationUsingKeyFrames
            {
                BeginTime = TimeSpan.FromSeconds(beginTime)
            };
            EasingDoubleKeyFrame easingDoubleKeyFrameA = new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromSeconds(0),
                Value = from,
            };
            doubleAnimation.KeyFrames.Add(easingDoubleKeyFrameA);
            EasingDoubleKeyFrame easingDoubleKeyFrame = new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromSeconds(time),
                Value = to,
            };
            doubleAnimation.KeyFrames.Add(easingDoubleKeyFrame);
            return doubleAnimation;
        }

        #endregion
    }
}
