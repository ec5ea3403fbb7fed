using Module.Base;
using Module.Base.View.DialogWindow;
using Project.Enums.Control;
using Module.Base.ViewModel.DialogWindow;
using Module.DeviceManager.View;
using Module.DeviceManager.ViewModel;
using Module.DeviceManager.View.DeviceManager;
using Module.DeviceManager.ViewModel.DeviceManager;
using Prism.Ioc;
using Module.DeviceManager.ViewModel.DeviceManager.Guide;
using Module.DeviceManager.View.DeviceManager.Guide;
using Module.DeviceManager.View.DeviceManager.Import;
using Module.DeviceManager.ViewModel.DeviceManager.Import;

namespace Module.DeviceManager
{
    /// <summary>
    /// Registers every dialog and navigable view of this module with the container under the names
    /// used for navigation.
    /// </summary>
    public class ModuleContainerDeviceManager : ContainerBase
    {
        /// <summary>
        /// Called when the container is initialized.
        /// </summary>
        /// <param name="containerProvider">The container provider.</param>
        public override void OnInitialized(IContainerProvider containerProvider)
        {
        }

        /// <summary>
        /// Registers the types.
        /// </summary>
        public override void OnRegisterTypes()
        {
            // Dialogs are resolved by their DialogWindowName key, so each key must be registered
            // once and must match the name passed when opening the dialog.
            RegisterDialog<View.DeviceManager.Window.ImportFilesViewsView, ViewModel.DeviceManager.Window.ImportFilesViewsViewModel>(DialogWindowName.ImportFilesViewsView);
            RegisterDialog<View.DeviceManager.Window.OperationWaittingView, ViewModel.DeviceManager.Window.OperationWaittingViewModel>(DialogWindowName.OperationWaittingView);
            RegisterDialog<View.DeviceManager.Window.FilesItemManageView, ViewModel.DeviceManager.Window.FilesItemManageViewModel>(DialogWindowName.FilesItemManageView);
            RegisterDialog<View.WhatsAppManager.Transfer.CloseiTunesEncryptedWindow, ViewModel.WhatsAppManager.Transfer.CloseiTunesEncryptedViewModel>(DialogWindowName.CloseiTunesEncryptedWindow);

            // Navigation targets are looked up by their NavigationName key; a view navigated to
            // without a registration here cannot be resolved.
            RegisterForNavigation<MainView, MainViewModel>(NavigationName.MainView);
            // SelectFunctionView is the first child view, requested from MainViewModel once its
            // command has loaded.
            RegisterForNavigation<SelectFunctionView, SelectFunctionViewModel>(NavigationName.SelectFunctionView);

            RegisterForNavigation<FunctionInterduceView, FunctionInterduceViewModel>(NavigationName.DeviceManager_FunctionInterduceView);

            RegisterForNavigation<AndroidConnectedView, AndroidConnectedViewModel>(NavigationName.DeviceManagerAndroidConnectedView);

            RegisterForNavigation<DeviceConnectedSelectView, DeviceConnectedSelectViewModel>(NavigationName.DeviceConnectedSelectView);

            RegisterForNavigation<AndroidNotConnectedView, AndroidNotConnectedViewModel>(NavigationName.DeviceManagerAndroidNotConnectedView);

            RegisterForNavigation<DisplayedView, DisplayedViewModel>(NavigationName.DeviceManagerDisplayedView);

            RegisterForNavigation<ContentToComputerView, ContentToComputerViewModel>(NavigationName.DeviceManagerContentToComputerView);

            RegisterForNavigation<TransmissionView, TransmissionViewModel>(NavigationName.DeviceManagerTransmissionView);

            RegisterForNavigation<TransmissionCompletedView, TransmissionCompletedViewModel>(NavigationName.DeviceManagerTransmissionCompletedView);

            RegisterForNavigation<DisplayedFilesDataView, DisplayedFilesDataViewModel>(NavigationName.DeviceManagerDisplayedFilesDataView);

            RegisterForNavigation<ImportSelectView, ImportSelectViewModel>(NavigationName.DeviceManagerImportSelectView);

            // The AndroidMover views are registered under their own prefixed names, so these view
            // types can share short names with other groups without clashing.
            RegisterForNavigation<View.AndroidMover.AndroidMoverHomeView, ViewModel.AndroidMover.AndroidMoverHomeViewModel>(NavigationName.DeviceManager_AndroidMover_HomeView);

            RegisterForNavigation<View.AndroidMover.NotConnectView, ViewModel.AndroidMover.NotConnectViewModel>(NavigationName.DeviceManager_AndroidMover_NotConnectView);

            RegisterForNavigation<View.AndroidMover.AndroidSelectCategoryView, ViewModel.AndroidMover.AndroidSelectCategoryViewModel>(NavigationName.DeviceManager_AndroidMover_AndroidSelectCategoryView);
            // Android and iOS have separate category selection views, registered under distinct
            // names.
            RegisterForNavigation<View.AndroidMover.iOSSelectCategoryView, ViewModel.AndroidMover.iOSSelectCategoryViewModel>(NavigationName.DeviceManager_AndroidMover_iOSSelectCategoryView);
            RegisterForNavigation<View.AndroidMover.TransferView, ViewModel.AndroidMover.TransferViewModel>(NavigationName.DeviceManager_AndroidMover_TransferView);
            RegisterForNavigation<View.AndroidMover.TransferCompleteView, ViewModel.AndroidMover.TransferCompleteViewModel>(NavigationName.DeviceManager_AndroidMover_TransferCompleteView);

            //WhatsApp
            RegisterForNavigation<View.WhatsAppManager.WhatsAppManagerHomeView, ViewModel.WhatsAppManager.WhatsAppManagerHomeViewModel>(NavigationName.DeviceManager_WhatsApp_HomeView);
            RegisterForNavigation<View.WhatsAppManager.WhatsAppNotConnectView, ViewModel.WhatsAppManager.WhatsAppNotConnectViewModel>(NavigationName.DeviceManager_WhatsApp_NotConnectView);
            RegisterForNavigation<View.WhatsAppManager.Backup.BackupWhatsAppGuiderView, ViewModel.WhatsAppManager.Backup.BackupWhatsAppGuiderViewModel>(NavigationName.DeviceManager_WhatsApp_BackupWhatsAppGuiderView);
            RegisterForNavigation<View.WhatsAppManager.Restroe.WhatsAppBackupListView, ViewModel.WhatsAppManager.Restore.WhatsAppBackupListViewModel>(NavigationName.DeviceManager_WhatsApp_RestoreListView);
            RegisterForNavigation<View.WhatsAppManager.Guide.WAAndroidNotConnectView, ViewModel.WhatsAppManager.Guide.WAAndroidNotConnectViewModel>(NavigationName.DeviceManager_WhatsApp_AndroidNotConnectView);
            RegisterForNavigation<View.WhatsAppManager.Guide.WAAndroidConnectdView, ViewModel.WhatsAppManager.Guide.WAAndroidConnectedViewModel>(NavigationName.DeviceManager_WhatsApp_AndroidConnectedView);
            RegisterForNavigation<View.WhatsAppManager.WhatsAppTransmissionVeiw, ViewModel.WhatsAppManager.WhatsAppTransmissionViewModel>(NavigationName.DeviceManager_WhatsApp_WhatsAppTransmissionVeiw);
            RegisterForNavigation<View.WhatsAppManager.WTransmissionCompletedView, ViewModel.WhatsAppManager.WTransmissionCompletedViewModel>(NavigationName.DeviceManager_WhatsApp_WTransmissionCompletedView);
            RegisterForNavigation<View.WhatsAppManager.Restroe.WhatsAppDataDisplayedView, ViewModel.WhatsAppManager.Restore.WhatsAppDataDisplayViewModel>(NavigationName.DeviceManager_WhatsApp_RestroeDataDisplayView);
            // These two dialogs are resolved from the DeviceManager namespaces imported above
            // rather than by a qualified name.
            RegisterDialog<CheckWhatsAppRestoreView, CheckWhatsAppRestoreViewModel>(DialogWindowName.CheckWhatsAppRestoreView);
            RegisterDialog<InputRestoreWAPasswordView, InputRestoreWAPasswordViewModel>(DialogWindowName.InputRestoreWAPasswordView);
            RegisterDialog<View.WhatsAppManager.Windows.RestoreTipView, ViewModel.WhatsAppManager.Windows.RestoreTipViewModel>(DialogWindowName.RestoreTipView);

            // Registered as a dialog, so it is opened through the dialog service rather than by
            // navigation.
            RegisterDialog<View.WhatsAppManager.Windows.TargetDeviceLoginPrompt, ViewModel.WhatsAppManager.Windows.TargetDeviceLoginPromptViewModel>(DialogWindowName.TargetDeviceLoginPromptView);
        }
    }
}
