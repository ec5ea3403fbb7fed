/*
 * Registers the reinstall flow's six view and view-model pairs with navigation, so that each
 * NavigationName key used by RequestNavigate elsewhere resolves to a page.
 */
using Module.Base;
using Module.Reinstall.ViewModel;
using Module.Reinstall.View;
using Project.Enums.Control;
using Prism.Ioc;

namespace Module.Reinstall
{
    public class ModuleContainerReinstall : ContainerBase
    {
        /// <summary>
        /// Nothing is needed once the module is initialised; all setup happens in OnRegisterTypes.
        /// </summary>
        public override void OnInitialized(IContainerProvider containerProvider)
        {

        }

        public override void OnRegisterTypes()
        {
            // MainView pairs with the view model that owns the navigation bar and the shared
            // parameter.
            RegisterForNavigation<MainView, MainViewModel>(NavigationName.Reinstall);
            RegisterForNavigation<ReinstallHomeView, ReinstallHomeViewModel>(NavigationName.Reinstall_HomeView);
            RegisterForNavigation<AndroidNotConnectView, AndroidNotConnectViewModel>(NavigationName.Reinstall_AndroidNotConnectView);
            RegisterForNavigation<RomManagerView, RomManagerViewModel>(NavigationName.Reinstall_RomManagerView);
            RegisterForNavigation<ReinstallFlashRomView, ReinstallFlashRomViewModel>(NavigationName.Reinstall_FlashRomView);
            RegisterForNavigation<ReinstallFlashRomCompleteView, ReinstallFlashRomCompleteViewModel>(NavigationName.Reinstall_FlashRomCompleteView);
        }
    }
}
