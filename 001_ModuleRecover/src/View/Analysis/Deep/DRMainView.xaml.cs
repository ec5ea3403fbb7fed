using System.Windows.Controls;

namespace Module.Recover.View.Analysis.Deep
{
    /// <summary>
    /// Deep recovery: the data kinds to look for.
    /// </summary>
    public partial class DRMainView : UserControl
    {
        public DRMainView()
        {
            InitializeComponent();
        }
    }
}
