/*
 * Waits on the device-not-connected page and resumes the reinstall flow once a device attaches. A
 * Samsung device moves the flow to ROM selection. Any other device gets an error dialog.
 */
using Module.Base.ViewModel.CommonControl.Guide;
using Module.Reinstall.Model;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Service.Android.Connection;
using Utilities.Extensions;

namespace Module.Reinstall.ViewModel
{
    public class AndroidNotConnectViewModel : DeviceNotConnectedViewModel
    {
        public override void OnDeviceConnected(AdbDevice device)
        {
            // Reads the Samsung device from AndroidConnect and copies its serial number and device
            // name into the shared parameter, where the completion page reports them.
            if (AndroidConnect.Instance.IsHasSamsungDevice)
            {
                (ModuleParameter as ReinstallModuleParameter).adbDevice = AndroidConnect.Instance.GetSamsungDevice;
                (ModuleParameter as ReinstallModuleParameter).SerialNumber = (ModuleParameter as ReinstallModuleParameter).adbDevice.SerialNumber;
                (ModuleParameter as ReinstallModuleParameter).DeviceName = (ModuleParameter as ReinstallModuleParameter).adbDevice.DeviceInfo.deviceName;
                RequestNavigate("Reinstall_MainView", NavigationName.Reinstall_RomManagerView);
            }
            else
            {
                // The dialog only offers Close, so the user stays on this page and can plug in
                // another device.
                OpenConfirmationWindow(GetResourceValue("Bypass_Error_Message_Device"), ConfirmWindowButtonType.Close, "", "", "");
            }
        }

        /// <summary>
        /// Runs the base go-back handling, then steps back.
        /// </summary>
        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            OnBack("");
        }
    }
}
