using System.Windows.Controls;

namespace Module.Recover.View.Analysis.Deep.Root
{
    /// <summary>
    /// Deep recovery: Rooting the phone.
    /// </summary>
    public partial class DRRootingView : UserControl
    {
        public DRRootingView()
        {
            InitializeComponent();
        }
    }
}
