/*
 * Guide step shown when no removable disk is attached. It offers a help link and, while active,
 * listens for disk additions. When a disk is added, it rewrites the guide parameter so the
 * connected view becomes the next step, then navigates.
 */
using Module.Base.ViewModel.CommonControl.Guide;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Control;
using Utilities.TWeb;

namespace Module.Recover.ViewModel.Analysis.SDCard.Guid
{
    public class SRNotConnectViewModel : GuideViewModelBase
    {
        #region Properties

        public DelegateCommand CommandHelp { get; }

        #endregion

        #region C'tor
        public SRNotConnectViewModel()
        {
            CommandHelp = new DelegateCommand(OnCommandHelp);
        }

        #endregion

        #region Events

        private void OnCommandHelp()
        {
            // The help page address comes from the resource key, not from code.
            WebTool.OpenWebPage(GetResourceValue("UR_WhatsIsSDCard"));
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Removes the handler added in OnNavigatedTo so disk events stop reaching this view
            // model.
            PartitionScan.Utilities.PartitionTool.Instance.AvailableDiskChanged -= Instance_AvailableDiskChanged;
            base.OnNavigatedFrom(navigationContext);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            PartitionScan.Utilities.PartitionTool.Instance.AvailableDiskChanged += Instance_AvailableDiskChanged;

            base.OnNavigatedTo(navigationContext);
        }

        void Instance_AvailableDiskChanged(PartitionScan.Model.RemovableDisk obj)
        {
            // connected
            if (obj.ChangeType == PartitionScan.Model.DiskStatusType.ADD)
            {
                // go to connected
                string preRegionName = GuideParameter.NextRegionName;
                // The caller's Next target is captured before it is overwritten. Navigation goes
                // where the caller asked (for example the help view set by SRMainViewModel), while
                // the connected view is left as the step after it.
                NavigationName preNavigationName = GuideParameter.NextViewName;

                GuideParameter.NextRegionName = RegionNames.Recover_SwitchFunction;
                GuideParameter.NextViewName = NavigationName.SD_Card_RecoverView_Connected;
                GuideParameter.PreRegionName = RegionNames.Recover_SwitchFunction;
                GuideParameter.PreViewName = NavigationName.SD_Card_RecoverView;
                // Like the connected page, navigation is sent to the main thread.
                Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() => RequestNavigate(preRegionName, preNavigationName));
            }
        }

        public override void OnGoBackEvent()
        {
            // Back uses the PreViewName stored in the guide parameter.
            RequestNavigate(GuideParameter.NextRegionName, GuideParameter.PreViewName);
            base.OnGoBackEvent();
        }

        #endregion
    }
}
