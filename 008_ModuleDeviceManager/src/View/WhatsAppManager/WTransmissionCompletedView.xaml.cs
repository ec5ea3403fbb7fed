using System.Windows.Controls;

namespace Module.DeviceManager.View.WhatsAppManager
{
    /// <summary>
    /// Shows the result of a WhatsApp backup, transfer or restore.
    /// </summary>
    public partial class WTransmissionCompletedView : UserControl
    {
        public WTransmissionCompletedView()
        {
            InitializeComponent();
        }
    }
}
