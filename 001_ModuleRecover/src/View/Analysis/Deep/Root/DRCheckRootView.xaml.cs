using System.Windows.Controls;

namespace Module.Recover.View.Analysis.Deep.Root
{
    /// <summary>
    /// Deep recovery: Checking whether the phone is rooted.
    /// </summary>
    public partial class DRCheckRootView : UserControl
    {
        public DRCheckRootView()
        {
            InitializeComponent();
        }
    }
}
