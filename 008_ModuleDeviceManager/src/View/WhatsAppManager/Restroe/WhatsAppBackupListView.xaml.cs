using System.Windows.Controls;

namespace Module.DeviceManager.View.WhatsAppManager.Restroe
{
    /// <summary>
    /// Lists the WhatsApp backups on this computer.
    /// </summary>
    public partial class WhatsAppBackupListView : UserControl
    {
        public WhatsAppBackupListView()
        {
            InitializeComponent();
        }
    }
}
