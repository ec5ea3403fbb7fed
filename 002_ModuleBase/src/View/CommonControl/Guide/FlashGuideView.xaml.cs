/*
 * Code-behind for the flash guide. On load it runs the view model's loaded command. When a radio
 * button is checked, it slides a border between two fixed positions. Unlike the recovery view, it
 * keeps no position between clicks: every slide starts from a hard-coded point.
 */
using CustomControls.Controls.IElement;
using Prism.Events;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Module.Base.View.CommonControl.Guide
{
    /// <summary>
    /// FlashGuideView.xaml 的交互逻辑
    /// </summary>
    public partial class FlashGuideView : UserControl
    {

        public FlashGuideView()
        {
            InitializeComponent();
            // The view model's CommandLoaded shows the chosen step in the FlashContent region.
            Loaded += (sender, e) => (DataContext as Module.Base.ViewModel.CommonControl.Guide.FlashGuideViewModel)?.CommandLoaded.Execute(null);
        }


        /// <summary>
        /// IRadioButtonBase选中事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IRadioButtonBase_Checked(object sender, RoutedEventArgs e)
        {
            // Skips the animation when the named border is not assigned yet, for example if
            // Checked fires during XAML loading.
            if (null == this.border) return;
            bool isWith = (sender as IRadioButtonBase).Name == "with_button";
            DoubleAnimation upAnim = new DoubleAnimation();
            upAnim.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            TranslateTransform upTranslate = new TranslateTransform();
            this.border.RenderTransform = upTranslate;
            // "with_button" always animates from 0 to 250, and any other button from 250 to 0.
            upTranslate.X = isWith ? 0 : 250;
            upAnim.To = isWith ? 250 : 0;
            upTranslate.BeginAnimation(TranslateTransform.XProperty, upAnim);
        }
    }
}
