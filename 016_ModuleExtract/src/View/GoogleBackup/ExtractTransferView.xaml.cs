using System.Windows.Controls;

namespace Module.Extract.View.GoogleBackup
{
    /// <summary>
    /// Progress of a Google backup's data going to a phone or to the computer.
    /// </summary>
    public partial class ExtractTransferView : UserControl
    {
        public ExtractTransferView()
        {
            InitializeComponent();
        }
    }
}
