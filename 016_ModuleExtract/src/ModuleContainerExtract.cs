using Module.Base;
using Module.Extract.View;
using Module.Extract.View.GoogleBackup;
using Module.Extract.View.SIMCard;
using Module.Extract.ViewModel;
using Module.Extract.ViewModel.GoogleBackup;
using Module.Extract.ViewModel.GoogleBackup.GoogleCloud;
using Module.Extract.ViewModel.SIMCard;
using Prism.Ioc;
using Project.Enums.Control;

namespace Module.Extract
{
    /// <summary>
    /// Registers the extract module's pages under the names its view models navigate to. A page
    /// reached under several names is registered under each.
    /// </summary>
    public class ModuleContainerExtract : ContainerBase
    {
        public override void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public override void OnRegisterTypes()
        {
            // The shell's module name for the extract tile.
            RegisterForNavigation<MainView, MainViewModel>(NavigationName.ExtractView);
            RegisterForNavigation<SelectionFunctionView, SelectionFunctionViewModel>(NavigationName.DataExtraction_Main);

            // Google backup: sign in, the account, its WhatsApp backups, the transfer and its result.
            RegisterForNavigation<GoogleAccountLoginView, GoogleCloudViewModel>(NavigationName.GoogleBackup);
            RegisterForNavigation<GoogleAccountLoginView, GoogleCloudViewModel>(NavigationName.GoogleCloudSelectTypePanel);
            RegisterForNavigation<GoogleAccountLoginView, GoogleCloudViewModel>(NavigationName.ExtractGoogleUserViewToSwitchFunction);
            RegisterForNavigation<GoogleBackupHomeView, GoogleUserinfoViewModel>(NavigationName.GoogleCloudSwitchPanel);
            RegisterForNavigation<GoogleBackupHomeView, GoogleUserinfoViewModel>(NavigationName.ExtractGoogleWhatsAppListViewToGoogleUserListView);
            RegisterForNavigation<ExtractTransferView, ExtractTransferViewModel>(NavigationName.Extract_GoogleWhatsAppExport);
            RegisterForNavigation<CompleteView, CompleteViewModel>(NavigationName.WebPage_ExtractGoogleBackupComplete);

            // SIM card: connect, read, transfer and its result.
            RegisterForNavigation<SIMCardMainView, SIMCardMainViewModel>(NavigationName.SIM);
            RegisterForNavigation<SIMCardMainView, SIMCardMainViewModel>(NavigationName.SIMCardMain);
            RegisterForNavigation<SIMCardMainView, SIMCardMainViewModel>(NavigationName.WebPage_ExtractFunction);
            RegisterForNavigation<SIMTransmissionCompleteView, SIMTransmissionCompleteViewModel>(NavigationName.WebPage_ExtractTransferComplete);
        }
    }
}
