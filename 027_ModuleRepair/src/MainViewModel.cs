/*
 * Hosts the repair module's navigation bar. When navigated to, it builds the shared
 * RepairModuleParameter that points back at itself. When loaded, it passes that parameter on and
 * shows the repair home page in the Repair_MainView region. Back and Home presses are forwarded to
 * the parameter, so the page currently shown decides what they do.
 */
using Module.Base;
using Module.Base.View.CommonControl;
using Module.Repair.Model;
using Project.Enums.Control;
using Core.Tracing.Enum;
using Core.Tracing;
using Prism.Regions;

namespace Module.Repair
{
    public class MainViewModel : Base.ViewModel.CommonControl.NavigationBarViewModel
    {
        protected override void OnCommandLoaded()
        {
            base.OnCommandLoaded();
            AddNavigateParameter(NavigationParameter.Param, ModuleParameter);
            RequestNavigate("Repair_MainView", NavigationName.RepairHome);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // A new parameter is created on each navigation here, so IsRetry and romPath from an
            // earlier session start over.
            ModuleParameter = new RepairModuleParameter()
            {
                NavigationBarVM = this,
                TrackingEventCategory = EventCategory.Tools_Repair,
            };
            ModuleParameter.Feature = "35-002";
            IsShowHomeButton = true;
            IsHomeButtonEnabled = true;
            IsShowBackButton = false;
            TitleKey = "ModuleEntry_Repair_Title";
        }

        protected override void OnCommandBack()
        {
            ModuleParameter.OnGoBackEvent();
        }

        protected override void OnCommandHome()
        {
            // Home only proceeds when the parameter's can-go-home event returns true.
            if (ModuleParameter.OnRequestCanGoHomeEvent())
            {
                base.OnCommandHome();
            }
        }
    }
}
