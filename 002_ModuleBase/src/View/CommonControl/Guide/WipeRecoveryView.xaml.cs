using System.Windows.Controls;

namespace Module.Base.View.CommonControl.Guide
{
    /// <summary>
    /// Guide page shown by WipeRecoveryViewModel.
    /// </summary>
    public partial class WipeRecoveryView : UserControl
    {
        public WipeRecoveryView()
        {
            InitializeComponent();
        }
    }
}
