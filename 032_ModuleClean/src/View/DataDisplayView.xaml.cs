using System.Windows.Controls;

namespace Module.Clean.View
{
    /// <summary>
    /// The scanned items by category, and the clean button.
    /// </summary>
    public partial class DataDisplayView : UserControl
    {
        public DataDisplayView()
        {
            InitializeComponent();
        }
    }
}
