using System.Windows.Controls;

namespace Module.Repair.View.Guide
{
    /// <summary>
    /// The connected phone's firmware (PDA) version.
    /// </summary>
    public partial class AndroidConnectedView : UserControl
    {
        public AndroidConnectedView()
        {
            InitializeComponent();
        }
    }
}
