using System.Windows.Controls;

namespace Module.Base.View.DialogWindow
{
    /// <summary>
    /// Dialog shown by CloseEncryptBackupViewModel.
    /// </summary>
    public partial class CloseEncryptBackupView : UserControl
    {
        public CloseEncryptBackupView()
        {
            InitializeComponent();
        }
    }
}
