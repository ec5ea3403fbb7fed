using System.Windows.Controls;

namespace Module.DeviceManager.View.DeviceManager.Window
{
    /// <summary>
    /// Shows the progress of an operation on the phone.
    /// </summary>
    public partial class OperationWaittingView : UserControl
    {
        public OperationWaittingView()
        {
            InitializeComponent();
        }
    }
}
