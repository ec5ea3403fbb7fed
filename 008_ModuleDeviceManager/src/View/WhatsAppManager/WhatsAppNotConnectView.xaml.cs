using System.Windows.Controls;

namespace Module.DeviceManager.View.WhatsAppManager
{
    /// <summary>
    /// Connects the phones WhatsApp is moved between.
    /// </summary>
    public partial class WhatsAppNotConnectView : UserControl
    {
        public WhatsAppNotConnectView()
        {
            InitializeComponent();
        }
    }
}
