using System.Windows.Controls;

namespace Module.DeviceManager.View.DeviceManager.Guide
{
    /// <summary>
    /// Chooses one of the connected phones.
    /// </summary>
    public partial class DeviceConnectedSelectView : UserControl
    {
        public DeviceConnectedSelectView()
        {
            InitializeComponent();
        }
    }
}
