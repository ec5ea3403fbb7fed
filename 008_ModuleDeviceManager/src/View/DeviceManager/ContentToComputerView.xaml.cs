using System.Windows.Controls;

namespace Module.DeviceManager.View.DeviceManager
{
    /// <summary>
    /// Selects the phone's content to copy to the computer.
    /// </summary>
    public partial class ContentToComputerView : UserControl
    {
        public ContentToComputerView()
        {
            InitializeComponent();
        }
    }
}
