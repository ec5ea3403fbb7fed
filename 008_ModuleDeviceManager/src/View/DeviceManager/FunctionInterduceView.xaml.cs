using System.Windows.Controls;

namespace Module.DeviceManager.View.DeviceManager
{
    /// <summary>
    /// Introduces the device manager and starts it.
    /// </summary>
    public partial class FunctionInterduceView : UserControl
    {
        public FunctionInterduceView()
        {
            InitializeComponent();
        }
    }
}
