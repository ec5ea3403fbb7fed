using Module.Base.ViewModel.CommonControl.Guide;
using Module.Clean.Model;
using Project.AndroidData.Connect;
using Project.Enums.Control;

namespace Module.Clean.ViewModel
{
    /// <summary>
    /// Waits for a phone; once one is connected the flow goes on to the connected page.
    /// </summary>
    public class NotConnectViewModel : DeviceNotConnectedViewModel
    {
        public override void OnDeviceConnected(AdbDevice device)
        {
            (ModuleParameter as CleanModuleParameter).SerialNumber = device.SerialNumber;
            (ModuleParameter as CleanModuleParameter).DeviceName = device.DeviceInfo?.deviceName;
            RequestNavigate("Clean_MainView", NavigationName.Clean_Connected);
        }

        public override void OnGoBackEvent()
        {
            RequestNavigate("Clean_MainView", NavigationName.Clean_Home);
        }
    }
}
