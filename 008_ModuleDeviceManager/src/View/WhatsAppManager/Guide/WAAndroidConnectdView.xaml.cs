using System.Windows.Controls;

namespace Module.DeviceManager.View.WhatsAppManager.Guide
{
    /// <summary>
    /// Shows the phone a WhatsApp backup is restored to.
    /// </summary>
    public partial class WAAndroidConnectdView : UserControl
    {
        public WAAndroidConnectdView()
        {
            InitializeComponent();
        }
    }
}
