/*
 * Code-behind for a dialog user control whose content and behavior live in its XAML; the
 * constructor only loads that markup.
 */
using System.Windows.Controls;

namespace Module.Base.View.DialogWindow
{
    /// <summary>
    /// Interaction logic for InstallOldWhatsAppView.xaml
    /// </summary>
    public partial class InstallOldWhatsAppView : UserControl
    {
        public InstallOldWhatsAppView()
        {
            InitializeComponent();
        }
    }
}
