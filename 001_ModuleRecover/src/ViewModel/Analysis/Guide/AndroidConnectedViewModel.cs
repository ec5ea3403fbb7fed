/*
 * Runs the device-connected guide page for the quick, deep and WhatsApp recovery paths and for
 * entry from the extract module. On arrival it turns the incoming parameter into a
 * RecoverModuleParameter through RecoverParameterBuilder and keeps the original for the way back.
 * It then logs a Connection event and passes the recover parameter to the next page. OnCommandNext
 * stores the connected device's serial and routes by entry point and FunctionType. Back and device
 * disconnect share one routine that returns to the matching start page.
 */
using Module.Recover.Model;
using Module.Base.Model.Parameter;
using Module.Base.Tool;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.Recover.Enums;
using Prism.Regions;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Project.Events;
using Service.Android.Connection;
using Service.Android.Device;
using System;
using System.Windows;
using Core.Tracing.Enum;

namespace Module.Recover.ViewModel.Analysis.Guide
{
    public class AndroidConnectedViewModel : DeviceConnectedViewModel
    {
        #region Properties

        private RecoverParameterBuilder _recoverParameterBuilder;

        private RecoverModuleParameter recoverModuleParameter { get; set; }

        #endregion

        #region Construct

        public AndroidConnectedViewModel()
        {
            _recoverParameterBuilder = new RecoverParameterBuilder();
        }

        #endregion

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
           
            this.DeviceImg = this.GetImageSourceValue("IMG_AndroidConnect_Connected_Phone");

            recoverModuleParameter = _recoverParameterBuilder.Get(this.ModuleParameter);
            // The original parameter is kept so that going back to the extract module can hand
            // that same object back.
            recoverModuleParameter.ExtractModuleParamwter = this.ModuleParameter;

            // Deep logs the connection without categories, while Quick and WhatsApp add the
            // comma-joined category string. Any other FunctionType logs nothing.
            switch (recoverModuleParameter.FuntionType)
            {
                case FunctionType.Deep:
                    ModuleParameter.SubmitAction(EventAction.Connection);
                    break;
                case FunctionType.Quick:
                case FunctionType.WhatsApp:
                    ModuleParameter.SubmitAction(EventAction.Connection, Base.Model.Parameter.TrackingLableType.CategoryEvent, new[] { recoverModuleParameter.TrackingSelectedCategoryString });
                    break;
            }

            this.AddNavigateParameter(NavigationParameter.Param, recoverModuleParameter);
        }

        public override void OnCommandNext()
        {
            if (_currentDevice == null)
            {
                RequestNavigate("Recover_SwitchFunction", NavigationName.USBConnect);
                return;
            }

            if (!this.CheckIsConnectedSignleAdbDevice())
            {
                return;
            }

            // DeviceNumber set here is the serial that the root check reads later.
            this.recoverModuleParameter.DeviceRecoverParameter.DeviceNumber = this._currentDevice.SerialNumber;
            // Extract-module entry skips the FunctionType routing and its tracking, and goes
            // straight to the backup-record page in the extract region.
            if (this.recoverModuleParameter.IsFromExtractModule)
            {
                this.RequestNavigate("Extract_SwitchFunction", NavigationName.BackUpRecord_DC);
                return;
            }
            switch (recoverModuleParameter.FuntionType)
            {
                case FunctionType.WhatsApp:
                    ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.StepComplete, Base.Model.Parameter.TrackingLableType.DefaultEvent, new[] { "Click" });
                    RequestNavigate("Recover_SwitchFunction", NavigationName.WhatsApp_BackStep1);
                    break;
                case FunctionType.Quick:
                    // Quick and Deep mark all cached data for this device invalid before moving
                    // on; the WhatsApp path leaves the cache alone.
                    AndroidDataCacheService.Instance.SetAllDataInvalid(this.recoverModuleParameter.DeviceRecoverParameter.DeviceNumber);
                    ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.StepComplete, Base.Model.Parameter.TrackingLableType.ConditionEvent, new[] { "Click", recoverModuleParameter.TrackingSelectedCategoryString });
                    RequestNavigate("Recover_SwitchFunction", NavigationName.BackUpRecord_DC);
                    break;
                // Deep passes through the root check first, while Quick goes straight to backup
                // records.
                case FunctionType.Deep:
                    AndroidDataCacheService.Instance.SetAllDataInvalid(this.recoverModuleParameter.DeviceRecoverParameter.DeviceNumber);
                    ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.StepComplete, Base.Model.Parameter.TrackingLableType.ConditionEvent, new[] { "Click", recoverModuleParameter.TrackingSelectedCategoryString });
                    RequestNavigate("Recover_SwitchFunction", NavigationName.DR_CheckRoot);
                    break;
            }

        }

        /// <summary>
        /// A disconnect is handled exactly like the back button.
        /// </summary>
        public override void OnDeviceDisconnect(AdbDevice device)
        {
            OnGoBackEvent();
        }

        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            // For extract-module entry, the saved original parameter is passed back so the extract
            // flow continues with its own data.
            if (recoverModuleParameter.IsFromExtractModule)
            {
                this.AddNavigateParameter(NavigationParameter.Param, recoverModuleParameter.ExtractModuleParamwter);
                RequestNavigate("Extract_SwitchFunction", NavigationName.ExcractSelectAndroidPhone);
                return;
            }
            // Otherwise each function returns to its own start page. An unlisted FunctionType
            // navigates nowhere.
            switch (recoverModuleParameter.FuntionType)
            {
                case FunctionType.WhatsApp:
                    RequestNavigate("Recover_SwitchFunction", NavigationName.WhatsApp_Main);
                    break;
                case FunctionType.Quick:
                    RequestNavigate("Recover_SwitchFunction", NavigationName.QR_Main);
                    break;
                case FunctionType.Deep:
                    RequestNavigate("Recover_SwitchFunction", NavigationName.DR_Main);
                    break;
            }
        }
    }
}
