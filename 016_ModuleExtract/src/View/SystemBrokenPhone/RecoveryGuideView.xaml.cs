using System.Windows.Controls;

namespace Module.Extract.View.SystemBrokenPhone
{
    /// <summary>
    /// How to put the phone in download mode.
    /// </summary>
    public partial class RecoveryGuideView : UserControl
    {
        public RecoveryGuideView()
        {
            InitializeComponent();
            // The guide shows its first step in the content region once the view is shown.
            Loaded += (sender, e) =>
            {
                if (DataContext is Module.Base.ViewModel.CommonControl.Guide.EnterRecoveryViewModel viewModel)
                {
                    ((System.Windows.Input.ICommand)viewModel.CommandLoaded).Execute(null);
                }
            };
        }
    }
}
