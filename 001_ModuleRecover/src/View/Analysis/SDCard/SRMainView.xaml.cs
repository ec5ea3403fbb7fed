/*
 * Swaps the icon inside each recovery-way radio button on the SD card page between a normal and a
 * checked image. The swap follows the mouse moving over or off the button and the button being
 * checked or unchecked. All four handlers go through SetIMGSource, which picks one of two image
 * pairs by the button's Tag.
 */
using CustomControls.Controls;
using Resource.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Module.Recover.View.Analysis.SDCard
{
    /// <summary>
    /// SRMainView.xaml 的交互逻辑
    /// </summary>
    public partial class SRMainView : UserControl
    {
        public SRMainView()
        {
            InitializeComponent();
        }

        private void IRadioButtonBase_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering shows the normal image, not the checked one.
            SetIMGSource(sender, true);
        }

        private void IRadioButtonBase_MouseLeave(object sender, MouseEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            // On leaving, a checked button keeps its checked image and an unchecked one goes back
            // to normal. IsChecked must hold a value here.
            SetIMGSource(sender, !radioButton.IsChecked.Value);
        }

        private void IRadioButtonBase_Checked(object sender, RoutedEventArgs e)
        {
            SetIMGSource(sender, false);
        }

        private void IRadioButtonBase_Unchecked(object sender, RoutedEventArgs e)
        {
            SetIMGSource(sender, true);
        }

        /// <summary>
        /// 设置选项IMG图片源
        /// </summary>
        private void SetIMGSource(object sender, bool isNormalIMG)
        {
            // Only DockPanel content is searched, and only its first Image child is updated;
            // buttons with any other content keep their image.
            RadioButton radioButton = sender as RadioButton;
            DockPanel dock = radioButton.Content as DockPanel;
            if (dock != null)
            {
                foreach (var child in dock.Children)
                {
                    Image image = child as Image;
                    if (image != null)
                    {
                        string key = string.Empty;
                        // A Tag of "1" selects the deleted-files images, and any other Tag falls
                        // back to the formatted-card images.
                        if (radioButton.Tag.ToString() == "1")
                        {
                            key = isNormalIMG ? "IMG_Recover_SDCard_SelectWay_Deleted" : "IMG_Recover_SDCard_SelectWay_Deleted_Checked";
                        }
                        else
                        {
                            key = isNormalIMG ? "IMG_Recover_SDCard_SelectWay_Formated" : "IMG_Recover_SDCard_SelectWay_Formated_Checked";
                        }

                        image.Source = ResourceManager.GetImageSourceValue(key);
                        break;
                    }
                }
            }
        }
    }
}
