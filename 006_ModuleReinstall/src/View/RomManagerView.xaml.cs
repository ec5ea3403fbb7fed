using System.Windows.Controls;

namespace Module.Reinstall.View
{
    /// <summary>
    /// The firmware packages for the phone: download, open, delete and choose one.
    /// </summary>
    public partial class RomManagerView : UserControl
    {
        public RomManagerView()
        {
            InitializeComponent();
        }
    }
}
