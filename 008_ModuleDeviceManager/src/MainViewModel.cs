/*
 * Hosts the device manager module inside a navigation bar. When navigated to, it builds a
 * DeviceManagerModuleParameter that carries a reference back to this view model. When its loaded
 * command runs, it passes that parameter along while filling the DeviceManager_MainView region
 * with the function selection page. Back and home requests are routed through events on that
 * parameter, so its subscribers decide what back does and whether going home may proceed.
 */
using Core.Tracing.Enum;
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.CommonControl;
using Module.DeviceManager.Model;
using Prism.Regions;
using Prism.Services.Dialogs;
using Project.Enums.Control;
using System.Windows;
using Utilities;

namespace Module.DeviceManager
{
    /// <summary>
    /// DeviceManagerModuleViewModel.
    /// </summary>

    public class MainViewModel : NavigationBarViewModel
    {
        /// <summary>
        /// Called when this instance has been navigated to.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            this.IsShowHomeButton = true;

            // NavigationBarVM gives whatever receives this parameter a reference to this
            // navigation bar view model.
            DeviceManagerModuleParameter navigateParameter = new DeviceManagerModuleParameter()
            {
                NavigationBarVM = this
            };
            navigateParameter.TrackingEventCategory = EventCategory.RecoverFile;

            this.ModuleParameter = navigateParameter;
            // Feature is set through ModuleParameter after the assignment above, so it lands on
            // the same parameter object that was just built.
            this.ModuleParameter.Feature = "35-008";

            this.TitleKey = "ModuleEntry_DataManager_Title";
        }

        /// <summary>
        /// Called when the command loaded.
        /// </summary>
        protected override void OnCommandLoaded()
        {
            base.OnCommandLoaded();
            // The back button is hidden on this first page, and ModuleParameter must already have
            // been set by OnNavigatedTo, because it is added as the navigation parameter before
            // the select function page is requested.
            this.IsShowBackButton = false;
            this.AddNavigateParameter(NavigationParameter.Param, this.ModuleParameter);
            this.RequestNavigate("DeviceManager_MainView", NavigationName.SelectFunctionView);
        }

        /// <summary>
        /// Called when request go back.
        /// </summary>
        protected override void OnCommandBack()
        {
            // Back is not passed to the base handler; whoever subscribes to the parameter's back
            // event decides what back does.
            this.ModuleParameter.OnGoBackEvent();
        }

        /// <summary>
        /// Called when request go home.
        /// </summary>
        protected override void OnCommandHome()
        {
            // Home proceeds only when the parameter's check returns true; a false result leaves
            // the current page in place.
            if (this.ModuleParameter.OnRequestCanGoHomeEvent())
            {
                base.OnCommandHome();
            }
        }
    }
}
