/*
 * Code-behind for the support page that, when the pointer leaves a radio button, clears the
 * checked state of the XAML element named selfSevice.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Module.FeedBack.Views
{
    /// <summary>
    ///  客服页面
    /// </summary>
    public partial class SupportView : UserControl
    {
        public SupportView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MouseLeave事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IRadioButtonBase_MouseLeave(object sender, MouseEventArgs e)
        {
            // This runs on every leave, so selfSevice ends up unchecked even if a click checked it
            // just before.
            selfSevice.IsChecked = false;
        }
    }
}
