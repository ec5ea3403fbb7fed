using System.Windows.Controls;

namespace Project.Shell.View.Window
{
    /// <summary>
    /// The dialog that creates a photo album.
    /// </summary>
    public partial class CreateAlbumWindow : UserControl
    {
        public CreateAlbumWindow()
        {
            InitializeComponent();
        }
    }
}
