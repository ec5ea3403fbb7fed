using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Module.Base.Activity.Control
{
    /// <summary>
    /// 功能中心 功能项
    /// </summary>
    public partial class FeatureItem : UserControl
    {
        #region Field
        /// <summary>
        /// 展开和收缩的动画对象
        /// </summary>
        private DoubleAnimation c_daListAnimation;
        #endregion
        #region 属性

        /// <summary>
        /// 功能名称
        /// </summary>
        public string FeatureName
        {
            get { return (string)GetValue(FeatureNameProperty); }
            set { SetValue(FeatureNameProperty, value); }
        }

        /// <summary>
        /// 是否为免费功能
        /// </summary>
        public bool isFree
        {
            get { return (bool)GetValue(isFreeProperty); }
            set { SetValue(isFreeProperty, value); }
        }

        /// <summary>
        /// 是否已经激活
        /// </summary>
        public bool isActivated
        {
            get { return (bool)GetValue(isActivatedProperty); }
            set { SetValue(isActivatedProperty, value); }
        }

        /// <summary>
        /// 模块子功能
        /// </summary>
        public IEnumerable featureChild
        {
            get { return (IEnumerable)GetValue(featureChildProperty); }
            set { SetValue(featureChildProperty, value); }
        }

        public static readonly DependencyProperty FeatureNameProperty =
            DependencyProperty.Register("FeatureName", typeof(string), typeof(FeatureItem), new PropertyMetadata(""));

        /// <summary>
        /// isFree defaults to true and isActivated to false. FeatureName starts empty and
        /// featureChild null until bound.
        /// </summary>
        public static readonly DependencyProperty isFreeProperty =
            DependencyProperty.Register("isFree", typeof(bool), typeof(FeatureItem), new PropertyMetadata(true));

        public static readonly DependencyProperty isActivatedProperty =
            DependencyProperty.Register("isActivated", typeof(bool), typeof(FeatureItem), new PropertyMetadata(false));

        public static readonly DependencyProperty featureChildProperty =
            DependencyProperty.Register("featureChild", typeof(IEnumerable), typeof(FeatureItem), new PropertyMetadata(null));
        #endregion
        public FeatureItem()
        {
            InitializeComponent();

            // Delayed 1 second and running 0.5 seconds, so one run of this animation ends 1.5
            // seconds after it is begun.
            c_daListAnimation = new DoubleAnimation();
            c_daListAnimation.BeginTime = TimeSpan.FromSeconds(1);
            c_daListAnimation.FillBehavior = FillBehavior.HoldEnd;//动画停止时，元素将保存动画在“活动”期结束时取得的值。
            c_daListAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));

          
        }

        private void x_Collapsed(object sender, RoutedEventArgs e)
        {
            // These widths must match the XAML defaults so that collapsing restores the first
            // layout: header cells of 150 + 154 = 304 inside 366.
            this.B.Width =366;
            this.x.Width = 366;
            this.I1.Width = 150;
            this.I2.Width = 154;
        }

        private void x_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanding hides the two header cells and widens both the border and the expander to
            // 670. Both widths change together because the expander sits inside the fixed-width
            // border.
            this.I1.Width = 0;
            this.I2.Width = 0;
            this.B.Width = 670;
            this.x.Width = 670;
        }

        /// <summary>
        /// 左右界面扩大的动画
        /// </summary>
        private void ExPansionAnimation()
        {
           
            var t1 = I1.Width;
            var t2 = I2.Width;
            var t3 = B.Width;
            var t4 = x.Width;
        }

        /// <summary>
        /// 左右界面缩小的动画
        /// </summary>
        private void ShrinkAnimation()
        {
            
        }
    }

}
