using System.Windows.Controls;

namespace Module.Recover.View.Analysis.SDCard.Guid
{
    /// <summary>
    /// SD card recovery: how to insert the card, before the card list.
    /// </summary>
    public partial class SRNotConnectedHelpView : UserControl
    {
        public SRNotConnectedHelpView()
        {
            InitializeComponent();
        }
    }
}
