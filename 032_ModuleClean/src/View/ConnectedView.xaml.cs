using System.Windows.Controls;

namespace Module.Clean.View
{
    /// <summary>
    /// Shows the connected phone; Start goes on to the scan.
    /// </summary>
    public partial class ConnectedView : UserControl
    {
        public ConnectedView()
        {
            InitializeComponent();
        }
    }
}
