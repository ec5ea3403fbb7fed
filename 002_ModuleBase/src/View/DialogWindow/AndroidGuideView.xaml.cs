using System.Windows.Controls;

namespace Module.Base.View.DialogWindow
{
    /// <summary>
    /// Dialog shown by AndroidGuideViewModel.
    /// </summary>
    public partial class AndroidGuideView : UserControl
    {
        public AndroidGuideView()
        {
            InitializeComponent();
        }
    }
}
