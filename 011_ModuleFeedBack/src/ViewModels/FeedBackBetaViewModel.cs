/*
 * Dialog view model that exposes one command, which closes the dialog through the DialogWindowBase
 * close call with a true result and no payload.
 */
using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Prism.Ioc;

namespace Module.FeedBack.ViewModels
{
    public class FeedBackBetaViewModel : DialogWindowBase
    {
        public DelegateCommand CloseCommand { get; }

        public FeedBackBetaViewModel()
        {
            CloseCommand = new DelegateCommand(OnCloseExecute);
        }

        private void OnCloseExecute()
        {
            CloseDialog(true, null);
        }
    }
}
