/*
 * Code-behind for a permission dialog user control defined entirely in XAML; the constructor only
 * loads that markup and adds no logic.
 */
using System.Windows.Controls;

namespace Module.Base.View.DialogWindow
{
    /// <summary>
    /// Interaction logic for OldWhatsAppPermissionView.xaml
    /// </summary>
    public partial class OldWhatsAppPermissionView : UserControl
    {
        public OldWhatsAppPermissionView()
        {
            InitializeComponent();
        }
    }
}
