using System.Windows.Controls;

namespace Module.Base.View.DialogWindow
{
    /// <summary>
    /// Dialog shown by CloseSecureFolderViewModel.
    /// </summary>
    public partial class CloseSecureFolderView : UserControl
    {
        public CloseSecureFolderView()
        {
            InitializeComponent();
        }
    }
}
