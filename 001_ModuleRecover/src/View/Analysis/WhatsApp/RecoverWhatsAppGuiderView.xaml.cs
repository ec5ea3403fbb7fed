using System.Windows.Controls;

namespace Module.Recover.View.Analysis.WhatsApp
{
    /// <summary>
    /// WhatsApp recovery: the steps that prepare the phone.
    /// </summary>
    public partial class RecoverWhatsAppGuiderView : UserControl
    {
        public RecoverWhatsAppGuiderView()
        {
            InitializeComponent();
        }
    }
}
