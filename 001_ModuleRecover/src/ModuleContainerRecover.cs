using Project.Enums.Control;
using Prism.Ioc;
using Module.Base;
using Module.Recover.Model;
using Module.Recover.View.Windows;
using Module.Recover.ViewModel.Windows;
using Module.Recover.View.Analysis.WhatsApp;
using Module.Recover.ViewModel.Analysis.WhatsApp;
using Module.Recover.View.Analysis.Deep;
using Module.Recover.ViewModel.Analysis.Deep;
using Module.Recover.View.Analysis.Deep.Root;
using Module.Recover.ViewModel.Analysis.Deep.Root;
using Module.Recover.View.Analysis.Quick;
using Module.Recover.ViewModel.Analysis.Quick;
using Module.Recover.View.Analysis.SDCard;
using Module.Recover.ViewModel.Analysis.SDCard;
using Module.Recover.View.Analysis.Guide;
using Module.Recover.ViewModel.Analysis.Guide;
using Module.Recover.View.Analysis.SDCard.Guid;
using Module.Recover.ViewModel.Analysis.SDCard.Guid;
using Module.Recover.View.Analysis.SDCard.CategoryDisplayed;
using Module.Recover.View.Transmission;
using Module.Recover.View.Complete;
using Module.Recover.ViewModel.Transmission;
using Module.Recover.ViewModel.Complete;
using Module.Recover.View.Analysis;
using Module.Recover.ViewModel.Analysis;

namespace Module.Recover
{
    /// <summary>
    /// Registers every dialog and page of the recover module with the container, keyed by its
    /// navigation name.
    /// </summary>
    public class ModuleContainerRecover : ContainerBase
    {
        public override void OnInitialized(IContainerProvider containerProvider)
        {

        }
        public override void OnRegisterTypes()
        {
            // The only dialog in the module; it is opened by dialog window name, not through
            // region navigation.
            RegisterDialog<SDCardNotSupportView, SDCardNotSupportViewModel>(DialogWindowName.Recover_SDCardNotSupport);

            // Each navigation name must be registered exactly once here, or RequestNavigate with
            // that name finds no view to create.
            RegisterForNavigation<MainView, MainViewModel>(NavigationName.Recover_MainView);
            RegisterForNavigation<AndroidNotConnectView, AndroidNotConnectViewModel>(NavigationName.Recover_Guide_AndroidNotConnect);
            RegisterForNavigation<AndroidConnectedView, AndroidConnectedViewModel>(NavigationName.Recover_Guide_AndroidConnected);
            RegisterForNavigation<WhatsAppDataDisPlayView, WhatsAppDataDisPlayViewModel>(NavigationName.Recover_WhatsApp_DataDisPlay);
            RegisterForNavigation<WhatsAppDataImportView, WhatsAppDataImportViewModel>(NavigationName.Recover_WhatsApp_DataImport);
            RegisterForNavigation<SelectionFunctionView, SelectionFunctionViewModel>(NavigationName.Recover_SelectionFunction);

            // Deep, quick, SD card and chat app modes each have their own main view, followed by
            // the pages of that flow; the deep flow adds the root check, rooting and root failure
            // pages.
            RegisterForNavigation<WRMainView, WRMainViewModel>(NavigationName.Recover_WhatsApp_MainView);
            RegisterForNavigation<DRMainView, DRMainViewModel>(NavigationName.Recover_Deep_MainView);
            RegisterForNavigation<DRCheckRootView, DRCheckRootViewModel>(NavigationName.Recover_Deep_Root_CheckRoot);
            RegisterForNavigation<DRNotRootView, DRNotRootViewModel>(NavigationName.Recover_Deep_Root_NotRoot);
            RegisterForNavigation<DRRootingView, DRRootingViewModel>(NavigationName.Recover_Deep_Root_Rooting);
            RegisterForNavigation<DRRootFailedView, DRRootFailedViewModel>(NavigationName.Recover_Deep_Root_RootFailed);

            RegisterForNavigation<QRMainView, QRMainViewModel>(NavigationName.Recover_Quick_MainView);
            RegisterForNavigation<QRDataDisplayedView, QRDataDisplayedViewModel>(NavigationName.Recover_Quick_DataDisplayed);

            RegisterForNavigation<SRMainView, SRMainViewModel>(NavigationName.Recover_SDCard_MainView);
            RegisterForNavigation<SRNotConnectView, SRNotConnectViewModel>(NavigationName.Recover_SDCard_Guide_NotConnect);
            RegisterForNavigation<SRConnectedView, SRConnectedViewModel>(NavigationName.Recover_SDCard_Guide_Connected);
            RegisterForNavigation<SRDataDisplayedView, SRDataDisplayedViewModel>(NavigationName.Recover_SDCard_DataDisplayed);
            // Registered without a view model, so this view supplies or inherits its own data
            // context.
            RegisterForNavigation<AllCategoryView>(NavigationName.Recover_SDCard_AllCategory);

            // Transfer, completion and the chat app guide are shared across modes and registered
            // last.
            RegisterForNavigation<RecoverTransmissionView, RecoverTransmissionViewModel>(NavigationName.Recover_Transmission);
            RegisterForNavigation<RecoverCompleteView, RecoverCompleteViewModel>(NavigationName.Recover_Complete);
            RegisterForNavigation<RecoverWhatsAppGuiderView, RecoverWhatsAppGuiderViewModel>(NavigationName.Recover_RecoverWhatsAppGuider);
        }
    }
}
