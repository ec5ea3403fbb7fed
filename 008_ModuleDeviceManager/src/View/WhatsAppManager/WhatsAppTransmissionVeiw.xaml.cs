using System.Windows.Controls;

namespace Module.DeviceManager.View.WhatsAppManager
{
    /// <summary>
    /// Shows a WhatsApp backup, transfer or restore while it runs.
    /// </summary>
    public partial class WhatsAppTransmissionVeiw : UserControl
    {
        public WhatsAppTransmissionVeiw()
        {
            InitializeComponent();
        }
    }
}
