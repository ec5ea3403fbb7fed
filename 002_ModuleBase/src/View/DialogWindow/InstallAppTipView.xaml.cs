using System.Windows.Controls;

namespace Module.Base.View.DialogWindow
{
    /// <summary>
    /// Asks the user to install and allow the helper app on the phone: OK closes with true, Cancel with false.
    /// </summary>
    public partial class InstallAppTipView : UserControl
    {
        public InstallAppTipView()
        {
            InitializeComponent();
        }
    }
}
