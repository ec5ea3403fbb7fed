using System.Windows.Controls;

namespace Module.DeviceManager.View.DeviceManager.Guide
{
    /// <summary>
    /// The connected phone's page: choose what to do with its data.
    /// </summary>
    public partial class AndroidConnectedView : UserControl
    {
        public AndroidConnectedView()
        {
            InitializeComponent();
        }
    }
}
