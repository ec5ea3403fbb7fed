/*
 * Handles the first SD card recovery screen, where the user chooses standard recovery of deleted
 * data or advanced recovery. Next creates a fresh SDCardRecoverParameter and attaches it to the
 * module parameter. It then routes on whether PartitionTool reports a drive, passing a
 * GuideParameter that names the next and back steps for the target view.
 */
using Module.Base.ViewModel.Module;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Control;
using Module.Base.Model.Parameter;
using Core.Tracing.Enum;
using Module.Recover.Enums;
using Module.Recover.Model;
using Module.Recover.Model.SDCard;

namespace Module.Recover.ViewModel.Analysis.SDCard
{
    public class SRMainViewModel : ModuleBase
    {
        #region Properties

        /// <summary>
        /// Defaults to true, so standard recovery of deleted data is preselected.
        /// </summary>
        private bool isRecoverFromDelete = true;

        public bool IsRecoverFromDelete
        {
            get { return isRecoverFromDelete; }
            set { SetProperty(ref isRecoverFromDelete, value); }
        }

        private DelegateCommand commandNext;
        public DelegateCommand CommandNext
        {
            get { return commandNext; }
            set { SetProperty(ref commandNext, value); }
        }
     

        #endregion

        public SRMainViewModel()
        {
            CommandNext = new DelegateCommand(OnCommandNext);
        }

        private void OnCommandNext()
        {
            // The tracking label follows the current choice: "Standard Recovery" when true,
            // "Advanced Recovery" otherwise.
            ModuleParameter.SubmitAction(EventAction.Click, TrackingLableType.FunctionButtonClick,
                new[] { "Click", IsRecoverFromDelete ? "Standard Recovery" : "Advanced Recovery" });

            // A new parameter is made on every click, so earlier disk and scanner choices are
            // discarded.
            SDCardRecoverParameter parameter = new SDCardRecoverParameter()
            {
                isScanDeletedData = IsRecoverFromDelete,
            };

            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;

            // The cast throws if the module parameter is not a RecoverModuleParameter. The SD card
            // parameter rides on it to the next views, which read it back in OnNavigatedTo.
            RecoverModuleParameter para = (RecoverModuleParameter)ModuleParameter;
            para.FuntionType = FunctionType.SDCard;
            para.SDCardParameter = parameter;
            AddNavigateParameter(NavigationParameter.RecoverModuleParameter, para);
            
            // go next
            if (PartitionScan.Utilities.PartitionTool.Instance.IsHasDriver)
            {
                // is connected to sd card
                GuideParameter pNext = new GuideParameter()
                {
                    NextRegionName = RegionNames.Recover_SwitchFunction,
                    NextViewName = NavigationName.SD_Card_RecoverView_Connected,
                    PreRegionName = RegionNames.Recover_SwitchFunction,
                    PreViewName = NavigationName.SD_Card_RecoverView
                };
                // With a drive present, the help view is shown first and the connected view is set
                // as the step after it.
                AddNavigateParameter(NavigationParameter.GuideParameter, pNext);
                RequestNavigate(RegionNames.Recover_SwitchFunction, NavigationName.SD_Card_RecoverView_NotConnectedHelp);
            }
            else
            {
                // not connected to sd card
                GuideParameter p1 = new GuideParameter()
                {
                    NextRegionName = RegionNames.Recover_SwitchFunction,
                    NextViewName = NavigationName.SD_Card_RecoverView_NotConnectedHelp,
                    PreRegionName = RegionNames.Recover_SwitchFunction,
                    PreViewName = NavigationName.SD_Card_RecoverView
                };

                // With no drive, the not-connected view is shown. Its Next points to the help
                // view, which SRNotConnectViewModel navigates to once a disk is added.
                AddNavigateParameter(NavigationParameter.GuideParameter, p1);
                RequestNavigate(RegionNames.Recover_SwitchFunction, NavigationName.SD_Card_RecoverView_NotConnected);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // As the first screen it hides the back button and publishes true to enable the
            // function buttons.
            ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            GetEvent<Project.Events.FunctionButton.FunctionButtonEnabledChanged<bool>>().Publish(true);

            ModuleParameter.SubmitAction(EventAction.View);
        }

        public override void OnGoBackEvent()
        {
            // Back leaves the module for the home view in the shell's main region.
            RequestNavigate(RegionNames.Shell_MainView, NavigationName.Home);
            base.OnGoBackEvent();
        }

        
    }
}
