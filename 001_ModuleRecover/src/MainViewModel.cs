/*
 * Runs the recovery module's navigation bar. On navigation it creates a fresh
 * RecoverModuleParameter that points back at this view model. Once loaded, it passes that
 * parameter along while opening the selection page in the Recover_MainView region. Back and Home
 * presses go to that shared parameter object, so whatever handles its events decides what they do.
 */
using Module.Base.ViewModel.CommonControl;
using Module.Recover.Model;
using Prism.Regions;
using Project.Enums.Control;
using System.Windows;

namespace Module.Recover
{
    public class MainViewModel : NavigationBarViewModel
    {
        protected override void OnCommandLoaded()
        {
            base.OnCommandLoaded();

            AddNavigateParameter(NavigationParameter.Param, ModuleParameter);
            RequestNavigate("Recover_MainView", NavigationName.Recover_SelectionFunction);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            ModuleParameter = new RecoverModuleParameter();
            ModuleParameter.NavigationBarVM = this;
            ModuleParameter.Feature = "35-004";

            this.IsShowHomeButton = true;
            this.IsHomeButtonEnabled = true;
            this.IsShowBackButton = false;
            this.IsBackButtonEnabled = false;
            this.TitleKey = "ModuleEntry_Recover_Title";
        }

        protected override void OnCommandBack()
        {
            ModuleParameter.OnGoBackEvent();
        }

        protected override void OnCommandHome()
        {
            // Home navigation goes ahead only when the parameter's handler returns true; otherwise
            // the press does nothing.
            if (ModuleParameter.OnRequestCanGoHomeEvent())
            {
                base.OnCommandHome();
            }
        }
    }
}
