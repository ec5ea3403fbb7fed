using System.Windows.Controls;

namespace Module.Base.Activity.View
{
    /// <summary>
    /// Dialog shown by ExpiredFeatureViewModel.
    /// </summary>
    public partial class ExpiredFeatureView : UserControl
    {
        public ExpiredFeatureView()
        {
            InitializeComponent();
        }
    }
}
