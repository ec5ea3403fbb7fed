/*
 * Entry page of the SIM-card-to-PC flow. Each visit resets tracking, the back button and the
 * shared SIM parameter. Next opens the connected or the not-connected page depending on whether
 * any Android device is present.
 */
using Core.Tracing.Enum;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.Extract.Model.SIM;
using Project.Events.FunctionButton;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Project.Enums.Control;
using Service.Android.Connection;

namespace Module.Extract.ViewModel.SIMCard
{
    public class SIMCardMainViewModel : GuideViewModelBase
    {
        public SIMCardMainViewModel()
        {
            this.CommandNext = new DelegateCommand(this.OnNext);
        }

        private void OnNext()
        {
            this.ModuleParameter.SubmitAction(EventAction.SimCard);
            // The check uses whether any device is connected right now, not which one; the
            // connected page reads the actual serial later.
            if (AndroidConnect.Instance.IsHasDevice)
            {
                RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.AndroidConnected);
            }
            else
            {
                this.ModuleParameter.IsHomeToUnConnectView = true;
                RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.AndroidNotConnect);
            }
        }

        /// <summary>
        /// A fresh SIMParameter is created on every visit, so DeviceNumber, IsBack and TransferData
        /// never carry over from an earlier run of the flow.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(true);
            base.OnNavigatedTo(navigationContext);
            this.ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            this.ModuleParameter.TrackingEventCategory = EventCategory.SIMCardToPCView;
            this.ModuleParameter.SubmitAction(EventAction.SimCardPageOpen);
            (this.ModuleParameter as Model.ExtractModuleParameter).sIMParameter = new SIMParameter();
        }

        public DelegateCommand CommandNext { get; set; }
    }
}
