using System.Windows.Controls;

namespace Module.DeviceManager.View.DeviceManager.Window
{
    /// <summary>
    /// Asks before contacts, messages, call logs or calendars are transferred.
    /// </summary>
    public partial class ContactTransTipView : UserControl
    {
        public ContactTransTipView()
        {
            InitializeComponent();
        }
    }
}
