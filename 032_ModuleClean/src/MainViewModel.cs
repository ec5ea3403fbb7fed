/*
 * Hosts the clean module's navigation bar and owns the CleanModuleParameter that every clean page
 * shares. Each arrival here builds a new parameter that points back to this view model, and the
 * command-load step places it in the navigation parameters before opening the home page in the
 * "Clean_MainView" region. The Back and Home buttons go through the parameter's events, so the
 * page currently shown decides what they do.
 */
using Core.Tracing.Enum;
using Module.Base.Model;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel.CommonControl;
using Module.Clean.Model;
using Project.Enums.Control;
using Prism.Regions;
using Service.Android.Connection;
using Utilities.ThreadInvoke;


namespace Module.Clean
{
    public class MainViewModel : NavigationBarViewModel
    {
        public MainViewModel()
        {
           
        }

      

        protected override void OnCommandLoaded()
        {
            base.OnCommandLoaded();
            // The parameter is passed along, under the key the pages read it by, so every child page
            // shares the same object.
            AddNavigateParameter(NavigationParameter.Param, ModuleParameter);
            RequestNavigate("Clean_MainView", NavigationName.Clean_Home);
           
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // A new parameter is built on every arrival, so selections, counts and device info
            // from an earlier visit are dropped.
            ModuleParameter = new CleanModuleParameter
            {
                NavigationBarVM = this,
                TrackingEventCategory = EventCategory.CLEAN
            };

            ModuleParameter.Feature = "35-007";
            IsShowHomeButton = true;
            IsHomeButtonEnabled = true;
            // The back button is hidden on this page; child pages switch it on or off through
            // NavigationBarVM.
            IsShowBackButton = false;
            TitleKey = "ModuleEntry_Clean_Title";

        }

        protected override void OnCommandBack()
        {
            // Back does no navigation of its own; it raises the parameter's go-back event for the
            // current page to handle.
            ModuleParameter.OnGoBackEvent();

        }


        protected override void OnCommandHome()
        {
            // The base home navigation runs only when OnRequestCanGoHomeEvent returns true, so
            // leaving for home can be refused.
            if (ModuleParameter.OnRequestCanGoHomeEvent())
            {
                base.OnCommandHome();
            }
        }

    }
}
