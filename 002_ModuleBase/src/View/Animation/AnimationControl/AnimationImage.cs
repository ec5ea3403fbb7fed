using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Module.Base.View.Animation.AnimationControl
{
    /// <summary>
    /// An image that falls from its start point down through its panel over the given seconds,
    /// fading out, and then takes itself out of the panel.
    /// </summary>
    public class AnimationImage : Image
    {
        public AnimationImage(Panel panel, double x, double y, double seconds)
        {
            Width = 40;
            Height = 40;
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Bottom;
            TranslateTransform transform = new TranslateTransform(x, y);
            RenderTransform = transform;

            Loaded += (s, e) =>
            {
                Duration duration = new Duration(TimeSpan.FromSeconds(seconds));
                DoubleAnimation fall = new DoubleAnimation(y, 0, duration);
                fall.Completed += (o, a) => panel.Children.Remove(this);
                transform.BeginAnimation(TranslateTransform.YProperty, fall);
                BeginAnimation(OpacityProperty, new DoubleAnimation(1, 0, duration));
            };
        }
    }
}
