using System.Windows.Controls;

namespace Module.Clean.View
{
    /// <summary>
    /// The clean module's home page.
    /// </summary>
    public partial class CleanHomeView : UserControl
    {
        public CleanHomeView()
        {
            InitializeComponent();
        }
    }
}
