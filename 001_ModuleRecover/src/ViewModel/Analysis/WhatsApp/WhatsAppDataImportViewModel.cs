/*
 * Backs up WhatsApp data from the connected Android device into a new cache folder, then hands
 * that folder on for analysis. On navigation the view sets its titles, tips and animation, then
 * passes StartTransfer to FunctionInvoke.InvokeByThread. StartTransfer creates the backup object,
 * subscribes to its progress, error and support events, and stores Backup's result in
 * TransferSuccess. The completion callback copies that flag to the module parameter and routes to
 * analysis or to the failure prompt. The error callback marks the transfer as failed.
 */
using System;
using System.Windows;
using Module.Base.Enums;
using Module.Base.ViewModel.Transmisstion;
using Module.Base.View.Animation;
using Prism.Regions;
using Module.Base.Model.Parameter;
using Module.Recover.Model;
using Module.Recover.Enums;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Project.Enums;
using System.IO;
using Utilities;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Service.Android.Connection;
using Project.Events.FunctionButton;
using Module.Base.Tool;

namespace Module.Recover.ViewModel.Analysis.WhatsApp
{
    public class WhatsAppDataImportViewModel : TransmissionBaseViewModel
    {
        private BackupAndroidWhatsApp _whatsApp;

        public string BackupPath { get; set; }

        public bool TransferSuccess { get; set; }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            InitUI();
            FunctionInvoke.InvokeByThread(() =>
            {
                StartTransfer();
            }, "RecoveryWhatsApp", (errorEvent) =>
            {
                ModuleParameter.IsTransferSuccess = false;
            }, (result) =>
            {
                ModuleParameter.IsTransferSuccess = TransferSuccess;
                if (ModuleParameter.IsTransferSuccess)
                {
                    ((RecoverModuleParameter)ModuleParameter).whatsAppRecoveryParameter.BackupPath = BackupPath;
                    RequestNavigate("Recover_SwitchFunction", NavigationName.WRAnalysis);
                }
                else
                {
                    RequestNavigate("Recover_SwitchFunction", NavigationName.FailurePromptView);
                }
            });
        }

        private void InitUI()
        {
            ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            TransmissionTitle = GetResourceValue("WhatsApp_Recover_Import_Title");
            TransmissionTip = GetResourceValue("WhatsApp_Recover_Import_Tip");
            // Shows zero progress before the first progress event arrives.
            TransmissionProgressTip = GetResourceValue("WhatsApp_Recover_Import_Progress").Format(0);
            TransmissionWarning = GetResourceValue("WhatsApp_Recover_Import_Warning");
            TransmissionAnimation = new AnimationImportWhatsAppView();
        }

        public override void OnCommandStop()
        {
            // The null-conditional covers a stop that comes before StartTransfer has created the
            // backup object.
            _whatsApp?.Stop();
        }

        public override void StartTransfer()
        {
            TransmissionProgress = 0;
            IsWaittingAnimation = false;
            // A new GUID subfolder for each run keeps repeated imports from writing into the same
            // directory.
            BackupPath = Path.Combine(Utilities.AppTool.ApplicationTool.GetApplicationCachePath(), Guid.NewGuid().ToString());
            _whatsApp = new BackupAndroidWhatsApp(AndroidConnect.Instance.GetDeviceId, BackupPath);
            // The handlers are attached before Backup(true) runs, so the events it raises reach
            // the UI. Each run subscribes on a new instance.
            _whatsApp.BackupErrorTipEvent += _whatsApp_BackupErrorTipEvent;
            _whatsApp.OpenSupportWindowEvent += _whatsApp_OpenSupportWindowEvent;
            _whatsApp.BackupProgressEvent += _whatsApp_BackupProgressEvent;
            var result = _whatsApp.Backup(true);
            TransferSuccess = result;
        }

        private void _whatsApp_BackupProgressEvent(double arg1)
        {
            TransmissionProgress = arg1;
            // The progress value is formatted to two decimals after two spaces, so 42.5 is shown
            // as the progress text followed by "  42.50%".
            TransmissionProgressTip = string.Format("{0}  {1}{2}", GetResourceValue("WhatsApp_Recover_Import_Progress"), arg1.ToString("0.00"), "%");
        }

        private void _whatsApp_OpenSupportWindowEvent()
        {
            OpenSupportDialogWindow(2, true, "From:WR Analyze Failed");
        }

        private void _whatsApp_BackupErrorTipEvent(object obj)
        {
            // Shows the object raised by the backup in a confirmation window that has only a
            // confirm button.
            OpenConfirmationWindow(obj, ConfirmWindowButtonType.Confirm, "", "", "");
        }


    }
}
