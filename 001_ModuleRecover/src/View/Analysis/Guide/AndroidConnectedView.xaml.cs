using System.Windows.Controls;

namespace Module.Recover.View.Analysis.Guide
{
    /// <summary>
    /// The page shown once a phone is connected.
    /// </summary>
    public partial class AndroidConnectedView : UserControl
    {
        public AndroidConnectedView()
        {
            InitializeComponent();
        }
    }
}
