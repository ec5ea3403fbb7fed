using System.Windows.Controls;

namespace Module.Recover.View.Analysis.WhatsApp
{
    /// <summary>
    /// WhatsApp recovery: copying the WhatsApp data off the phone.
    /// </summary>
    public partial class WhatsAppDataImportView : UserControl
    {
        public WhatsAppDataImportView()
        {
            InitializeComponent();
        }
    }
}
