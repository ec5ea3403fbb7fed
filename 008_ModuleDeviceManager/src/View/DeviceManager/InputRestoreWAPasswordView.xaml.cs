using System.Windows.Controls;

namespace Module.DeviceManager.View.DeviceManager
{
    /// <summary>
    /// Tells the user to enter the restore password on the phone.
    /// </summary>
    public partial class InputRestoreWAPasswordView : UserControl
    {
        public InputRestoreWAPasswordView()
        {
            InitializeComponent();
        }
    }
}
