using System.Windows.Controls;

namespace Module.Recover.View.Windows
{
    /// <summary>
    /// Chooses the connected phone the recovered WhatsApp data goes to.
    /// </summary>
    public partial class ChooseDeviceWindowView : UserControl
    {
        public ChooseDeviceWindowView()
        {
            InitializeComponent();
        }
    }
}
