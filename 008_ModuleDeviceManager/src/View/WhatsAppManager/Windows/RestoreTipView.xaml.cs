using System.Windows.Controls;

namespace Module.DeviceManager.View.WhatsAppManager.Windows
{
    /// <summary>
    /// Confirms a WhatsApp restore to the target phone.
    /// </summary>
    public partial class RestoreTipView : UserControl
    {
        public RestoreTipView()
        {
            InitializeComponent();
        }
    }
}
