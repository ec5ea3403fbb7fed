using System.Windows.Controls;

namespace Module.DeviceManager.View.WhatsAppManager.Windows
{
    /// <summary>
    /// Tells that the partial restore cannot go on.
    /// </summary>
    public partial class RestoreInterruptTipsView : UserControl
    {
        public RestoreInterruptTipsView()
        {
            InitializeComponent();
        }
    }
}
