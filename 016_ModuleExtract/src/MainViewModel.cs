using Core.Tracing.Enum;
using Module.Base.ViewModel.CommonControl;
using Module.Extract.Model;
using Prism.Regions;
using Project.Enums.Control;

namespace Module.Extract
{
    /// <summary>
    /// Navigation bar host for the extract module: it builds the module parameter its pages share
    /// and shows the function choice.
    /// </summary>
    public class MainViewModel : NavigationBarViewModel
    {
        protected override void OnCommandLoaded()
        {
            base.OnCommandLoaded();
            AddNavigateParameter(NavigationParameter.Param, ModuleParameter);
            RequestNavigate("Extract_MainView", NavigationName.DataExtraction_Main);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ModuleParameter = new ExtractModuleParameter()
            {
                NavigationBarVM = this,
                TrackingEventCategory = EventCategory.Extract,
            };
            ModuleParameter.Feature = "35-005";
            IsShowHomeButton = true;
            IsHomeButtonEnabled = true;
            IsShowBackButton = false;
            IsBackButtonEnabled = false;
            TitleKey = "ModuleEntry_Extract_Title";
        }

        protected override void OnCommandBack()
        {
            ModuleParameter.OnGoBackEvent();
        }

        protected override void OnCommandHome()
        {
            if (ModuleParameter.OnRequestCanGoHomeEvent())
            {
                base.OnCommandHome();
            }
        }
    }
}
