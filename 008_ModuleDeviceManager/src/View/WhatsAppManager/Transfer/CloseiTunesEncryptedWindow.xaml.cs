using System.Windows.Controls;

namespace Module.DeviceManager.View.WhatsAppManager.Transfer
{
    /// <summary>
    /// Asks the user to turn off iTunes backup encryption.
    /// </summary>
    public partial class CloseiTunesEncryptedWindow : UserControl
    {
        public CloseiTunesEncryptedWindow()
        {
            InitializeComponent();
        }
    }
}
