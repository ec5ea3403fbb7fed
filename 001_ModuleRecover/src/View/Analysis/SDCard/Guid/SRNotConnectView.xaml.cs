using System.Windows.Controls;

namespace Module.Recover.View.Analysis.SDCard.Guid
{
    /// <summary>
    /// SD card recovery: no card is inserted.
    /// </summary>
    public partial class SRNotConnectView : UserControl
    {
        public SRNotConnectView()
        {
            InitializeComponent();
        }
    }
}
