using System.Windows.Controls;

namespace Module.Base.View.DialogWindow
{
    /// <summary>
    /// Interaction logic for WhatsAppEncrytView.xaml
    /// </summary>
    public partial class WhatsAppEncrytView : UserControl
    {
        public WhatsAppEncrytView()
        {
            // Must run first: it builds the XAML tree and named fields.
            InitializeComponent();
        }
    }
}
