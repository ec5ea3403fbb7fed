/*
 * Backs the prompt shown before a restore: DialogOpened fills Tip and DeviceName from the dialog
 * parameters, and the two commands close it with true to restore or false to cancel.
 */
using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Prism.Services.Dialogs;
using Project.Enums.Control;

namespace Module.DeviceManager.ViewModel.WhatsAppManager.Windows
{
    /// <summary>
    /// 恢复前提示页面
    /// </summary>
    public class RestoreTipViewModel : DialogWindowBase
    {
        private string _tip;

        /// <summary>
        /// Setting the value through SetProperty raises change notification, so the bound text
        /// updates when DialogOpened fills it.
        /// </summary>
        public string Tip
        {
            get
            {
                return _tip;
            }
            set
            {
                this.SetProperty(ref this._tip, value);
            }
        }

        public DelegateCommand CommandRestore
        {
            get; set;
        }

        public DelegateCommand CommandCancel
        {
            get; set;
        }

        private string deviceName;

        public string DeviceName
        {
            get { return deviceName; }
            set { SetProperty(ref deviceName, value); }
        }



        public RestoreTipViewModel()
        {
            CommandRestore = new DelegateCommand(OnRestore);
            CommandCancel = new DelegateCommand(OnCancel);
        }

        private void OnCancel()
        {
            this.CloseDialog(false);
        }

        private void OnRestore()
        {
            this.CloseDialog(true);
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            // The target device name fills the tip's resource text, and the backup date is wrapped
            // in brackets for DeviceName, so a value X shows as "[ X ]" and a null date as "[  ]".
            string targetDeviceNmae = GetDialogParameterValue<string>(parameters, Project.Enums.Control.DialogWindowParameter.RestoreTipTargetDeviceNmae);
            string backUpDate = GetDialogParameterValue<string>(parameters, Project.Enums.Control.DialogWindowParameter.restoreTipBackDate);
            this.Tip = string.Format(this.GetResourceValue("WhatsApp_Restore_TipWindow_Tip"), targetDeviceNmae);
            DeviceName = $"[ {backUpDate} ]";
        }
    }
}
