using System.Windows.Controls;

namespace Module.DeviceManager.View.WhatsAppManager.Guide
{
    /// <summary>
    /// Shown while the WhatsApp phone is not connected.
    /// </summary>
    public partial class WAAndroidNotConnectView : UserControl
    {
        public WAAndroidNotConnectView()
        {
            InitializeComponent();
        }
    }
}
