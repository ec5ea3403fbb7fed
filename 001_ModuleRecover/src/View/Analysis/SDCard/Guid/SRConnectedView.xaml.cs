using System.Windows.Controls;

namespace Module.Recover.View.Analysis.SDCard.Guid
{
    /// <summary>
    /// SD card recovery: the cards to scan.
    /// </summary>
    public partial class SRConnectedView : UserControl
    {
        public SRConnectedView()
        {
            InitializeComponent();
        }
    }
}
