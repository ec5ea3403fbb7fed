/*
 * Runs a Quick or Deep recovery export, either back to the device or to the PC, using the device
 * number and selected data from the recover parameter. StartTransfer builds the export service,
 * wires its progress and finish events to the bound transmission properties, and runs it. The
 * finish handler stores the result and navigates to the Extract or the Recover switch page,
 * depending on where the flow began. The stop command asks the user to confirm through the
 * export's SkipThread.
 */
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.Transmisstion;
using Module.Recover.Model;
using Project.Enums.Control;
using ResourcesBridge;
using Utilities.ThreadInvoke;
using Service.Export.ExportService.Android;
using Service.Export.ExportService;
using Utilities;
using Utilities.AppTool;
using Service.Google;
using Project.Enums.Data;
using CommonServiceLocator;
using Project.Enums.Control.ConfirmWindow;
using Core.Tracing;
using Utilities.Extensions;

namespace Module.Recover.ViewModel.Transmission
{
    class DeviceTransmissionViewModel : TransmissionBaseViewModel
    {
        /// <summary>
        /// Same object as ModuleParameter, kept typed so recover-specific fields are reachable
        /// without casting again.
        /// </summary>
        private RecoverModuleParameter Parameter;
        /// <summary>
        /// Set only by StartTransfer and null until then, so OnCommandStop does nothing before a
        /// transfer starts.
        /// </summary>
        private ExportBase _export;
        public DeviceTransmissionViewModel(ModuleParameterBase parameterBase) : base(parameterBase)
        {
            Parameter = (RecoverModuleParameter)ModuleParameter;
            this.IsShowStopButton = true;
            this.TransmissionTitle = GetResourceValue(nameof(ConstantString.SDCardRecvoer_Transmission_Title));
            this.TransmissionTip = GetResourceValue(nameof(ConstantString.SDCardRecvoer_Transmission_Tip));
        }

        public override void StartTransfer()
        {
            if (Parameter.IsToDevice)
            {
                _export = new ExportToDeviceService(Parameter.DeviceRecoverParameter.DeviceNumber, Parameter.DeviceRecoverParameter.SelectedData, Service.Export.Enums.EExportType.Recover);
            }
            else
            {
                _export = new ExportToPCService(Parameter.DeviceRecoverParameter.DeviceNumber, Parameter.DeviceRecoverParameter.SelectedData);
            }
           
            _export.ExportItemNameEvent += _export_ExportItemNameEvent;
            _export.ExportProgressChangedEvent += _export_ExportProgressChangedEvent;
            _export.ExportFinishedEvent += _export_ExportFinishedEvent;
            // The handlers are removed right after StartExport returns, so events the export
            // raises after that point are not seen here.
            _export.StartExport();
            _export.ExportItemNameEvent -= _export_ExportItemNameEvent;
            _export.ExportProgressChangedEvent -= _export_ExportProgressChangedEvent;
            _export.ExportFinishedEvent -= _export_ExportFinishedEvent;
        }

        private void _export_ExportItemNameEvent(string obj)
        {
        }

        private void _export_ExportProgressChangedEvent(double obj)
        {
            this.IsWaittingAnimation = false;
            this.TransmissionProgress = obj;
            // The progress value goes into the tip with two decimals, e.g. 37.5 becomes "37.50".
            this.TransmissionProgressTip = StringExtension.Format(GetResourceValue(nameof(ConstantString.SDCardRecvoer_Transmission_ProgressTip)), obj.ToString("f2"));
        }

        private void _export_ExportFinishedEvent(bool obj)
        {
            ModuleParameter.IsTransferSuccess = obj;
            // The whole parameter, with IsTransferSuccess already set, is passed to the next page
            // as TransmissionResult before navigating.
            AddNavigateParameter(NavigationParameter.TransmissionResult, ModuleParameter);
            if (Parameter.IsFromExtractModule)
            {
                RequestNavigate(nameof(NavigationName.Extract_SwitchFunction), NavigationName.Frame_NavigationStartMenu);
                return;
            }
            RequestNavigate(nameof(NavigationName.Recover_SwitchFunction), NavigationName.Frame_NavigationStartMenu);
        }

        public override void OnCommandStop()
        {
            _export?.SkipThread(() =>
            {
                // The callback returns the user's choice: OK gives true and sets IsTransferSkiped,
                // Cancel gives false and clears it.
                bool isOk = OpenConfirmationWindow(
                    GetResourceValue(nameof(ConstantString.PromptWindow_Tranfering_Stop)),
                    ConfirmWindowButtonType.OK_CANCEL);
                this.ModuleParameter.IsTransferSkiped = isOk;
                return isOk;
            });
        }
    }
}
