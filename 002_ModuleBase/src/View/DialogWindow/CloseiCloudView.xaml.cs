using System.Windows.Controls;

namespace Module.Base.View.DialogWindow
{
    /// <summary>
    /// Dialog shown by CloseiCloudViewModel.
    /// </summary>
    public partial class CloseiCloudView : UserControl
    {
        public CloseiCloudView()
        {
            InitializeComponent();
        }
    }
}
