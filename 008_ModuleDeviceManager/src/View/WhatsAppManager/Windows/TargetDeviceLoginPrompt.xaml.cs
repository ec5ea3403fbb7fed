using System.Windows.Controls;

namespace Module.DeviceManager.View.WhatsAppManager.Windows
{
    /// <summary>
    /// Asks the user to sign in to WhatsApp on the target phone.
    /// </summary>
    public partial class TargetDeviceLoginPrompt : UserControl
    {
        public TargetDeviceLoginPrompt()
        {
            InitializeComponent();
        }
    }
}
