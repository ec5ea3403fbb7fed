/*
 * Drives the waiting animation of the Android permission-check dialog. On load it starts a
 * storyboard that repeats forever, rocking A1 and A2 to opposite angles and back. It also adds one
 * drifting dot to PART_Ani and starts a dispatcher timer that adds another dot every 400 ms.
 * Unloading stops both the storyboard and the timer.
 */
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Timer = System.Timers.Timer;

namespace Module.Base.View.DialogWindow.Permission.Android
{
    public partial class CheckPermissionView : UserControl
    {
        private Storyboard storyboard;
        private bool isStop = false;
        private System.Windows.Threading.DispatcherTimer timer;

        public CheckPermissionView()
        {
            InitializeComponent();
            this.Loaded += CheckPermissionView_Loaded;
            this.Unloaded += CheckPermissionView_Unloaded;
        }

        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void CheckPermissionView_Loaded(object sender, RoutedEventArgs e)
        {
            BeginAnimation();
        }

        private void CheckPermissionView_Unloaded(object sender, RoutedEventArgs e)
        {
            storyboard?.Stop();
            // Without this stop, the timer would keep ticking and inserting dots after the view is
            // gone.
            timer?.Stop();
            isStop = true;
        }

        private void BeginAnimation()
        {
            storyboard = new Storyboard();

            // A1 turns to -35 and A2 to 35, each over 250 ms. AutoReverse swings them back, so one
            // full cycle lasts 500 ms.
            storyboard.Children.Add(CreateAnimation(A1, -35));
            storyboard.Children.Add(CreateAnimation(A2, 35));

            storyboard.AutoReverse = true;
            storyboard.RepeatBehavior = RepeatBehavior.Forever;

            storyboard.Begin();

            // The first dot is created at once, so PART_Ani is not empty for the first 400 ms.
            // Each AniBean removes its own dot when its animation ends.
            new AniBean(PART_Ani);
            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Tick += new System.EventHandler(Timer_Tick);
            timer.Interval = System.TimeSpan.FromMilliseconds(400);
            timer.Start();
        }

        private void Timer_Tick(object sender, System.EventArgs e)
        {
            new AniBean(PART_Ani);
        }

        /// <summary>
        /// Builds a single eased keyframe that reaches the given angle at 250 ms on the element's
        /// RenderTransform.Angle. This path needs the element's render transform to expose an Angle
        /// property.
        /// </summary>
        private DoubleAnimationUsingKeyFrames CreateAnimation(UIElement element, double to)
        {
            DoubleAnimationUsingKeyFrames animation = new DoubleAnimationUsingKeyFrames();
            animation.KeyFrames.Add(new EasingDoubleKeyFrame
            {
                Value = to,
                KeyTime = System.TimeSpan.FromMilliseconds(250),
                EasingFunction = new PowerEase { EasingMode = EasingMode.EaseInOut}
            });

            Storyboard.SetTarget(animation, element);
            Storyboard.SetTargetProperty(animation, new PropertyPath("RenderTransform.Angle"));
            return animation;
        }
    }
}
