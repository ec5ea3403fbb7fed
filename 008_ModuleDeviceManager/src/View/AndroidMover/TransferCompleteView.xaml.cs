using System.Windows.Controls;

namespace Module.DeviceManager.View.AndroidMover
{
    /// <summary>
    /// Shows the result of the move.
    /// </summary>
    public partial class TransferCompleteView : UserControl
    {
        public TransferCompleteView()
        {
            InitializeComponent();
        }
    }
}
