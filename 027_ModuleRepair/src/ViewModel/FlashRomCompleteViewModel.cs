/*
 * Shows the result page after a ROM flash. It picks the title, tip, button text and animation from
 * the IsTransferSuccess flag on the shared module parameter, which the flashing page sets before
 * it navigates here. The left button goes back to the repair home page. Each share command runs
 * the base sharing step and then submits a tracking event.
 */
namespace Module.Repair.ViewModel
{
    using Base.Model.Parameter;
    using Base.View.Animation;
    using Base.ViewModel.Complete;
    using Core.Tracing.Enum;
    using Project.Enums.Control;
    using Project.Enums.Data;

    public class FlashRomCompleteViewModel : CompletedBaseViewModel
    {
        public override void OnCommandLeftButton()
        {
            // The left button returns to RepairHome in the same region whether the flash succeeded
            // or failed.
            base.RequestNavigate("Repair_MainView", NavigationName.RepairHome);
        }

        public override void OnCommandRightButton()
        {
        }

        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            this.InitUI();
        }

        private void InitUI()
        {
            // FlashRomViewmodel sets this flag before navigating here. A disconnect in the middle
            // of the flash, or a completion below 98 percent, therefore lands on the failure
            // texts.
            if (base.ModuleParameter.IsTransferSuccess)
            {
                base.CompleteTitle = base.GetResourceValue("Pepair_Flash_Rom_Complete_Title");
                base.CompleteTip = base.GetResourceValue("Pepair_Flash_Rom_Complete_Tip");
                base.YesConnect = base.GetResourceValue("Pepair_Flash_Rom_Complete_Done");
            }
            else
            {
                base.CompleteTitle = base.GetResourceValue("Pepair_Flash_Rom_Failed_Title");
                base.CompleteTip = base.GetResourceValue("Pepair_Flash_Rom_Failed_Tip");
                base.YesConnect = base.GetResourceValue("Pepair_Flash_Rom_Failed_Restart");
            }
            // The flash page disables the Home button while the transfer runs, so this page turns
            // it back on.
            base.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            base.ShowNoContent = false;
            if (base.ModuleParameter.IsTransferSuccess)
            {
                base.CompleteAnimation = new AnimationFinishedSuccessView();
            }
            else
            {
                base.CompleteAnimation = new AnimationFinishedFailedView();
                // Only the failure case adds a dialog parameter, and it carries the failed
                // feedback window type.
                base.AddDialogWindowParameter(DialogWindowParameter.AADW_IsFacebookFailed, FeedBackWindowType.FBWT_Failed);
            }
        }

        protected override void OnCommandFacebookShare()
        {
            base.OnCommandFacebookShare();
            // Both share commands send the label "Fix OS" and differ only in their event action.
            base.ModuleParameter.SubmitAction(EventCategory.EC_Module_Operation, EventAction.EA_Repair_CompleteShare1, TrackingLableType.Type, new object[] { "Fix OS" });
        }

        protected override void OnCommandTwitterShare()
        {
            base.OnCommandTwitterShare();
            base.ModuleParameter.SubmitAction(EventCategory.EC_Module_Operation, EventAction.EA_Repair_CompleteShare2, TrackingLableType.Type, new object[] { "Fix OS" });
        }
    }
}
