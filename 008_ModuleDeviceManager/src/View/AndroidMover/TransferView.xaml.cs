using System.Windows.Controls;

namespace Module.DeviceManager.View.AndroidMover
{
    /// <summary>
    /// Shows the move while it runs.
    /// </summary>
    public partial class TransferView : UserControl
    {
        public TransferView()
        {
            InitializeComponent();
        }
    }
}
