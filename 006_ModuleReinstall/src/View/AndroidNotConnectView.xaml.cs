using System.Windows.Controls;

namespace Module.Reinstall.View
{
    /// <summary>
    /// Shown until a Samsung phone is connected.
    /// </summary>
    public partial class AndroidNotConnectView : UserControl
    {
        public AndroidNotConnectView()
        {
            InitializeComponent();
        }
    }
}
