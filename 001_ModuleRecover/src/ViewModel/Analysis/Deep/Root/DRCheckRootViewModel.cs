/*
 * Checks on a worker thread whether the selected device is rooted, and routes the flow by the
 * result. OnNavigatedTo turns off the function, Home and Back buttons while the check runs.
 * CheckDeviceIsRoot clears IsRootedFailed and runs CheckIsRoot on the DeviceNumber stored by the
 * connected page. On success it records IsRooted and goes to BackUpRecord_DC; otherwise
 * GoToNotRootView picks DR_DoRooted or USBConnect, depending on whether the device is still
 * available.
 */
using Module.Base.Model.Parameter;
using Module.Base.Properties;
using Module.Recover.Model;
using Prism.Regions;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Project.Events;
using Project.Events.FunctionButton;
using System;
using Action = System.Action;

namespace Module.Recover.ViewModel.Analysis.Deep.Root
{
    class DRCheckRootViewModel : DRRootProcessViewModelBase
    {
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            this.GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(false);
            base.OnNavigatedTo(navigationContext);

            base.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = false;
            base.ModuleParameter.NavigationBarVM.IsBackButtonEnabled = false;

            base.ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            base.ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            
            CheckDeviceIsRoot();
        }

        private void CheckDeviceIsRoot()
        {
            this._recoverModuleParameter.DeviceRecoverParameter.IsRootedFailed = false;
            // Snapshot of ModulePageGuide taken before the worker starts. If the value has changed
            // by the time the check finishes, both the result and any error are ignored, so no
            // navigation comes from an outdated run.
            string guide = base.ModulePageGuide;
            Utilities.ThreadInvoke.FunctionInvoke.InvokeByThread(() =>
            {
                bool result = Service.Android.Device.AndroidDeviceTool.Instance.CheckIsRoot(_recoverModuleParameter.DeviceRecoverParameter.DeviceNumber);
                if(!guide.Equals(base.ModulePageGuide))
                {
                    return;
                }
                if (result)
                {
                    this._recoverModuleParameter.DeviceRecoverParameter.TrackingFrom = "Rooted";
                    this._recoverModuleParameter.DeviceRecoverParameter.IsRooted = true;
                    base.RequestNavigate("Recover_SwitchFunction", NavigationName.BackUpRecord_DC);
                }
                else
                {
                    this._recoverModuleParameter.DeviceRecoverParameter.IsRooted = false;
                    GoToNotRootView();
                }
            }, "CheckRoot", (string error) =>
            {
                if(guide.Equals(base.ModulePageGuide))
                {
                    GoToNotRootView();
                }
            });
        }

        private void GoToNotRootView()
        {
            //当设备在线才跳转root指引弹窗页
            if (Service.Android.Device.AndroidDeviceTool.Instance.IsDeviceAvailable(this._recoverModuleParameter.DeviceRecoverParameter.DeviceNumber))
            {
                base.RequestNavigate("Recover_SwitchFunction", NavigationName.DR_DoRooted);
            }
            else
            {
                base.RequestNavigate("Recover_SwitchFunction", NavigationName.USBConnect);
            }
        }
    }
}
