using System.Windows.Controls;

namespace Module.Recover.View.Analysis.Deep.Root
{
    /// <summary>
    /// Deep recovery: The phone is not rooted.
    /// </summary>
    public partial class DRNotRootView : UserControl
    {
        public DRNotRootView()
        {
            InitializeComponent();
        }
    }
}
