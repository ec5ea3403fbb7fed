using System.Windows.Controls;

namespace Module.Clean.View
{
    /// <summary>
    /// Shown while no phone is connected.
    /// </summary>
    public partial class NotConnectView : UserControl
    {
        public NotConnectView()
        {
            InitializeComponent();
        }
    }
}
