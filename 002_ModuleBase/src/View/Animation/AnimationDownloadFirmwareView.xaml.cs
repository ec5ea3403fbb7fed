/*
 * Plays two animations while the control is loaded. One is a single storyboard that moves DIMG
 * down 20 units and back, forever. The other is a burst of three AnimationImage items added to
 * AnimationPanel on Loaded and again on each 1.2-second timer tick. Unloaded sets the stop flag
 * and pauses the storyboard; a later Loaded resumes the same storyboard instead of building a new
 * one. On the first tick after unload, the timer removes its own handler, and each Loaded creates
 * a new timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Module.Base.View.Animation.AnimationControl;
using Resource.Utilities;

namespace Module.Base.View.Animation
{
    /// <summary>
    /// 固件下载动画
    /// </summary>
    public partial class AnimationDownloadFirmwareView : UserControl
    {
        /// <summary>
        /// 图片资源
        /// </summary>
        ImageSource _img1;

        /// <summary>
        /// 图片资源
        /// </summary>
        ImageSource _img2;

        /// <summary>
        /// Set on unload; the timer checks it to stop adding images and to detach itself.
        /// </summary>
        bool _isStop;
        /// <summary>
        /// 动画
        /// </summary>
        Storyboard _storyboard;
        public AnimationDownloadFirmwareView()
        {
            this.InitializeComponent();

            this.Loaded += AnimationDownloadFirmwareView_Loaded;
            this.Unloaded += AnimationDownloadFirmwareView_Unloaded;
            // 图片资源
            _img1 = ResourceManager.GetImageSourceValue("IMG_Animation_DownloadFirmware_T1");
            _img2 = ResourceManager.GetImageSourceValue("IMG_Animation_DownloadFirmware_T2");

        }

        /// <summary>
        /// 加载
        /// </summary>
        private void AnimationDownloadFirmwareView_Loaded(object sender, RoutedEventArgs e)
        {
            _isStop = false;
            // 开始表情动画
            StartAnimation();
            // 开始画面动画
            StartAnimationDownload();

            // The timer is local, and each tick reaches it through the sender to unhook the
            // handler.
            var dt = new DispatcherTimer();
            dt.Interval = TimeSpan.FromSeconds(1.2);
            dt.Tick += DispatcherTimer_Tick;
            dt.Start();
        }

        private void AnimationDownloadFirmwareView_Unloaded(object sender, RoutedEventArgs e)
        {
            _isStop = true;
            // Pausing needs DIMG because the storyboard was begun on DIMG as a controllable
            // storyboard.
            _storyboard?.Pause(DIMG);
        }

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (!_isStop)
            {
                // 开始表情动画
                StartAnimation();
            }
            else
            {
                (sender as DispatcherTimer).Tick -= DispatcherTimer_Tick;
            }
        }

        /// <summary>
        /// 表情动画
        /// </summary>
        private void StartAnimation()
        {
            var random = new System.Random();
            // px starts in 0..139 and py in 30..89; each of the three images moves 50 to the right
            // and 20 further up.
            double px = random.Next(0, 140);
            double py = random.Next(30, 90);
            for (int i = 0; i < 3; i++)
            {
                // Wraps the horizontal position to 10. For example, a start of 120 gives 120, then
                // 170 wraps to 10, then 60.
                if (px >= 140)
                {
                    px = 10;
                }
                // The vertical argument is -340 minus py. The last argument is 3.4 minus 0.30 to
                // 0.99, so it falls between 2.41 and 3.10.
                var aniImg = new AnimationImage(AnimationPanel, px, -340 - py, 3.4 - random.Next(30, 100) / 100d);
                aniImg.Source = random.NextDouble() > 0.5 ? _img2 : _img1;
                // Inserting at index 0 places each new image below the children already in the
                // panel.
                AnimationPanel.Children.Insert(0, aniImg);
                px += 50;
                py += 20;
            }

        }

        /// <summary>
        /// 画面动画
        /// </summary>
        private void StartAnimationDownload()
        {
            // On a repeat load the paused storyboard is resumed, so the motion continues rather
            // than restarting.
            if (_storyboard != null)
            {
                _storyboard.Resume(DIMG);
                return;
            }
            _storyboard = new Storyboard();
            _storyboard.AutoReverse = true;
            _storyboard.RepeatBehavior = RepeatBehavior.Forever;
            var dau1 = new DoubleAnimationUsingKeyFrames();
            var ekf1 = new EasingDoubleKeyFrame();
            ekf1.EasingFunction = new PowerEase() { EasingMode = EasingMode.EaseIn };
            ekf1.KeyTime = TimeSpan.FromSeconds(1.3);
            ekf1.Value = 20;
            dau1.KeyFrames.Add(ekf1);
            Storyboard.SetTarget(dau1, DIMG);
            Storyboard.SetTargetProperty(dau1, new PropertyPath("RenderTransform.Y"));
            _storyboard.Children.Add(dau1);
            // Begin with isControllable true is what lets Pause and Resume act on this storyboard
            // later.
            _storyboard.Begin(this.DIMG, true);
        }


    }
}
