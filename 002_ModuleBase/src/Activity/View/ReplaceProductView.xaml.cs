using System.Windows.Controls;

namespace Module.Base.Activity.View
{
    /// <summary>
    /// Dialog shown by ReplaceProductViewModel.
    /// </summary>
    public partial class ReplaceProductView : UserControl
    {
        public ReplaceProductView()
        {
            InitializeComponent();
        }
    }
}
