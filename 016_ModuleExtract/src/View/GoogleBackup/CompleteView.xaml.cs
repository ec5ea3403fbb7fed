using System.Windows.Controls;

namespace Module.Extract.View.GoogleBackup
{
    /// <summary>
    /// Result of a Google backup's transfer.
    /// </summary>
    public partial class CompleteView : UserControl
    {
        public CompleteView()
        {
            InitializeComponent();
        }
    }
}
