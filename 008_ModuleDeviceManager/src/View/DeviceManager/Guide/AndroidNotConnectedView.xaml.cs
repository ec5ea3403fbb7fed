using System.Windows.Controls;

namespace Module.DeviceManager.View.DeviceManager.Guide
{
    /// <summary>
    /// Shown while no phone is connected.
    /// </summary>
    public partial class AndroidNotConnectedView : UserControl
    {
        public AndroidNotConnectedView()
        {
            InitializeComponent();
        }
    }
}
