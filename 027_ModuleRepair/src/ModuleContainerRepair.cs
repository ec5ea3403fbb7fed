/*
 * Registers the repair module's pages with the Prism container. Each page of the repair flow is
 * paired with its view model under a navigation name, from the main shell and the home page,
 * through the guides and the ROM download and flashing pages, to their completion pages. It also
 * registers one SamsungService instance and one FlashService instance. Every view model that asks
 * for ISamsungService or IFlashRomService gets that same object.
 */
using Core.Connection;
using Core.Connection.Android;
using Core.Samsung.Interface;
using Core.Samsung.Service;
using Module.Base;
using Module.Base.Utilities;
using Module.Repair.Model;
using Module.Repair.View;
using Module.Repair.View.Guide;
using Module.Repair.ViewModel;
using Module.Repair.ViewModel.Guide;
using Project.AndroidData.Connect;
using Project.Enums.Control.ConfirmWindow;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Project.Enums.Control;
using Utilities;
using Prism.Events;
using Service.Android.Rom.Model;
using AndroidView = Module.Repair.View.Guide.AndroidConnectedView;
using AndroidViewModel = Module.Repair.ViewModel.Guide.AndroidConnectedViewModel;

namespace Module.Repair
{
    public class ModuleContainerRepair : Base.ContainerBase
    {
        /// <summary>
        /// Nothing is done after initialization, because all setup happens in OnRegisterTypes.
        /// </summary>
        public override void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public override void OnRegisterTypes()
        {
            RegisterForNavigation<MainView, MainViewModel>(NavigationName.Repair);
            RegisterForNavigation<RepairHomeView, RepairHomeViewModel>(NavigationName.RepairHome);
            RegisterForNavigation<RecoveryGuideView, RecoveryGuideViewModel>(NavigationName.RepairRecoveryGuide);
            RegisterForNavigation<RepairSystemBrandView, RepairSystemBrandViewModel>(NavigationName.RepairSystemBrand);
            // AndroidView and AndroidViewModel are aliases for the AndroidConnectedView pair in
            // the Guide namespace.
            RegisterForNavigation<AndroidView, AndroidViewModel>(NavigationName.RepairAndroid);
            RegisterForNavigation<WebDownloadAndroidRomView, WebDownloadAndroidRomViewModel>(NavigationName.RepairWebDownloadAndroidRom);
            RegisterForNavigation<DownloadAndroidRomView, DownloadAndroidRomViewModel>(NavigationName.RepairDownloadAndroidRom);
            RegisterForNavigation<DownloadAndroidRomCompleteView, DownloadAndroidRomCompleteViewModel>(NavigationName.RepairDownloadAndroidRomComplete);
            RegisterForNavigation<FlashRomView, FlashRomViewmodel>(NavigationName.RepairFlashAndroidRom);
            RegisterForNavigation<FlashRomCompleteView, FlashRomCompleteViewModel>(NavigationName.RepairFlashAndroidRomComplete);
            // Because this one instance is shared, handlers that a page adds to its events stay
            // attached until that page removes them.
            RegisterInstance<ISamsungService>(new SamsungService());
            RegisterInstance<IFlashRomService>(new FlashService());
        }
    }
}
