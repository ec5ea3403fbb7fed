/*
 * Backs a dialog about turning off iTunes backup encryption: CommandOK closes it with a true
 * result, and DialogClosed adds nothing to the base behavior.
 */
using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;

namespace Module.DeviceManager.ViewModel.WhatsAppManager.Transfer
{
    /// <summary>
    /// 关闭iTunes加密设置
    /// </summary>
    public class CloseiTunesEncryptedViewModel : DialogWindowBase
    {
        public DelegateCommand CommandOK
        {
            get;
            set;
        }

        public CloseiTunesEncryptedViewModel()
        {
            CommandOK = new DelegateCommand(OnCommandOK);
        }

        private void OnCommandOK()
        {
            this.CloseDialog(true);
        }

        public override void DialogClosed()
        {
            base.DialogClosed();
        }
    }
}
