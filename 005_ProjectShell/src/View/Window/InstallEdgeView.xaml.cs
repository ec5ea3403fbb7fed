using System.Windows.Controls;

namespace Project.Shell.View.Window
{
    /// <summary>
    /// The dialog that asks to install the Edge web view.
    /// </summary>
    public partial class InstallEdgeView : UserControl
    {
        public InstallEdgeView()
        {
            InitializeComponent();
        }
    }
}
