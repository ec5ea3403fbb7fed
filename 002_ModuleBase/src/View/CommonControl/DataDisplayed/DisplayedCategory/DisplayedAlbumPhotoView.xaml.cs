/*
 * Code-behind for a view defined entirely in its XAML; the constructor only builds the markup.
 */
using System.Windows.Controls;

namespace Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory
{
    /// <summary>
    /// DisplayedAlbumPhotoView.xaml 的交互逻辑
    /// </summary>
    public partial class DisplayedAlbumPhotoView : UserControl
    {
        public DisplayedAlbumPhotoView()
        {
            InitializeComponent();
        }
    }
}
