/*
 * Dialog view model whose two commands both close the dialog, Continue with a true result and
 * Cancel with false, passing no extra data.
 */
using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;

namespace Project.Shell.ViewModel.AndroidGuide
{
    public class TrustAndroidViewModel : DialogWindowBase
    {
        public TrustAndroidViewModel()
        {
            // Get-only command properties can be assigned only here.
            ContinueCommand = new DelegateCommand(OnContinue);
            CancelCommand = new DelegateCommand(OnCancel);
        }

        private void OnContinue()
        {
            CloseDialog(true, null);
        }

        private void OnCancel()
        {
            CloseDialog(false, null);
        }

        public DelegateCommand ContinueCommand { get; }
        public DelegateCommand CancelCommand { get; }

    }
}
