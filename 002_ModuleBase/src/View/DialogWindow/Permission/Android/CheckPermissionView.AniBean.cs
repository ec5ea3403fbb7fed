/*
 * Animates one small green dot that drifts left across a grid and then removes itself. The
 * constructor creates the ellipse and inserts it into the parent grid. Once it has loaded, a
 * storyboard moves its X offset from the start value to -4 over 1500 ms and fades it in over the
 * first 300 ms. The storyboard is first moved ahead in proportion to how far the start lies from
 * 30. When it completes, the dot is stopped and taken out of the grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Storyboard = System.Windows.Media.Animation.Storyboard;

namespace Module.Base.View.DialogWindow.Permission.Android
{
    internal class AniBean
    {
        public Ellipse Control { get; set; }

        const double defaultFrom = 30;
        double size = 4;
        double time = 1500;

        private Grid _parent;
        private double _fromX;

        private double _toX = -4;
        private Storyboard _storyboard;

        public AniBean(Grid parent) : this(parent, defaultFrom)
        {

        }

        public AniBean(Grid parent,double from)
        {
            _parent = parent;
            _fromX = from;
            Control = new Ellipse
            {
                Width = size,
                Height = size,
                Fill = new BrushConverter().ConvertFromString("#209e37") as Brush,
            };

            // The animation's "RenderTransform.X" path only resolves if the render transform has
            // an X property, so a TranslateTransform is set here.
            Control.RenderTransform = new TranslateTransform();
     
            Control.Loaded += Control_Loaded;
            // Inserting at index 0 puts the dot first among the grid's children, so it draws
            // beneath the children that were already there.
            parent.Children.Insert(0, Control);
            
        }

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            // Starting on Loaded, not in the constructor, means the storyboard runs only once the
            // ellipse is in the live visual tree.
            BegionAnimation();
        }

        private void BegionAnimation()
        {
            _storyboard = new Storyboard();

            ////X
            var animationX = new DoubleAnimationUsingKeyFrames();
            animationX.KeyFrames.Add(CreateKF(_fromX, 0));
            animationX.KeyFrames.Add(CreateKF(_toX, time));

            Storyboard.SetTarget(animationX, Control);
            Storyboard.SetTargetProperty(animationX, new PropertyPath("RenderTransform.X"));

            _storyboard.Children.Add(animationX);

            ////是否要显示
            var animationVisibility = new DoubleAnimationUsingKeyFrames();
            animationVisibility.KeyFrames.Add(CreateKF(0,0));
            // Opacity rises from 0 to 1 in the first 300 ms, so the dot fades in instead of
            // popping into view.
            animationVisibility.KeyFrames.Add(CreateKF(1, 300));

            Storyboard.SetTarget(animationVisibility, Control);
            Storyboard.SetTargetProperty(animationVisibility, new PropertyPath(UIElement.OpacityProperty));

            _storyboard.Children.Add(animationVisibility);

            _storyboard.Completed += Sb_Completed;

            // This is the share of the 30-to--4 path that the start value has already covered,
            // scaled to the total time. The default start of 30 gives 0 ms. A start of 13 gives
            // (17/34)*1500 = 750 ms.
            double progressTime = ((defaultFrom - _fromX) / (defaultFrom - _toX)) * time;
            _storyboard.Seek(Control, TimeSpan.FromMilliseconds(progressTime), TimeSeekOrigin.BeginTime);
            _storyboard.Begin(Control);
        }

        private void Sb_Completed(object sender, EventArgs e)
        {
            _storyboard.Stop(Control);

            // Removing the ellipse on completion stops finished dots from piling up in the grid.
            _parent.Children.Remove(Control);
        }

        private EasingDoubleKeyFrame CreateKF(double value,double msec)
        {
            return new EasingDoubleKeyFrame
            {
                Value = value,
                KeyTime = TimeSpan.FromMilliseconds(msec)
            };
        }
    }
}
