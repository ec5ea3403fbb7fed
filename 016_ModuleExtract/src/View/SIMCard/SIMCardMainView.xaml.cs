using System.Windows.Controls;

namespace Module.Extract.View.SIMCard
{
    /// <summary>
    /// Start of the SIM card export.
    /// </summary>
    public partial class SIMCardMainView : UserControl
    {
        public SIMCardMainView()
        {
            InitializeComponent();
        }
    }
}
