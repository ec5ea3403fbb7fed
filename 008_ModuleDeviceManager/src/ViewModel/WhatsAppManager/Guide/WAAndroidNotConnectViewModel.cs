/*
 * Shown while no Android device is connected in the WhatsApp flow. Any connection moves on to the
 * connected page, and Back returns to the transfer start page for a partial transfer (IsPart) or
 * to the backup start page otherwise.
 */
namespace Module.DeviceManager.ViewModel.WhatsAppManager.Guide
{
    using Core.Tracing;
    using Core.Tracing.Enum;
    using Module.Base.ViewModel.CommonControl.Guide;
    using Module.DeviceManager.Model;
    using Prism.Regions;
    using Project.AndroidData.Connect;
    using Project.Enums.Control;

    public class WAAndroidNotConnectViewModel : DeviceNotConnectedViewModel
    {
        /// <summary>
        /// 入口参数
        /// </summary>
        private WhatsAppManagerParameter Parameter;
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            //入口参数
            Parameter = (WhatsAppManagerParameter)base.ModuleParameter;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
        }

        /// <summary>
        /// Any connected device triggers the move; the device itself is not checked.
        /// </summary>
        public override void OnDeviceConnected(AdbDevice device)
        {
            RequestNavigate(NavigationNames.DataManager_SwitchFunction, NavigationName.Whatsapp_Backup_Connect_Android);
        }

        public override void OnGoBackEvent()
        {
            // Parameter is assigned in OnNavigatedTo, which has to run before Back is handled
            // here.
            if (Parameter.IsPart)
            {
                RequestNavigate(NavigationNames.DataManager_SwitchFunction, NavigationName.Whatsapp_Transfer_Start);
            }
            else
            {
                RequestNavigate(NavigationNames.DataManager_SwitchFunction, NavigationName.Whatsapp_Backup_Start);
            }
            
        }
    }
}
