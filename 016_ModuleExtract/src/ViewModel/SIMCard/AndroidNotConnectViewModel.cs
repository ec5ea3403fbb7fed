/*
 * Waits on the SIM flow's not-connected page until an Android device connects, then records its
 * serial and opens the connected page; Back returns to the SIM main page.
 */
using Module.Base.Enums;
using Module.Base.ViewModel.CommonControl.Guide;
using Prism.Regions;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Service.Android.Connection;

namespace Module.Extract.ViewModel.SIMCard
{
    public class AndroidNotConnectViewModel : DeviceNotConnectedViewModel
    {
        public AndroidNotConnectViewModel()
        {
            this.ShowSIMCard = true;
        }

        /// <summary>
        /// The serial is stored before navigating so the connected page and later pages can match
        /// disconnect events against this device.
        /// </summary>
        public override void OnDeviceConnected(AdbDevice device)
        {
            (this.ModuleParameter as Model.ExtractModuleParameter).sIMParameter.DeviceNumber = device.SerialNumber;
            RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.AndroidConnected);
        }

        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.SIMCardMain);
        }
    }
}
