using System.Windows.Controls;

namespace Module.DeviceManager.View.DeviceManager
{
    /// <summary>
    /// Shows a transfer while it runs.
    /// </summary>
    public partial class TransmissionView : UserControl
    {
        public TransmissionView()
        {
            InitializeComponent();
        }
    }
}
