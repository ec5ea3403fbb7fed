using System.Windows.Controls;

namespace Module.Base.View.DialogWindow
{
    /// <summary>
    /// Dialog shown by AppleGuideViewModel.
    /// </summary>
    public partial class AppleGuideView : UserControl
    {
        public AppleGuideView()
        {
            InitializeComponent();
        }
    }
}
