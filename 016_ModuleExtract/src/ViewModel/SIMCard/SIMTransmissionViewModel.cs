/*
 * Exports the selected SIM card data from the device to the PC and reports progress. OnNavigatedTo
 * casts the shared ExtractModuleParameter and hands StartTransfer to
 * FunctionInvoke.InvokeByThread. StartTransfer creates an ExportToPCService for the device serial
 * and sIMParameter.TransferData, subscribes to its item-name, progress and finished events, and
 * starts it. When the export finishes, the success flag is stored on ModuleParameter, which is
 * then passed as a navigation parameter to the transfer-complete page.
 */
using Module.Base.Enums;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel.Transmisstion;
using Prism.Events;
using Prism.Mvvm;
using Project.Enums.Control;
using Project.Events;
using Module.Base.Model.Parameter.Dialog;
using Module.Extract.Model;
using Utilities.ThreadOperation;
using Utilities.ThreadInvoke;
using Module.Extract.Enums;
using Project.Enums.Data;
using Core.Samsung.Enums;
using Utilities.Common;
using Service.Export.ExportService;
using Service.Export.ExportService.Android;

namespace Module.Extract.ViewModel.SIMCard
{
    public class SIMTransmissionViewModel : TransmissionBaseViewModel
    {
        #region Private Member
        /// <summary>
        /// SIM parameter
        /// </summary>
        private ExtractModuleParameter _extractParameter;
        private ExportBase _export;
        #endregion
        #region Construct
        /// <summary>
        /// constructor
        /// </summary>
        public SIMTransmissionViewModel()
        {
            // The stop button and the fixed title and tip are set at construction; each exported
            // item name later overwrites the tip.
            IsShowStopButton = true;         
            TransmissionTitle = GetResourceValue("Extract_Transfer_Title");
            TransmissionTip = GetResourceValue("Extract_Transfer_Tip");
        }
        #endregion
        #region Public Method

        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext) 
        {
            base.OnNavigatedTo(navigationContext);
            _extractParameter = (ExtractModuleParameter)(object)ModuleParameter;
            // StartTransfer is passed to FunctionInvoke.InvokeByThread with a label string rather
            // than run inline.
            FunctionInvoke.InvokeByThread(() =>
            {
                StartTransfer();
            }, "Extract_SIM_Data");
        }

        /// <summary>
        /// Start Transmisstion Action
        /// </summary>
        public override void StartTransfer()
        {
            // A new service is created on every start, so each run subscribes to the events of its
            // own instance.
            _export = new ExportToPCService(this._extractParameter._currentDevice.SerialNumber, this._extractParameter.sIMParameter.TransferData);
            _export.ExportItemNameEvent += _export_ExportItemNameEvent;
            _export.ExportProgressChangedEvent += _export_ExportProgressChangedEvent;
            _export.ExportFinishedEvent += _export_ExportFinishedEvent;         
            _export.StartExport();
        }

        private void _export_ExportItemNameEvent(string obj)
        {
            // Each item-name event replaces the constructor's tip with the item currently being
            // exported.
            TransmissionTip = obj;
        }

        private void _export_ExportProgressChangedEvent(double obj)
        {
            
            this.TransmissionProgress = obj;
           
        }
        #endregion
        #region Event Handle

        /// <summary>
        /// On Stop Command
        /// </summary>
        public override void OnCommandStop()
        {     
            // Stopping works only when the export service is a ThreadControl; otherwise the stop
            // command does nothing. SkipThread receives a callback that shows the stop
            // confirmation and returns the user's answer.
            var threadControl = _export as ThreadControl;
            if (threadControl != null)
            {
                threadControl.SkipThread(() =>
                {
                    return OpenConfirmationWindow(GetResourceValue("PromptWindow_Tranfering_Stop"));
                });
            }
        }
        #endregion

        private void _export_ExportFinishedEvent(bool obj)
        {
            // The outcome is written to ModuleParameter, and that same object is added for
            // navigation, so the complete page sees IsTransferSuccess.
            ModuleParameter.IsTransferSuccess = obj;
            AddNavigateParameter(NavigationParameter.Param, ModuleParameter);

            RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.WebPage_ExtractTransferComplete);
        }
    }
}
