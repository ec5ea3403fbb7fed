using System.Windows.Controls;

namespace Project.Shell.View.Window
{
    /// <summary>
    /// The dialog shown, when unlocking, that no phone is connected by USB.
    /// </summary>
    public partial class UnlockNotUSBConnectView : UserControl
    {
        public UnlockNotUSBConnectView()
        {
            InitializeComponent();
        }
    }
}
