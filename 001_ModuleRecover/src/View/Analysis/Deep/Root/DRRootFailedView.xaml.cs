using System.Windows.Controls;

namespace Module.Recover.View.Analysis.Deep.Root
{
    /// <summary>
    /// Deep recovery: Rooting the phone failed.
    /// </summary>
    public partial class DRRootFailedView : UserControl
    {
        public DRRootFailedView()
        {
            InitializeComponent();
        }
    }
}
