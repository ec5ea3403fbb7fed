using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;

namespace Module.DeviceManager.ViewModel.DeviceManager
{
    /// <summary>
    /// Shown while a WhatsApp restore waits for the user to enter the backup password on the phone.
    /// </summary>
    public class InputRestoreWAPasswordViewModel : DialogWindowBase
    {
        public DelegateCommand CommandOK { get; set; }

        public InputRestoreWAPasswordViewModel()
        {
            CommandOK = new DelegateCommand(() => this.CloseDialog(true));
        }
    }
}
