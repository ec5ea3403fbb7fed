using System.Windows.Controls;

namespace Project.Shell.View.Window
{
    /// <summary>
    /// The about dialog (menu item "AboutWindow").
    /// </summary>
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
