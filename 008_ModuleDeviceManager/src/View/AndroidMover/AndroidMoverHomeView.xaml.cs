using System.Windows.Controls;

namespace Module.DeviceManager.View.AndroidMover
{
    /// <summary>
    /// Chooses the phone the data is moved from.
    /// </summary>
    public partial class AndroidMoverHomeView : UserControl
    {
        public AndroidMoverHomeView()
        {
            InitializeComponent();
        }
    }
}
