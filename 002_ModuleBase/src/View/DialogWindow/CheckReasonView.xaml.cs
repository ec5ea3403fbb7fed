using System.Windows.Controls;

namespace Module.Base.View.DialogWindow
{
    /// <summary>
    /// Dialog shown by CheckReasonViewModel.
    /// </summary>
    public partial class CheckReasonView : UserControl
    {
        public CheckReasonView()
        {
            InitializeComponent();
        }
    }
}
