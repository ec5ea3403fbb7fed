using System.Windows.Controls;

namespace Module.Base.View.DialogWindow
{
    /// <summary>
    /// Dialog shown by BackUpTipViewModel.
    /// </summary>
    public partial class BackUpTipView : UserControl
    {
        public BackUpTipView()
        {
            InitializeComponent();
        }
    }
}
