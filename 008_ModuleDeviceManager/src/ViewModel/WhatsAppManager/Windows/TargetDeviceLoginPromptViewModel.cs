/*
 * Backs a prompt about logging in on the target device; its only command, CommandContinue, closes
 * the dialog with a true result.
 */
using Module.Base.Tool;
using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Project.Enums;

namespace Module.DeviceManager.ViewModel.WhatsAppManager.Windows
{
    /// <summary>
    /// 登录目标机器提示
    /// </summary>
    public class TargetDeviceLoginPromptViewModel : DialogWindowBase
    {
        public DelegateCommand CommandContinue
        {
            get; set;
        }

        public TargetDeviceLoginPromptViewModel()
        {
            CommandContinue = new DelegateCommand(OnContinue);
        }

        void OnContinue()
        {
            this.CloseDialog(true);
        }
    }
}
