using System.Windows.Controls;

namespace Module.Clean.View
{
    /// <summary>
    /// Progress of the clean.
    /// </summary>
    public partial class CleaningView : UserControl
    {
        public CleaningView()
        {
            InitializeComponent();
        }
    }
}
