using System.Windows.Controls;

namespace Module.Recover.View.Windows
{
    /// <summary>
    /// SD card recovery: the chosen card cannot be opened for the scan.
    /// </summary>
    public partial class InvalidDiskView : UserControl
    {
        public InvalidDiskView()
        {
            InitializeComponent();
        }
    }
}
