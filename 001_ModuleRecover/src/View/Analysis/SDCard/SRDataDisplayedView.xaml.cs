using System.Windows.Controls;

namespace Module.Recover.View.Analysis.SDCard
{
    /// <summary>
    /// SD card recovery: the files found on the card, to pick what to recover.
    /// </summary>
    public partial class SRDataDisplayedView : UserControl
    {
        public SRDataDisplayedView()
        {
            InitializeComponent();
        }
    }
}
