/*
 * Sets up the WhatsApp recovery entry screen and starts the flow from it. Each navigation to the
 * view enables the home button, hides the back button and records a view action. It then replaces
 * the shared recover parameter's device and WhatsApp parameters with new objects, sets the
 * function type to WhatsApp and enables the function buttons. The start command records a click
 * and then routes to counterfeiting detection when a device is connected, or to the connect view
 * otherwise.
 */
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.Module;
using Module.Recover.Enums;
using Module.Recover.Model;
using Module.Recover.Model.Device;
using Module.Recover.Model.WhatsApp;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Control;
using System.Windows;
using Core.Tracing.Enum;
using Service.Android.Connection;
using Project.Events.FunctionButton;

namespace Module.Recover.ViewModel.Analysis.WhatsApp
{
    public class WRMainViewModel : ModuleBase
    {
        public DelegateCommand StartCommand { get; set; }

        public WRMainViewModel()
        {
            StartCommand = new DelegateCommand(OnStart);
        }

        private void OnStart()
        {
            ModuleParameter.SubmitAction(EventAction.Click, TrackingLableType.Skip, "Click");
            if (AndroidConnect.Instance.IsHasDevice)
            {
                RequestNavigate("Recover_SwitchFunction", NavigationName.CounterfeitingDetection);
            }
            else
            {
                // Flags that the connect view was reached from this home screen rather than from a
                // dropped connection later in the flow.
                ModuleParameter.IsHomeToUnConnectView = true;
                RequestNavigate("Recover_SwitchFunction", NavigationName.RecoverConnectView);
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            ModuleParameter.SubmitAction(EventAction.View);
            ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            var whatsappParameter = new WhatsAppRecoveryParameter();
            // This cast assumes the module's parameter is a RecoverModuleParameter, and it throws
            // InvalidCastException otherwise.
            var parameter = (RecoverModuleParameter)ModuleParameter;
            // New parameter objects on every visit mean a new run never carries over device or
            // WhatsApp state from an earlier one.
            parameter.DeviceRecoverParameter = new DeviceRecoverParameter();
            parameter.FuntionType = FunctionType.WhatsApp;
            parameter.whatsAppRecoveryParameter = whatsappParameter;
            GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(true);
        }
    }
}
