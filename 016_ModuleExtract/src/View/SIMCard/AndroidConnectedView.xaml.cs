using System.Windows.Controls;

namespace Module.Extract.View.SIMCard
{
    /// <summary>
    /// The phone connected for the SIM card export, and whether it holds a SIM card.
    /// </summary>
    public partial class AndroidConnectedView : UserControl
    {
        public AndroidConnectedView()
        {
            InitializeComponent();
        }
    }
}
