using System.Windows.Controls;

namespace Module.DeviceManager.View.DeviceManager
{
    /// <summary>
    /// Shows the result of a transfer.
    /// </summary>
    public partial class TransmissionCompletedView : UserControl
    {
        public TransmissionCompletedView()
        {
            InitializeComponent();
        }
    }
}
