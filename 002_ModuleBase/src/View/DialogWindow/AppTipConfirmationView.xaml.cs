using System.Windows.Controls;

namespace Module.Base.View.DialogWindow
{
    /// <summary>
    /// Dialog shown by AppTipConfirmationViewModel.
    /// </summary>
    public partial class AppTipConfirmationView : UserControl
    {
        public AppTipConfirmationView()
        {
            InitializeComponent();
        }
    }
}
