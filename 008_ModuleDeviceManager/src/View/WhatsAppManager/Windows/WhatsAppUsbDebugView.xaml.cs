using System.Windows.Controls;

namespace Module.DeviceManager.View.WhatsAppManager.Windows
{
    /// <summary>
    /// Asks to set the phone's debug settings before the WhatsApp transfer.
    /// </summary>
    public partial class WhatsAppUsbDebugView : UserControl
    {
        public WhatsAppUsbDebugView()
        {
            InitializeComponent();
        }
    }
}
