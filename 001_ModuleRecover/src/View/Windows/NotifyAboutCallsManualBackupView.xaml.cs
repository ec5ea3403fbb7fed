using System.Windows.Controls;

namespace Module.Recover.View.Windows
{
    /// <summary>
    /// After a restore to the phone that held calls: the calls need a manual WhatsApp backup.
    /// </summary>
    public partial class NotifyAboutCallsManualBackupView : UserControl
    {
        public NotifyAboutCallsManualBackupView()
        {
            InitializeComponent();
        }
    }
}
