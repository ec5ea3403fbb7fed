using System.Windows.Controls;

namespace Module.Extract.View.SIMCard
{
    /// <summary>
    /// Progress of the SIM card's contacts going to the computer.
    /// </summary>
    public partial class SIMTransmissionView : UserControl
    {
        public SIMTransmissionView()
        {
            InitializeComponent();
        }
    }
}
