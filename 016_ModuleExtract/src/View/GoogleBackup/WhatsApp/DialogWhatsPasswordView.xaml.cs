using System.Windows.Controls;

namespace Module.Extract.View.GoogleBackup.WhatsApp
{
    /// <summary>
    /// Asks for the key of a chosen backup whose chats and calls are encrypted (DialogWhatsPasswordViewModel).
    /// </summary>
    public partial class DialogWhatsPasswordView : UserControl
    {
        public DialogWhatsPasswordView()
        {
            InitializeComponent();
        }
    }
}
