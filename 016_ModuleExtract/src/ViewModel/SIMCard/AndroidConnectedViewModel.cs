/*
 * Shows whether the connected Android device has a SIM card inside and moves the SIM flow on to
 * the data page, or to the not-connected page when that device is unplugged. On navigation, InitUI
 * checks the SIM on a background task and stores the device serial in the shared SIM parameter.
 * OnDeviceDisconnect later compares unplugged devices against that stored serial.
 */
using Core.Tracing.Enum;
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.CommonControl.Guide;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Prism.Regions;
using Service.Android.Connection;
using System;
using Utilities.AppTool;
using Utilities.ThreadInvoke;

namespace Module.Extract.ViewModel.SIMCard
{
    public class AndroidConnectedViewModel : DeviceConnectedViewModel
    {
        public AndroidConnectedViewModel()
        {
        }

        public override void OnCommandNext()
        {
            (this.ModuleParameter as Model.ExtractModuleParameter).sIMParameter.IsBack = false;
            this.ModuleParameter.SubmitAction(EventAction.NextStep, TrackingLableType.SimCard, "Click");
            RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.SIMDataDisplayed);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            InitUI();
            this.ModuleParameter.SubmitAction(EventAction.AndroidConnectedPageOpen);
        }

        private void InitUI()
        {
            // The SIM check goes through adb and can block, so it runs on a task-factory thread.
            // The serial is stored first so disconnect events can be matched even while the check
            // is still running.
            FunctionInvoke.InvokeByTaskFactory(delegate
            {
                string devodeinfo = _currentDevice.SerialNumber;
                (this.ModuleParameter as Model.ExtractModuleParameter).sIMParameter.DeviceNumber = devodeinfo;
                bool findSimcard = Core.AndroidSupport.AdbTool.AdbHelper.IsHasSimcard(devodeinfo);
                // DeviceImg and DeviceInfo are bound to the view, so they are set back on the main
                // thread.
                FunctionInvoke.InvokeByMainThread(delegate
                {
                    if (findSimcard)
                    {
                        DeviceImg = GetImageSourceValue("IMG_AndroidConnect_Connected_SIMCard");
                    }
                    else
                    {
                        DeviceImg = GetImageSourceValue("IMG_AndroidConnect_Connected_NoSIM");
                        DeviceInfo = GetResourceValue("Extract_Sim_NoSim");
                    }
                });
            });
        }

        public override void OnDeviceDisconnect(AdbDevice device)
        {
            var deviceId = (this.ModuleParameter as Model.ExtractModuleParameter).sIMParameter.DeviceNumber;
            // Only the device whose serial was stored in InitUI leaves this page, matched
            // ordinally and ignoring case; unplugging any other device is ignored.
            if (device.SerialNumber.Equals(deviceId, StringComparison.OrdinalIgnoreCase))
            {
                RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.AndroidNotConnect);
            }
        }

        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.SIMCardMain);
        }
    }
}
