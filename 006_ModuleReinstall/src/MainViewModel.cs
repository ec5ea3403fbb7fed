/*
 * Hosts the reinstall module's navigation bar and owns the shared ReinstallModuleParameter that
 * the flow's pages read and write. Arrival builds the parameter and sets up the bar. Loading
 * passes the parameter on and opens the home page. Back and Home presses are forwarded to that
 * parameter.
 */
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.CommonControl;
using Module.Reinstall.Model;
using Project.Enums.Control;
using Core.Tracing.Enum;
using Prism.Regions;
using System.Windows.Media.Effects;

namespace Module.Reinstall
{
    public class MainViewModel : NavigationBarViewModel
    {
        protected override void OnCommandLoaded()
        {
            base.OnCommandLoaded();
            // Hands ModuleParameter to the home page through the navigation parameters.
            AddNavigateParameter(NavigationParameter.Param, ModuleParameter);
            RequestNavigate("Reinstall_MainView", NavigationName.Reinstall_HomeView);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ModuleParameter = new ReinstallModuleParameter
            {
                NavigationBarVM = this,
                TrackingEventCategory = EventCategory.Reinstall
            };

            ModuleParameter.Feature = "35-006";
            IsShowHomeButton = true;
            IsHomeButtonEnabled = true;
            IsShowBackButton = false;
            TitleKey = "ModuleEntry_Reinstall_Title";
        }

        protected override void OnCommandBack()
        {
            (ModuleParameter as NavigateParameterBase).OnGoBackEvent();
        }

        protected override void OnCommandHome()
        {
            // Goes home only when the parameter's handler allows it; otherwise the press is
            // ignored.
            if (ModuleParameter.OnRequestCanGoHomeEvent())
            {
                base.OnCommandHome();
            }
        }
    }
}
