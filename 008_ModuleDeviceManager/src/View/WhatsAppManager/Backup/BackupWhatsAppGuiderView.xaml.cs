using System.Windows.Controls;

namespace Module.DeviceManager.View.WhatsAppManager.Backup
{
    /// <summary>
    /// Guides the user through the steps the phone needs before a WhatsApp backup.
    /// </summary>
    public partial class BackupWhatsAppGuiderView : UserControl
    {
        public BackupWhatsAppGuiderView()
        {
            InitializeComponent();
        }
    }
}
