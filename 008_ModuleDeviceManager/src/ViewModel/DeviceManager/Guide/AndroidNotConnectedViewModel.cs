/*
 * Guide page shown while no Android phone is attached to the device manager. When a device
 * connects, its serial and name are written into the shared DeviceManagerModuleParameter and every
 * category's item count is reset to zero. The page then moves to device selection. Back always
 * returns to the home page.
 */
using Module.Base.Model.DataDisplayed;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.DeviceManager.Model;
using Prism.Regions;
using Project.AndroidData.Connect;

namespace Module.DeviceManager.ViewModel.DeviceManager.Guide
{
    internal class AndroidNotConnectedViewModel : DeviceNotConnectedViewModel
    {
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            base.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            base.ModuleParameter.NavigationBarVM.IsShowBackButton = true;
        }

        public override void OnDeviceConnected(AdbDevice device)
        {
            DeviceManagerModuleParameter parameter = (DeviceManagerModuleParameter)base.ModuleParameter;
            parameter.DeviceNumber = device.SerialNumber;
            parameter.DeviceName = device.DeviceInfo.deviceName;
            // Items are handled as dynamic, so ItemCount is bound at run time, and each child must
            // expose a settable ItemCount or the assignment throws.
            foreach (dynamic dataItem in parameter.SelectedCategory.Child)
            {
                dataItem.ItemCount = 0;
            }
            // Goes to device selection rather than straight to the data page, even when this is
            // the only connected device.
            base.RequestNavigate("DataManager_SwitchFunction", Project.Enums.Control.NavigationName.Datamanger_SelectDevice);
        }

        /// <summary>
        /// Navigates home directly without calling the base back handler.
        /// </summary>
        public override void OnGoBackEvent()
        {
            base.RequestNavigate("DataManager_SwitchFunction", Project.Enums.Control.NavigationName.HomePage);
        }
    }
}
