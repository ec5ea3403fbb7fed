/*
 * Builds the start page of the Android mover flow, where the user picks a transfer direction. On
 * navigation it replaces the shared module parameter with a fresh AndroidMoverParameter, sets up
 * the navigation bar and enables the function buttons. A migrate command then checks Apple support
 * for iOS sources, stores the direction in that parameter and navigates to the device-scanning
 * page. Back requests are passed on to the parameter's own go-back handler.
 */
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.ViewModel.CommonControl;
using Module.DeviceManager.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Project.Enums.Control;
using ConfirmWindow = Project.Enums.Control.ConfirmWindow;
using Project.Events.FunctionButton;
using Service.Apple;
using System.Windows;
using System.Windows.Input;

namespace Module.DeviceManager.ViewModel.AndroidMover
{
    public class AndroidMoverHomeViewModel : NavigationBarViewModel
    {
        public ICommand MigrateCommand { get; set; }

        public AndroidMoverHomeViewModel()
        {
            MigrateCommand = new DelegateCommand<object>(OnMigrate);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Attaches the back handler to the parameter received through navigation, before that
            // parameter is replaced on the next statement.
            base.ModuleParameter.GoBackEvent = OnCommandBack;
            // Only NavigationBarVM is carried over to the new parameter, so any other state in the
            // previous parameter is not seen by the pages after this one.
            base.ModuleParameter = new AndroidMoverParameter
            {
                NavigationBarVM = base.ModuleParameter.NavigationBarVM
            };

            // On this entry page the back button is hidden and disabled, and home is shown and
            // enabled.
            base.ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            base.ModuleParameter.NavigationBarVM.IsBackButtonEnabled = false;
            base.ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            base.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;

            // Registers the new parameter as the navigation parameter so the scanning page
            // receives the same object that OnMigrate later fills in.
            AddNavigateParameter(NavigationParameter.Param, base.ModuleParameter);
            // Function buttons are enabled while this page is shown; OnMigrate publishes false
            // before it leaves the page.
            base.GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(true);
            TracingUserAction.Instance.SubmitAction(EventCategory.AndroidMover, EventAction.ShowAndroidMover, "1");
        }

        private void OnMigrate(object type)
        {
            // The command parameter must be a boxed EnumTransferType; any other type makes this
            // unboxing cast throw InvalidCastException.
            EnumTransferType transferType = (EnumTransferType)type;
            // Only iOS-to-Android moves are blocked when Apple connection is unsupported;
            // Android-to-Android moves always continue.
            if (transferType == EnumTransferType.IOS_TO_Android && !AppleConnection.IsSupportAppleConnection)
            {
                string notSupport = GetResourceValue("PromptWindow_NotSupportAppleDevice");
                // Shows a message with a single confirm button and stays on this page.
                OpenConfirmationWindow(notSupport, ConfirmWindow.ConfirmWindowButtonType.YesOnly);
                TracingUserAction.Instance.SubmitAction(EventCategory.AndroidMover, EventAction.AndroidMoverNotSupportAppleDevice, "1");
                return;
            }
            base.GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(false);
            ((AndroidMoverParameter)ModuleParameter).TransferType = transferType;
            RequestNavigate("DataManager_SwitchFunction", NavigationName.AndroidScaningDevice);
            ((AndroidMoverParameter)ModuleParameter).TracingTransferType = transferType == EnumTransferType.IOS_TO_Android ? "From: iOS to Android" : "From: Android to Android";
            TracingUserAction.Instance.SubmitAction(EventCategory.AndroidMover, EventAction.AndroidMoverMigrate, ((AndroidMoverParameter)ModuleParameter).TracingTransferType);
        }

        /// <summary>
        /// Back does not navigate by itself here; it calls the go-back handler of the current
        /// module parameter.
        /// </summary>
        protected override void OnCommandBack()
        {
            base.ModuleParameter.OnGoBackEvent();
        }
    }
}
