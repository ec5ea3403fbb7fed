using System.Windows.Controls;

namespace Module.Base.View.DialogWindow
{
    /// <summary>
    /// Dialog shown by AppleTrustViewModel.
    /// </summary>
    public partial class AppleTrustView : UserControl
    {
        public AppleTrustView()
        {
            InitializeComponent();
        }
    }
}
