/*
 * View model for the firmware-download (flash) guide. It shows a step guide in a region chosen
 * from the next destination, and on OK it checks that the device is in flash mode before moving
 * on. OnNavigatedTo picks FlashContent and logs a tracking event, both based on
 * GuideParameter.NextRegionName. The loaded and guide-change commands then navigate the step view
 * into that region through GoToGuideStep. OK logs a click and then either shows a not-connected
 * confirmation or navigates to the next region and view, while going back returns to the previous
 * ones.
 */
using System;
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.Model.Parameter;
using Project.Enums.Control.ConfirmWindow;
using Module.Base.Enums;
using Module.Base.ViewModel.Module;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Control;
using Service.Android;
using Service.Android.Connection;
using Utilities;
using Module.Base.Enums;
using Module.Base.Model.Other.EntityModel;
using Project.AndroidData.Connect;

namespace Module.Base.ViewModel.CommonControl.Guide
{
    public class FlashGuideViewModel : GuideViewModelBase
    {
        public DelegateCommand CommandOk { get; }

        public DelegateCommand CommandCancel { get; }
        public DelegateCommand CommandLoaded { get; }
        public DelegateCommand<string> GuideChangeCommand { get; }

        public DelegateCommand CommandHelp { get; set; }

        /// <summary>
        /// Holds the layout last passed to GoToGuideStep. The load command replays it, so a reload
        /// keeps the user's last choice.
        /// </summary>
        private OperateEnum _operateEnum;

        private string _flashContent;

        public string FlashContent
        {
            get { return _flashContent; }
            set { SetProperty(ref _flashContent, value); }
        }

        /// <summary>
        /// Holds the result of the flash-mode check. It is cleared on each navigation to this view
        /// and queried again at each OK click.
        /// </summary>
        private bool IsEnterFlash;

        public FlashGuideViewModel()
        {
            CommandOk = new DelegateCommand(OnCommandOk);
            CommandCancel = new DelegateCommand(OnCommandCancel);
            CommandLoaded = new DelegateCommand(OnCommandLoaded);
            GuideChangeCommand = new DelegateCommand<string>(OnGuideChange);
            CommandHelp = new DelegateCommand(OnCommandHelp);
        }
        
        private void OnCommandHelp()
        {
            OpenSupportDialogWindow();
        }

        private void OnGuideChange(string obj)
        {
            // Only the two listed strings act. Any other value, including null, leaves the current
            // guide unchanged.
            switch (obj)
            {
                case "WithoutHomeButton":
                    GoToGuideStep(OperateEnum.Samsung_Without_Home);
                    break;
                case "WithHomeButton":
                    GoToGuideStep(OperateEnum.Samsung_With_Home);
                    break;
            }
        }

        protected void OnCommandLoaded()
        {
            GoToGuideStep(_operateEnum);
        }

        private void GoToGuideStep(OperateEnum operateEnum)
        {
            _operateEnum = operateEnum;
            // Unlike the recovery guide, this parameter sets no brand.
            var stepGuideParameter = new StepGuideParameter()
            {
                GuideEnum = GuideEnum.Download,
                OperateEnum = operateEnum,
                PreNavigationName = GuideParameter.PreViewName,
                PreRegionName = GuideParameter.PreRegionName
            };
            // The extract flag comes only from the previous region name. For example,
            // PreRegionName "Extract_SwitchFunction" gives true and "Repair_MainView" gives false.
            if (GuideParameter.PreRegionName == "Extract_SwitchFunction")
            {
                stepGuideParameter.IsExtractModule = true;
            }
            else
            {
                stepGuideParameter.IsExtractModule = false;
            }
            AddNavigateParameter(NavigationParameter.GuideParameter, stepGuideParameter);
            // FlashContent is chosen in OnNavigatedTo and names the region that receives the step
            // view.
            RequestNavigate(FlashContent, NavigationName.GuideStepView);

        }

        private void OnCommandOk()
        {
            // The query runs at click time, so the flag reflects the device as it is now, not when
            // the view opened.
            IsEnterFlash = AndroidConnect.Instance.IsFlashMode();
            // The tracking label depends on the next region. Reinstall logs "Reinstall", repair
            // logs only the click, and any other target logs the selected category string.
            if (GuideParameter.NextRegionName == "Reinstall_MainView")
            {
                ModuleParameter.SubmitAction(EventAction.NavigateToFlashView, TrackingLableType.ByWay, new object[] { "Click", "Reinstall" });
            }
            else if (GuideParameter.NextRegionName == "Repair_MainView")
            {
                ModuleParameter.SubmitAction(EventAction.NavigateToFlashView, TrackingLableType.By, new object[] { "Click" });
            }
            else
            {
                ModuleParameter.SubmitAction(EventAction.NavigateToFlashView, TrackingLableType.ByType, new object[] { "Click", GuideParameter.SelectedCategoryString });
            }
            if (!IsEnterFlash)
            {
                //点击确认判断是否进入了Flash的下载界面
                OpenConfirmationWindow(GetResourceValue("Repair_Flash_Downloading_NotConnect_Tip"));
            }
            else
            {
                // Reached only when the device is in flash mode. Otherwise the user stays on this
                // guide with the tip dialog.
                RequestNavigate(GuideParameter.NextRegionName, GuideParameter.NextViewName);
            }
        }
        private void OnCommandCancel()
        {
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            IsEnterFlash = false;
            // Uses the same three-way split on NextRegionName as the OK command, so the region
            // name and the tracking label match the destination.
            if (GuideParameter.NextRegionName == "Reinstall_MainView")
            {
                FlashContent = "Guide_Flash_Content_Reinstall";
                ModuleParameter.SubmitAction(EventAction.TO_DownloadFirmwareGuideView, TrackingLableType.Way, new object[] { "Reinstall" });
            }
            else if (GuideParameter.NextRegionName == "Repair_MainView")
            {
                FlashContent = "Guide_Flash_Content_Repair";
                ModuleParameter.SubmitAction(EventAction.TO_DownloadFirmwareGuideView);
            }
            else
            {
                FlashContent = "Guide_Flash_Content_Download";
                ModuleParameter.SubmitAction(EventAction.TO_DownloadFirmwareGuideView, TrackingLableType.Type, new object[] { GuideParameter.SelectedCategoryString });
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
        }

        public override void OnGoBackEvent()
        {
            // Navigates back to the stored previous region and view before the base back handling
            // runs.
            RequestNavigate(GuideParameter.PreRegionName, GuideParameter.PreViewName);
            base.OnGoBackEvent();
        }
    }
}
