/*
 * Entry page of the clean module. Each arrival resets the shared navigation bar to show Home and
 * hide Back, and logs a home-page entry. The Next command logs the click and then checks whether
 * an Android device is attached, sending the user to the connected page if so and to the
 * not-connected page otherwise.
 */
using Module.Base.Model;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel.Module;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Project.Enums.Control;
using Service.Android.Clean;
using Service.Android.Connection;
using Service.Android.Model.Clean;
using System;

namespace Module.Clean.ViewModel
{
    public class CleanHomeViewModel : ModuleBase
    {
        public CleanHomeViewModel()
        {
            CommandNext = new DelegateCommand(OnCommandNext);


        }

        public DelegateCommand CommandNext { get; }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // The bar state is set again on each arrival because later pages, such as the cleaning
            // page, change it.
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            ModuleParameter.NavigationBarVM.IsShowBackButton = false;

            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.HOME_PAGE_ENTRY);
        }

        private void OnCommandNext()
        {
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.ELEMENT_CLICK, Module.Base.Model.Parameter.TrackingLableType.ELEMENT_CLICK_COUNT, "Click");

            if (AndroidConnect.Instance.IsHasDevice)
            {
                RequestNavigate("Clean_MainView", NavigationName.Clean_Connected);
            }
            else
            {
                // The flag is set before navigating so the not-connected page can tell it was
                // reached from home.
                ModuleParameter.IsHomeToUnConnectView = true;
                RequestNavigate("Clean_MainView", NavigationName.Clean_NoConnect);
            }
           
        }
    }
}
