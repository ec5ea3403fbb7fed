using System.Windows.Controls;

namespace Module.DeviceManager.View.WhatsAppManager.Windows
{
    /// <summary>
    /// Shows the WhatsApp backup password tip before the restore goes on.
    /// </summary>
    public partial class WABackupPasswordTipView : UserControl
    {
        public WABackupPasswordTipView()
        {
            InitializeComponent();
        }
    }
}
