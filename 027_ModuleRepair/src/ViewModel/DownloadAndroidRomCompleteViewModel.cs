/*
 * Shows the result page after a Samsung ROM download. Its wording and its left button depend on
 * ModuleParameter.IsTransferSuccess, which the download page sets. On success, the left button
 * records a click and stores guide parameters that name the flash page as the next step. For a
 * registered user it then opens the flash guide. On failure, the left button flips IsRetry, which
 * changes how the next download requests the ROM, and goes back. A failure also queues the repair
 * feedback dialog.
 */
using Core.Connection;
using Core.Connection.Android;
using Google.Protobuf;
using Module.Base;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.View.CommonControl;
using Module.Base.ViewModel.CommonControl;
using Module.Base.ViewModel.Complete;
using Module.Repair.View;
using Module.Repair.ViewModel.Guide;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Project.Enums.Data;
using Prism.Modularity;
using Prism.Regions;
using Project.Enums.Control.ConfirmWindow;
using Core.Tracing.Enum;
using Module.Repair.Model;

namespace Module.Repair.ViewModel
{
    public class DownloadAndroidRomCompleteViewModel : CompletedBaseViewModel
    {
        public override void OnCommandLeftButton()
        {
            if (!ModuleParameter.IsTransferSuccess)
            {
                RepairModuleParameter repairModuleParameter = (RepairModuleParameter)ModuleParameter;
                // Toggling means repeated failures alternate between the full RomInfo request and
                // the PDA-only request. For example, the first failure sets IsRetry to true and a
                // second failure sets it back to false.
                repairModuleParameter.IsRetry = !repairModuleParameter.IsRetry;
                OnBack();
                return;
            }

            // Records this page as the previous step and the flash ROM page as the next step, both
            // in the Repair_MainView region.
            GuideParameter guideParameter = new GuideParameter()
            {
                PreRegionName = "Repair_MainView",
                PreViewName = NavigationName.RepairDownloadAndroidRomComplete,
                NextRegionName = "Repair_MainView",
                NextViewName = NavigationName.RepairFlashAndroidRom
            };
            AddNavigateParameter(NavigationParameter.GuideParameter, guideParameter);
            ModuleParameter.SubmitAction(EventAction.Click, TrackingLableType.Click, "Click");
            // An unregistered user stops here (the activation window opens).
            if (!CheckIsRegisted(PageType.Fix_Feature))
            {
                return;
            }
            RequestNavigate("Repair_MainView", NavigationName.FlashGuideView);
        }

        /// <summary>
        /// The right button does nothing on this page.
        /// </summary>
        public override void OnCommandRightButton()
        {

        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            InitUI();
        }

        private void InitUI()
        {
            if (ModuleParameter.IsTransferSuccess)
            {
                CompleteTitle = GetResourceValue("Pepair_Download_Rom_Complete_Title");
                CompleteTip = GetResourceValue("Pepair_Download_Rom_Complete_Tip");
                YesConnect = GetResourceValue("Pepair_Download_Rom_Complete_StartRepair");
            }
            else
            {
                CompleteTitle = GetResourceValue("Repair_Download_Rom_Failed_Title");
                CompleteTip = GetResourceValue("Repair_Download_Rom_Failed_Tip");
                YesConnect = GetResourceValue("Button_Retry");
            }

            ShowNoContent = false;
            CompleteAnimation = new Base.View.Animation.AnimationDownloadFirmwareCompleteView();
            // Back is shown and enabled again here, because the download page hides it while the
            // download runs.
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;

            if (!ModuleParameter.IsTransferSuccess)
            {
                AddDialogWindowParameter(DialogWindowParameter.SearchButtonFeedBackViewModel,
                    FeedBackWindowType.RepairDetect);
            }
        }

        public override void OnGoBackEvent()
        {
            // Back from this page returns to the repair home page, not to the download page.
            RequestNavigate("Repair_MainView", NavigationName.RepairHome);
        }
    }
}
