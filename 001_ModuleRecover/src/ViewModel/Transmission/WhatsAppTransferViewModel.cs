/*
 * Sends WhatsApp recovery data through the IGoogle service, either to an Android device by IP and
 * serial number or to the PC as WhatsApp extract data. StartTransfer sets the page texts,
 * subscribes to the service's progress and completion events, and starts the chosen transfer. The
 * completion handler unsubscribes, may ask the user to back up calls by hand, stores the result
 * and navigates to the Recover switch page.
 */
using CommonServiceLocator;
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.Transmisstion;
using Module.Recover.Model;
using Prism.Regions;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Project.Enums.Data;
using Service.Export.ExportService;
using Service.Export.ExportService.Android;
using Service.Google;
using System.Linq;
using Utilities;
using Utilities.AppTool;
using Utilities.Extensions;
using Utilities.ThreadInvoke;

namespace Module.Recover.ViewModel.Transmission
{
    public class WhatsAppTransferViewModel:TransmissionBaseViewModel
    {
        private readonly IGoogle _goolgeRetore;
        private RecoverModuleParameter _recoverParameter;
        public WhatsAppTransferViewModel(ModuleParameterBase Parameter) : base(Parameter) {
            // The service is resolved from the global ServiceLocator, so IGoogle must be
            // registered before this view model is built.
            _goolgeRetore = ServiceLocator.Current.GetInstance<IGoogle>();
            _recoverParameter = (RecoverModuleParameter)Parameter;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
                base.OnNavigatedTo(navigationContext);
                // On navigation the parameter is read again from ModuleParameter, replacing the
                // value captured in the constructor, before the transfer starts.
                _recoverParameter = (RecoverModuleParameter)ModuleParameter;
            StartTransfer();
        }

        public override void OnCommandStop()
        {

        }

        public override void StartTransfer()
        {
            // isSkipped is never changed here, so the device transfer is always started with
            // false.
            var isSkipped = false;
            IsWaittingAnimation = false;
            TransmissionTitle = GetResourceValue("Extract_Transfer_Title");
            TransmissionTip = GetResourceValue("Extract_Transfer_Tip");
            TransmissionWarning = GetResourceValue("Extract_Transfer_Note");
            _goolgeRetore.ProgressValueEvent += _goolgeRetore_ProgressValueEvent1;
            _goolgeRetore.CompleteEvent += _goolgeRetore_CompleteEvent;
            if (_recoverParameter.IsToDevice)
            {
                _goolgeRetore.TransferDataToAndroid(_recoverParameter.whatsAppRecoveryParameter._currentDevice.IP, _recoverParameter.whatsAppRecoveryParameter._currentDevice.SerialNumber, _recoverParameter.whatsAppRecoveryParameter.TransferData, isSkipped, _recoverParameter.whatsAppRecoveryParameter.BackupPath, false);
            }
            else
            {
                _goolgeRetore.TransferFileToPC(ExtractDataType.WhatsApp, _recoverParameter.whatsAppRecoveryParameter.TransferData, _recoverParameter.whatsAppRecoveryParameter.socialDetailModel);
            }
        }

      
        private void _goolgeRetore_ProgressValueEvent1(string msg, double progress)
        {
            TransmissionProgress = progress;
            TransmissionProgressTip = StringExtension.Format(GetResourceValue("Extract_Transfer_Proresstip"), progress.ToString("f2"));
        }
        private void _goolgeRetore_CompleteEvent(bool msg)
        {
            // First throws if TransferData has no CallLog entry, so a CallLog key must be present.
            var callLog = _recoverParameter.whatsAppRecoveryParameter.TransferData.Where(j => j.Key == DataCategory.CallLog).First().Value;
            // The call-backup notice appears only for a successful transfer to the device with at
            // least one call log item; a failed transfer or a PC export skips it.
            if (msg && _recoverParameter.IsToDevice && callLog.Count != 0)
            {
                OpenDialogWindow(DialogWindowName.NotifyAboutCallsManualBackup);
            }
            // The handlers are removed here, on completion, and not when the transfer call
            // returns, so progress updates keep arriving until the service signals the end.
            _goolgeRetore.ProgressValueEvent -= _goolgeRetore_ProgressValueEvent1;
            _goolgeRetore.CompleteEvent -= _goolgeRetore_CompleteEvent;
            _recoverParameter.IsTransferSuccess = msg;
            AddNavigateParameter(NavigationParameter.TransmissionResult, _recoverParameter);
            RequestNavigate(nameof(Project.Enums.Control.NavigationName.Recover_SwitchFunction), NavigationName.Frame_NavigationStartMenu);
        }
    }
}
