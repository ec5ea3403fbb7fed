/*
 * Starting page of the reinstall flow. Arrival resets the loading state, re-enables the device
 * connection handling that the flashing page turned off, and logs entry. Next routes by what is
 * plugged in. A Samsung device goes to ROM selection. A non-Samsung device gets an error dialog.
 * With no device, the not-connected page opens.
 */
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel.Module;
using Module.Reinstall.Model;
using Core.Tracing.Enum;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Prism.Commands;
using Prism.Regions;
using Service.Android.Connection;
using Utilities.Config;
using Prism.Mvvm;
using Core.AndroidConnect.New;

namespace Module.Reinstall.ViewModel
{
    public class ReinstallHomeViewModel : ModuleBase
    {
        private bool _isQuited = false;

        public DelegateCommand CommandNext { get; private set; }

        public ReinstallHomeViewModel()
        {
            CommandNext = new DelegateCommand(OnCommandNext);
        }

        void OnCommandNext()
        {
            OnNext();
        }

        private void OnNext()
        {
            // Next is ignored while loading, so repeated clicks start nothing.
            if (IsLoading)
            {
                return;
            }

            ModuleParameter.SubmitAction(EventAction.ClickNext, TrackingLableType.By, "Click" as object);
            if (AndroidConnect.Instance.IsHasSamsungDevice)
            {
                //热插拔检测
                if (!CheckIsConnectedSignleAdbDevice())
                {
                    return;
                }
                (ModuleParameter as ReinstallModuleParameter).deviceInfo = null;
                (ModuleParameter as ReinstallModuleParameter).adbDevice = AndroidConnect.Instance.GetSamsungDevice;
                (ModuleParameter as ReinstallModuleParameter).SerialNumber = (ModuleParameter as ReinstallModuleParameter).adbDevice.SerialNumber;
                (ModuleParameter as ReinstallModuleParameter).DeviceName = (ModuleParameter as ReinstallModuleParameter).adbDevice.DeviceInfo.deviceName;
                RequestNavigate("Reinstall_MainView", NavigationName.Reinstall_RomManagerView);
            }
            else if (AndroidConnect.Instance.IsHasNotSamsungDevice)
            {
                OpenConfirmationWindow(GetResourceValue("Bypass_Error_Message_Device"), ConfirmWindowButtonType.Close, "", "", "");
            }
            else
            {
                // The flag is raised on the parameter before the not-connected page opens.
                ModuleParameter.IsHomeToUnConnectView = true;
                RequestNavigate("Reinstall_MainView", NavigationName.Reinstall_AndroidNotConnectView);
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            _isQuited = false;
            base.OnNavigatedTo(navigationContext);
            // Undoes the flashing page's settings: adb handling and device connection are switched
            // back on, and Samsung driver status checking is enabled.
            AndroidConnect.Instance.ChangeCheckSamsungDriverStatus(true);
            IsLoading = false;
            ConfigTool.Instance.IsHandleAdbConnect = true;
            DeviceConnection.Instance.ChangeConnectionEnabled(true);
            // Back stays hidden on this first page, and Home is enabled again.
            ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            ModuleParameter.SubmitAction(EventAction.ProcessEnter);
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            _isQuited = true;
            base.OnNavigatedFrom(navigationContext);
        }

        /// <summary>
        /// Bound loading flag; SetProperty raises the change notification only when the value
        /// differs.
        /// </summary>
        public bool IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }
        private bool isLoading = false;
    }
}
