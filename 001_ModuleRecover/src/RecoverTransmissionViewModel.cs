/*
 * Picks the transfer view model that matches the recover function type when this module is
 * navigated to. It then runs that view model's StartTransfer through
 * FunctionInvoke.InvokeByThread. Quick and Deep share DeviceTransmissionViewModel, while WhatsApp
 * and SDCard each get their own. If the run reports an error, the module marks the transfer failed
 * and returns to the function-switch page.
 */
using Module.Base.ViewModel.Module;
using Prism.Mvvm;
using Utilities.ThreadInvoke;
using Module.Base.ViewModel.Transmisstion;
using Project.Enums.Control;
using Prism.Regions;
using Module.Recover.Model;
using Module.Recover.ViewModel.Transmission;

namespace Module.Recover
{
    public class RecoverTransmissionViewModel : ModuleBase
    {
        private TransmissionBaseViewModel transmissionVM;
        public TransmissionBaseViewModel TransmissionVM
        {
            get { return transmissionVM; }
            set
            {
                SetProperty(ref transmissionVM, value);
            }
        }
        
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // The cast needs ModuleParameter to be a RecoverModuleParameter; any other type throws
            // InvalidCastException.
            var parameter = (RecoverModuleParameter)ModuleParameter;
            // A function type with no matching case leaves TransmissionVM unchanged; if it is
            // still null, the ?. below makes the background work do nothing.
            switch (parameter.FuntionType)
            {
                case Enums.FunctionType.WhatsApp:
                    TransmissionVM = new WhatsAppTransferViewModel(this.ModuleParameter);
                    break;
                case Enums.FunctionType.Quick:
                    TransmissionVM = new DeviceTransmissionViewModel(this.ModuleParameter);
                    break;
                case Enums.FunctionType.Deep:
                    TransmissionVM = new DeviceTransmissionViewModel(this.ModuleParameter);
                    break;
                case Enums.FunctionType.SDCard:
                    TransmissionVM = new SDCardTransmission(this.ModuleParameter);
                    break;
            }
            FunctionInvoke.InvokeByThread(
                 () => { TransmissionVM?.StartTransfer(); },
                 "RecoverModule_Transfer",
                 (errorEvent) =>
                 {
                     ModuleParameter.IsTransferSuccess = false;
                     RequestNavigate(nameof(NavigationName.Recover_SwitchFunction), NavigationName.Frame_NavigationStartMenu);
                 });
        }
    }
}
