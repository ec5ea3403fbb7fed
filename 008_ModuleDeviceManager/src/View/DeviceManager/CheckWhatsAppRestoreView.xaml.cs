using System.Windows.Controls;

namespace Module.DeviceManager.View.DeviceManager
{
    /// <summary>
    /// Asks to check WhatsApp on the phone before the restore goes on.
    /// </summary>
    public partial class CheckWhatsAppRestoreView : UserControl
    {
        public CheckWhatsAppRestoreView()
        {
            InitializeComponent();
        }
    }
}
