using System.Windows.Controls;

namespace Module.Extract.View.GoogleBackup.WhatsApp
{
    /// <summary>
    /// Asks before the selected call logs go on to the export: OK goes on, Cancel stays.
    /// </summary>
    public partial class FilterCallLogWindow : UserControl
    {
        public FilterCallLogWindow()
        {
            InitializeComponent();
        }
    }
}
