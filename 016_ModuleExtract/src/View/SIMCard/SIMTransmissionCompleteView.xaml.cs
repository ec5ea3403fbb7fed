using System.Windows.Controls;

namespace Module.Extract.View.SIMCard
{
    /// <summary>
    /// Result of the SIM card's export to the computer.
    /// </summary>
    public partial class SIMTransmissionCompleteView : UserControl
    {
        public SIMTransmissionCompleteView()
        {
            InitializeComponent();
        }
    }
}
