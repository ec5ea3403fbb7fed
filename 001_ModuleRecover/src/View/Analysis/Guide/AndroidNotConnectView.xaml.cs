using System.Windows.Controls;

namespace Module.Recover.View.Analysis.Guide
{
    /// <summary>
    /// The page shown while no phone is connected.
    /// </summary>
    public partial class AndroidNotConnectView : UserControl
    {
        public AndroidNotConnectView()
        {
            InitializeComponent();
        }
    }
}
