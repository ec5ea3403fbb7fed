using System.Windows.Controls;

namespace Module.Extract.View.SIMCard
{
    /// <summary>
    /// The SIM card's contacts, to check and send to the computer.
    /// </summary>
    public partial class SIMDataDisplayedView : UserControl
    {
        public SIMDataDisplayedView()
        {
            InitializeComponent();
        }
    }
}
