using System.Windows.Controls;

namespace Module.Recover.View.Analysis.WhatsApp
{
    /// <summary>
    /// WhatsApp recovery: the chats, calls and media read from the copied data.
    /// </summary>
    public partial class WhatsAppDataDisPlayView : UserControl
    {
        public WhatsAppDataDisPlayView()
        {
            InitializeComponent();
        }
    }
}
