using System.Windows.Controls;

namespace Module.Base.View.DialogWindow
{
    /// <summary>
    /// Interaction logic for OldTipWhatsAppView.xaml
    /// </summary>
    public partial class OldTipWhatsAppView : UserControl
    {
        public OldTipWhatsAppView()
        {
            // Must run first: it builds the XAML tree and named fields.
            InitializeComponent();
        }
    }
}
