using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Prism.Services.Dialogs;
using Project.Enums.Control;

namespace Module.DeviceManager.ViewModel.DeviceManager.Window
{
    /// <summary>
    /// A tip the user confirms or cancels: OK closes with true, Cancel with false, which is what
    /// the opener reads. The tip text, when the opener gives one, comes under WABackupPasswordTip.
    /// </summary>
    public class TipDialogViewModel : DialogWindowBase
    {
        private string _tip;
        public string Tip
        {
            get { return _tip; }
            set { SetProperty(ref _tip, value); }
        }

        public DelegateCommand CommandOK { get; }
        public DelegateCommand CommandCancel { get; }

        public TipDialogViewModel()
        {
            CommandOK = new DelegateCommand(() => CloseDialog(true));
            CommandCancel = new DelegateCommand(() => CloseDialog(false));
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            Tip = GetDialogParameterValue<string>(parameters, DialogWindowParameter.WABackupPasswordTip);
        }
    }
}
