using System.Windows.Controls;

namespace Module.DeviceManager.View.WhatsAppManager.Windows
{
    /// <summary>
    /// Shown while the WhatsApp restore runs, until the restore closes it.
    /// </summary>
    public partial class DialogProgressView : UserControl
    {
        public DialogProgressView()
        {
            InitializeComponent();
        }
    }
}
