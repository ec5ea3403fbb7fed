/*
 * Drives the page shown before an Android mover transfer, where the source and target devices are
 * picked. It reads the transfer type from the shared AndroidMoverParameter. On Next it records a
 * tracing event, stores both serial numbers in that parameter and opens the iOS or the Android
 * transfer page by type. Going back returns to the quality page.
 */
using Module.Base.ViewModel.CommonControl.Guide;
using Prism.Regions;
using Project.Enums.Control;
using System;
using Module.DeviceManager.Model;

namespace Module.DeviceManager.ViewModel.AndroidMover
{
    public class NotConnectViewModel : DoubleDeviceNotConnectViewModel
    {
        protected override string ButtonContentKey
        {
            get
            {
                return "Button_Migrate";
            }
        }

        protected override string TitleKey
        {
            get
            {
                return "DoubleConnect_Title";
            }
        }

        protected override Project.Enums.Control.EnumTransferType TransferType
        {
            get
            {
                return (ModuleParameter as AndroidMoverParameter).TransferType;
            }
        }

        protected override void OnNext()
        {
            // The count reported as Quality is the size of the target list, less one when the
            // source is not an iPhone; for example, three listed devices with a non-iPhone source
            // give 2.
            int count = TargetAllDevice.Count;
            if (!this.SourceSelectedDevice.IsiPhone)
            {
                count--;
            }
            string value = $"Source: {this.SourceSelectedDevice.Model}; Target: {this.TargetSelectedDevice.Model}; Quality: {count}";
            Core.Tracing.TracingUserAction.Instance.SubmitAction(Core.Tracing.Enum.EventCategory.Module_DataMovingFunction, Core.Tracing.Enum.EventAction.Android_Mover_DoubleConnect_OnClick, value, null, false);
            AndroidMoverParameter androidMoverParameter = base.ModuleParameter as AndroidMoverParameter;
            // The transfer page and the complete page read these serial numbers from the same
            // parameter object, so they are set before navigating.
            androidMoverParameter.SourceSerialNumber = base.SourceDeviceSerialNumber;
            androidMoverParameter.TargetSerialNumber = base.TargetDeviceSerialNumber;
            if (this.TransferType == EnumTransferType.IOS_TO_Android)
            {
                base.RequestNavigate("DataManager_SwitchFunction", NavigationName.Module_DM_Page_IOSTransfer);
            }
            else
            {
                base.RequestNavigate("DataManager_SwitchFunction", NavigationName.Module_DM_Page_AndroidTransfer);
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            base.ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            base.ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            base.ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            base.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
        }

        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            base.RequestNavigate("DataManager_SwitchFunction", NavigationName.Module_DM_QulityPage);
        }
    }
}
