using System.Windows.Controls;

namespace Module.Extract.View.GoogleBackup.WhatsApp
{
    /// <summary>
    /// Shown when a chosen backup's chats and calls are encrypted: they cannot be read here, so it closes with false.
    /// </summary>
    public partial class DialogWhatsPasswordView : UserControl
    {
        public DialogWhatsPasswordView()
        {
            InitializeComponent();
        }
    }
}
