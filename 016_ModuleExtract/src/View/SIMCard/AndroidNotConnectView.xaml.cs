using System.Windows.Controls;

namespace Module.Extract.View.SIMCard
{
    /// <summary>
    /// Waits for the phone whose SIM card is exported.
    /// </summary>
    public partial class AndroidNotConnectView : UserControl
    {
        public AndroidNotConnectView()
        {
            InitializeComponent();
        }
    }
}
