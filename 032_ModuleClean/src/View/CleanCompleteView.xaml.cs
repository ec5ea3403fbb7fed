using System.Windows.Controls;

namespace Module.Clean.View
{
    /// <summary>
    /// The outcome of the clean.
    /// </summary>
    public partial class CleanCompleteView : UserControl
    {
        public CleanCompleteView()
        {
            InitializeComponent();
        }
    }
}
