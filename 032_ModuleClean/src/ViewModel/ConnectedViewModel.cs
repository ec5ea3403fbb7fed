/*
 * Connected-device page of the clean module. It shows the phone image and logs that the page
 * appeared. On Next it stores the chosen device's serial number and name in the shared parameter,
 * where the cleaning page uses them to match disconnects and to commit the device, and then opens
 * the data display page. A disconnect and the back event both return to home.
 */
using Module.Base.ViewModel.Module;
using Module.Base.ViewModel.Transmisstion;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Project.Enums.Control;
using Service.Android.Clean;
using Utilities.AppTool;
using Utilities.ThreadInvoke;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.Clean.Model;
using Project.AndroidData.Connect;
using Core.Tracing.Enum;
using Module.Base.Model.Parameter;

namespace Module.Clean.ViewModel
{
    public class ConnectedViewModel : DeviceConnectedViewModel
	{
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
			base.OnNavigatedTo(navigationContext);
            DeviceImg = GetImageSourceValue("IMG_AndroidConnect_Connected_Phone");
			ModuleParameter.SubmitAction(EventAction.HOME_PAGE_ELEMENT_APPEAR);
		}

		/// <summary>
		/// The serial number and name are stored before navigating, so the next pages read this
		/// device.
		/// </summary>
		public override void OnCommandNext()
		{
			(ModuleParameter as CleanModuleParameter).SerialNumber = _currentDevice.SerialNumber;
			(ModuleParameter as CleanModuleParameter).DeviceName = _currentDevice.DeviceInfo.deviceName ;

			RequestNavigate("Clean_MainView", NavigationName.Clean_DataDisplay);
			ModuleParameter.SubmitAction(EventAction.HOME_PAGE_ELEMENT_CLICK, TrackingLableType.ELEMENT_CLICK_COUNT, "Click");
		}

		public override void OnDeviceDisconnect(AdbDevice device)
		{
			// A disconnect follows the same route as back and returns to the home page.
			OnGoBackEvent();
		}

		public override void OnGoBackEvent()
		{
			RequestNavigate("Clean_MainView", NavigationName.Clean_Home);
		}
	}
}
