/*
 * Slides a highlight border sideways so it sits under whichever recovery-mode radio button was
 * checked. Each check makes a new translate transform that starts at the last recorded offset,
 * animates it to the target offset over half a second, and records that target so the next slide
 * starts from there.
 */
using CustomControls.Controls.IElement;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Module.Base.View.CommonControl.Guide
{
    /// <summary>
    /// EnterRecoveryView.xaml 的交互逻辑
    /// </summary>
    public partial class EnterRecoveryView : UserControl
    {
        /// <summary>
        /// X轴坐标记录
        /// </summary>
        public double AnimUpX { set; get; } = 0D;
        /// <summary>
        /// 构造
        /// </summary>
        public EnterRecoveryView()
        {
            InitializeComponent();

        }

        /// <summary>
        /// IRadioButtonBase选中事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IRadioButtonBase_Checked(object sender, RoutedEventArgs e)
        {
            // The border may not be assigned yet, for example when a Checked event fires while the
            // XAML is still loading. In that case nothing animates.
            if (null == this.border) return;

            string name = (sender as IRadioButtonBase).Name;
            DoubleAnimation upAnim = new DoubleAnimation();
            upAnim.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            TranslateTransform upTranslate = new TranslateTransform();
            this.border.RenderTransform = upTranslate;
            upTranslate.X = this.AnimUpX;
            // Buttons map to fixed offsets by name: "with_button" goes to 570, "with_bixby_button"
            // to 285, and any other name to 0.
            upAnim.To = name.Equals("with_button") ? 570 : name.Equals("with_bixby_button") ? 285 : 0;
            upTranslate.BeginAnimation(TranslateTransform.XProperty, upAnim);
            // The target is recorded before the animation ends, so a quick second click starts
            // from the target, not from the mid-flight position.
            this.AnimUpX = upAnim.To.Value;
        }
    }
}
