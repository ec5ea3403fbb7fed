/*
 * Backs a dialog whose only command, Continue, is bound through CommandContinue and closes the
 * dialog with a true result and no extra parameters.
 */
using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Utilities.Extensions;

namespace Module.Recover.ViewModel.Windows
{
    public class SDCardNotSupportViewModel : DialogWindowBase
    {
        public DelegateCommand CommandContinue { get; }

        public SDCardNotSupportViewModel()
        {
            this.CommandContinue = new DelegateCommand(this.OnCommandContinue);
        }

        private void OnCommandContinue()
        {
            this.CloseDialog(true, null);
        }
    }
}
