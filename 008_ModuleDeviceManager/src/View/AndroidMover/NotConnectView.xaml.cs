using System.Windows.Controls;

namespace Module.DeviceManager.View.AndroidMover
{
    /// <summary>
    /// Connects the source and the target phone.
    /// </summary>
    public partial class NotConnectView : UserControl
    {
        public NotConnectView()
        {
            InitializeComponent();
        }
    }
}
