using System.Windows.Controls;

namespace Module.Base.Activity.View
{
    /// <summary>
    /// Dialog shown by ItemCountLimitViewModel.
    /// </summary>
    public partial class ItemCountLimitView : UserControl
    {
        public ItemCountLimitView()
        {
            InitializeComponent();
        }
    }
}
