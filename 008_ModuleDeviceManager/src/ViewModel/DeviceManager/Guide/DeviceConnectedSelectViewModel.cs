/*
 * Guide page that shows a connected Android phone and lets the user continue with it. On
 * navigation it sets the connected-phone image and enables the back button. Next stores the
 * current device serial in the shared DeviceManagerModuleParameter and moves to the wait-to-select
 * page. A disconnect leaves the page only when no devices remain, and back goes to the home page
 * after the base handling.
 */
using Module.Base.Model.DataDisplayed;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.DeviceManager.Model;
using Prism.Regions;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using System.Windows;

namespace Module.DeviceManager.ViewModel.DeviceManager.Guide
{
    public class DeviceConnectedSelectViewModel : DeviceConnectedViewModel
    {
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            base.DeviceImg = base.GetImageSourceValue("IMG_AndroidConnect_Connected_Phone");
            base.ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            base.ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
        }

        public override void OnCommandNext()
        {
            DeviceManagerModuleParameter parameter = base.ModuleParameter as DeviceManagerModuleParameter;
            // The next page identifies the device by this stored serial.
            parameter.DeviceNumber = _currentDevice.SerialNumber;
            base.RequestNavigate("DataManager_SwitchFunction", NavigationName.Datamanger_Wait5sToSelect);
        }

        public override void OnGoBackEvent()
        {
            // Runs the base back handling first, then overrides the destination with the home
            // page.
            base.OnGoBackEvent();
            base.RequestNavigate("DataManager_SwitchFunction", NavigationName.HomePage);
        }

        public override void OnDeviceDisconnect(AdbDevice device)
        {
            // As long as at least one device is still attached the page stays put; only an empty
            // device list sends the user to connection preparation.
            if (base.Alldevice.Count == 0)
            {
                base.RequestNavigate("DataManager_SwitchFunction", NavigationName.PrepareConnection);
            }
        }
    }
}
