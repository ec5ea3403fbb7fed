/*
 * Plugs the repair flow into the shared recovery-mode guide by supplying its content key, its next
 * page and a page-enter tracking event.
 */
using Module.Base.Utilities;
using Module.Base.ViewModel.CommonControl.Guide;
using Prism.Regions;
using Project.Enums.Control;


namespace Module.Repair.ViewModel.Guide
{
    public class RecoveryGuideViewModel : EnterRecoveryViewModel
    {
        /// <summary>
        /// operateEnum is ignored; every Next goes to the brand selection page in the repair
        /// region.
        /// </summary>
        public override void NextPage(Module.Base.Enums.OperateEnum operateEnum)
        {
            RequestNavigate("Repair_MainView", NavigationName.RepairSystemBrand);
        }
        public override string SetRecoveryGuideStep()
        {
            return "Repair_Recovery_Content";
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.Page_Enter);
        }
    }
}
