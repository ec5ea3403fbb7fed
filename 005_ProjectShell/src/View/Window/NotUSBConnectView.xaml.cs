using System.Windows.Controls;

namespace Project.Shell.View.Window
{
    /// <summary>
    /// The dialog shown when no phone is connected by USB.
    /// </summary>
    public partial class NotUSBConnectView : UserControl
    {
        public NotUSBConnectView()
        {
            InitializeComponent();
        }
    }
}
