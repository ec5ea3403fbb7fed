/*
 * Asks the user to turn off a cloud setting on the target device. The device name passed in is
 * formatted into the title and into the third step. Refresh closes the dialog with true and Skip
 * closes it with false.
 */
using Project.Enums.Control;
using Prism.Commands;
using Prism.Services.Dialogs;
using System.Windows.Input;

namespace Module.Base.ViewModel.DialogWindow
{
    public class CloseiCloudViewModel : DialogWindowBase
    {
        #region private

        private string _viewTitle;
        public string ViewTitle
        {
            get { return _viewTitle; }
            set { SetProperty(ref _viewTitle, value); }
        }

        private string _step3;

        public string Step3
        {
            get { return _step3; }
            set { SetProperty(ref _step3, value); }
        }


        #endregion


        #region Command

        public ICommand CommandSkip { get; set; }

        public ICommand CommandRefresh { get; set; }

        #endregion

        public CloseiCloudViewModel()
        {
            CommandSkip = new DelegateCommand(OnSkip);
            CommandRefresh = new DelegateCommand(OnRefresh);
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);

            // Unlike other dialogs here, parameters is used without a null check, so this dialog
            // must be opened with a parameter set. The name is passed to string.Format, so a name
            // such as "Phone" fills the format slot in the TurnOffiCloud_Title and
            // TurnOffiCloud_Step3 resources.
            var targetName = parameters.GetValue<string>(DialogWindowParameter.iOS_AC_DeviceName.ToString());
            ViewTitle = string.Format(GetResourceValue("TurnOffiCloud_Title"), targetName);
            Step3 = string.Format(GetResourceValue("TurnOffiCloud_Step3"), targetName);
        }

        private void OnRefresh()
        {
            this.CloseDialog(true);
        }

        private void OnSkip()
        {
            this.CloseDialog(false);
        }
    }
}
