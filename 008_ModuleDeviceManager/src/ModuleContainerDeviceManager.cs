/*
 * Registers the module's dialogs and navigable pages with the Prism container by name. Dialogs are
 * bound with RegisterDialog and pages with RegisterForNavigation, and each call pairs a view with
 * its view model under a DialogWindowName or NavigationName key. Many views are registered several
 * times under different keys, so a request by any of those names yields the same view and view
 * model types. The Android permission check dialog from Module.Base is likewise bound under five
 * names, and two waiting dialog keys share one view.
 */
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
    /// Only the registration override does work here; OnInitialized has an empty body, so nothing
    /// runs once the container has been initialized.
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
            // The import files viewer dialog, opened by the ViewImportFiles key; both its view and
            // its view model come from the DeviceManager Window namespaces.
            RegisterDialog<View.DeviceManager.Window.ImportFilesViewsView, ViewModel.DeviceManager.Window.ImportFilesViewsViewModel>(DialogWindowName.ViewImportFiles);
            // OperationWaittingView and its view model are bound here and again under
            // DeviceCacheDialog below, so both names open the same waiting dialog types.
            RegisterDialog<View.DeviceManager.Window.OperationWaittingView, ViewModel.DeviceManager.Window.OperationWaittingViewModel>(DialogWindowName.FG11_WaittingWindow);
            // The RenameWindow key opens FilesItemManageView, so a request by that name is served
            // by this item manage dialog.
            RegisterDialog<View.DeviceManager.Window.FilesItemManageView, ViewModel.DeviceManager.Window.FilesItemManageViewModel>(DialogWindowName.RenameWindow);
            // A window from the WhatsAppManager Transfer namespace is listed among these dialogs,
            // bound under CloseiTunesEncryptedWindow.
            RegisterDialog<View.WhatsAppManager.Transfer.CloseiTunesEncryptedWindow, ViewModel.WhatsAppManager.Transfer.CloseiTunesEncryptedViewModel>(DialogWindowName.CloseiTunesEncryptedWindow);
            // Second binding of the waiting view and view model, this time under the cache dialog
            // key.
            RegisterDialog<View.DeviceManager.Window.OperationWaittingView, ViewModel.DeviceManager.Window.OperationWaittingViewModel>(DialogWindowName.DeviceCacheDialog);
            // ContactTransTipView is driven by the shared TipDialogViewModel, the same view model
            // the WhatsApp backup password tip uses further down.
            RegisterDialog<View.DeviceManager.Window.ContactTransTipView, ViewModel.DeviceManager.Window.TipDialogViewModel>(DialogWindowName.ContactTransTip);
            // The phone permission check (Module.Base's dialog, which reads its parameter under
            // apiLevelRef) is opened under these names.
            RegisterDialog<Module.Base.View.DialogWindow.Permission.Android.CheckPermissionView, Module.Base.ViewModel.DialogWindow.Permission.Android.CheckPermissionViewModel>(DialogWindowName.AndroidPermission);
            RegisterDialog<Module.Base.View.DialogWindow.Permission.Android.CheckPermissionView, Module.Base.ViewModel.DialogWindow.Permission.Android.CheckPermissionViewModel>(DialogWindowName.AndroidPermissionDialog);
            RegisterDialog<Module.Base.View.DialogWindow.Permission.Android.CheckPermissionView, Module.Base.ViewModel.DialogWindow.Permission.Android.CheckPermissionViewModel>(DialogWindowName.AndroidPermissionWindow);
            RegisterDialog<Module.Base.View.DialogWindow.Permission.Android.CheckPermissionView, Module.Base.ViewModel.DialogWindow.Permission.Android.CheckPermissionViewModel>(DialogWindowName.AndroidSocialPermissionDialog);
            // The Module_Base_ prefixed key is the fifth alias for the same permission check view
            // and view model pair.
            RegisterDialog<Module.Base.View.DialogWindow.Permission.Android.CheckPermissionView, Module.Base.ViewModel.DialogWindow.Permission.Android.CheckPermissionViewModel>(DialogWindowName.Module_Base_Dialog_AndroidPermissionWindow);
            // WhatsApp transfer and restore dialogs.
            RegisterDialog<View.WhatsAppManager.Windows.WhatsAppUsbDebugView, WhatsAppUsbDebugViewModel>(DialogWindowName.WhatsApp_Restore_Debug);
            // RestoreInterruptTipsView uses DialogWindowBase itself as its view model, so it has
            // only what DialogWindowBase provides and no view model of its own.
            RegisterDialog<View.WhatsAppManager.Windows.RestoreInterruptTipsView, DialogWindowBase>(DialogWindowName.Whatsapp_Restore_Interrupt_Tips);
            // InstallOldWhatsAppView here and OldWhatsAppPermissionView below both reuse
            // SuperuserRefusedViewModel from Module.Base's Android permission dialogs.
            RegisterDialog<InstallOldWhatsAppView, Module.Base.ViewModel.DialogWindow.Permission.Android.SuperuserRefusedViewModel>(DialogWindowName.OldWhatAppDialog);
            // The progress dialog, like the interrupt tips, is bound to DialogWindowBase directly.
            RegisterDialog<View.WhatsAppManager.Windows.DialogProgressView, DialogWindowBase>(DialogWindowName.DialogProgress);
            // Shares TipDialogViewModel with the contact transfer tip registered above.
            RegisterDialog<View.WhatsAppManager.Windows.WABackupPasswordTipView, ViewModel.DeviceManager.Window.TipDialogViewModel>(DialogWindowName.WABackupPasswordTipDialogWindow);
            RegisterDialog<OldWhatsAppPermissionView, Module.Base.ViewModel.DialogWindow.Permission.Android.SuperuserRefusedViewModel>(DialogWindowName.PermissionPasswordUpdatedDialogWindow);

            // MainViewModel, the navigation bar host of this module, is reached by the MainView
            // key; once loaded, it fills the DeviceManager_MainView region with the page
            // registered on the next line.
            RegisterForNavigation<MainView, MainViewModel>(NavigationName.MainView);
            // SelectFunctionView is the page MainViewModel requests under the SelectFunctionView
            // key when its loaded command runs.
            RegisterForNavigation<SelectFunctionView, SelectFunctionViewModel>(NavigationName.SelectFunctionView);

            // Each page is also registered under the names the other pages navigate to it by.
            RegisterForNavigation<FunctionInterduceView, FunctionInterduceViewModel>(NavigationName.DeviceManager_FunctionInterduceView);
            // General keys such as DataManager_DataManager_Device and HomePage also produce
            // FunctionInterduceView within this container.
            RegisterForNavigation<FunctionInterduceView, FunctionInterduceViewModel>(NavigationName.DataManager_DataManager_Device);
            RegisterForNavigation<FunctionInterduceView, FunctionInterduceViewModel>(NavigationName.HomePage);

            // The connected Android page has seven keys, including the broad MainPage and
            // DeviceHome, and each one yields AndroidConnectedView paired with
            // AndroidConnectedViewModel.
            RegisterForNavigation<AndroidConnectedView, AndroidConnectedViewModel>(NavigationName.DeviceManagerAndroidConnectedView);
            RegisterForNavigation<AndroidConnectedView, AndroidConnectedViewModel>(NavigationName.DeviceHome);
            RegisterForNavigation<AndroidConnectedView, AndroidConnectedViewModel>(NavigationName.Datamanger_Wait5sToSelect);
            RegisterForNavigation<AndroidConnectedView, AndroidConnectedViewModel>(NavigationName.Device_Info);
            RegisterForNavigation<AndroidConnectedView, AndroidConnectedViewModel>(NavigationName.DataTransportHomePage);
            RegisterForNavigation<AndroidConnectedView, AndroidConnectedViewModel>(NavigationName.MainPage);
            RegisterForNavigation<AndroidConnectedView, AndroidConnectedViewModel>(NavigationName.DataManager_Device_Android);

            // Device choice is reached by four names, among them DeviceSwitch and Model_Select.
            RegisterForNavigation<DeviceConnectedSelectView, DeviceConnectedSelectViewModel>(NavigationName.DeviceConnectedSelectView);
            RegisterForNavigation<DeviceConnectedSelectView, DeviceConnectedSelectViewModel>(NavigationName.Datamanger_SelectDevice);
            RegisterForNavigation<DeviceConnectedSelectView, DeviceConnectedSelectViewModel>(NavigationName.Model_Select);
            RegisterForNavigation<DeviceConnectedSelectView, DeviceConnectedSelectViewModel>(NavigationName.DeviceSwitch);

            // Seven keys, from No_Connect and NoDriver through One2MultiMain, all lead to
            // AndroidNotConnectedView, so each of those names shows the same page type.
            RegisterForNavigation<AndroidNotConnectedView, AndroidNotConnectedViewModel>(NavigationName.DeviceManagerAndroidNotConnectedView);
            RegisterForNavigation<AndroidNotConnectedView, AndroidNotConnectedViewModel>(NavigationName.No_Connect);
            RegisterForNavigation<AndroidNotConnectedView, AndroidNotConnectedViewModel>(NavigationName.PrepareConnection);
            RegisterForNavigation<AndroidNotConnectedView, AndroidNotConnectedViewModel>(NavigationName.NoDriver);
            RegisterForNavigation<AndroidNotConnectedView, AndroidNotConnectedViewModel>(NavigationName.ViewBackupDataPage);
            RegisterForNavigation<AndroidNotConnectedView, AndroidNotConnectedViewModel>(NavigationName.One2MultiMain);
            RegisterForNavigation<AndroidNotConnectedView, AndroidNotConnectedViewModel>(NavigationName.DataManager_Device_Android_Disconnect);

            // DisplayedView answers to its own key and also to Datamanger_OperationPage and
            // ExportCategory.
            RegisterForNavigation<DisplayedView, DisplayedViewModel>(NavigationName.DeviceManagerDisplayedView);
            RegisterForNavigation<DisplayedView, DisplayedViewModel>(NavigationName.Datamanger_OperationPage);
            RegisterForNavigation<DisplayedView, DisplayedViewModel>(NavigationName.ExportCategory);

            // The content to computer page; ExportAll and the category list key resolve to the
            // same view and view model types.
            RegisterForNavigation<ContentToComputerView, ContentToComputerViewModel>(NavigationName.DeviceManagerContentToComputerView);
            RegisterForNavigation<ContentToComputerView, ContentToComputerViewModel>(NavigationName.Datamanger_Export_Select_Category_List);
            RegisterForNavigation<ContentToComputerView, ContentToComputerViewModel>(NavigationName.ExportAll);

            // Five names, including Transfer_V2 and DeviceMigrationSame, open TransmissionView, so
            // all of those steps share one page type.
            RegisterForNavigation<TransmissionView, TransmissionViewModel>(NavigationName.DeviceManagerTransmissionView);
            RegisterForNavigation<TransmissionView, TransmissionViewModel>(NavigationName.Transfer_V2);
            RegisterForNavigation<TransmissionView, TransmissionViewModel>(NavigationName.SelectedTransfromDataPage);
            RegisterForNavigation<TransmissionView, TransmissionViewModel>(NavigationName.DeviceMigrationSame);
            RegisterForNavigation<TransmissionView, TransmissionViewModel>(NavigationName.DataManager_Device_Android_Ready_Export_to_PC);

            // The transmission completed page, also reachable as Transmission_Transmission.
            RegisterForNavigation<TransmissionCompletedView, TransmissionCompletedViewModel>(NavigationName.DeviceManagerTransmissionCompletedView);
            RegisterForNavigation<TransmissionCompletedView, TransmissionCompletedViewModel>(NavigationName.Transmission_Transmission);

            // FileManager and ImportFiles both land on the displayed files page.
            RegisterForNavigation<DisplayedFilesDataView, DisplayedFilesDataViewModel>(NavigationName.DeviceManagerDisplayedFilesDataView);
            RegisterForNavigation<DisplayedFilesDataView, DisplayedFilesDataViewModel>(NavigationName.FileManager);
            RegisterForNavigation<DisplayedFilesDataView, DisplayedFilesDataViewModel>(NavigationName.ImportFiles);

            // Import selection, also reachable under Import and the Datamanger_Import_Waitting
            // key.
            RegisterForNavigation<ImportSelectView, ImportSelectViewModel>(NavigationName.DeviceManagerImportSelectView);
            RegisterForNavigation<ImportSelectView, ImportSelectViewModel>(NavigationName.Datamanger_Import_Waitting);
            RegisterForNavigation<ImportSelectView, ImportSelectViewModel>(NavigationName.Import);

            // From here, the AndroidMover pages come from the View.AndroidMover and
            // ViewModel.AndroidMover namespaces, each with its DeviceManager_AndroidMover key
            // first and its aliases after.
            RegisterForNavigation<View.AndroidMover.AndroidMoverHomeView, ViewModel.AndroidMover.AndroidMoverHomeViewModel>(NavigationName.DeviceManager_AndroidMover_HomeView);
            RegisterForNavigation<View.AndroidMover.AndroidMoverHomeView, ViewModel.AndroidMover.AndroidMoverHomeViewModel>(NavigationName.DataManager_AndroidMover);
            RegisterForNavigation<View.AndroidMover.AndroidMoverHomeView, ViewModel.AndroidMover.AndroidMoverHomeViewModel>(NavigationName.Module_DM_QulityPage);

            // This NotConnectView is a different type from the AndroidNotConnectView registered
            // earlier; AndroidScaningDevice, DataExport, ManageData1 and
            // Module_DM_DoubConnectDevice open this one.
            RegisterForNavigation<View.AndroidMover.NotConnectView, ViewModel.AndroidMover.NotConnectViewModel>(NavigationName.DeviceManager_AndroidMover_NotConnectView);
            RegisterForNavigation<View.AndroidMover.NotConnectView, ViewModel.AndroidMover.NotConnectViewModel>(NavigationName.AndroidScaningDevice);
            RegisterForNavigation<View.AndroidMover.NotConnectView, ViewModel.AndroidMover.NotConnectViewModel>(NavigationName.DataExport);
            RegisterForNavigation<View.AndroidMover.NotConnectView, ViewModel.AndroidMover.NotConnectViewModel>(NavigationName.ManageData1);
            RegisterForNavigation<View.AndroidMover.NotConnectView, ViewModel.AndroidMover.NotConnectViewModel>(NavigationName.Module_DM_DoubConnectDevice);

            // Category selection is split by platform: the Android view here and
            // iOSSelectCategoryView two lines down, each with one Module_DM_Page alias.
            RegisterForNavigation<View.AndroidMover.AndroidSelectCategoryView, ViewModel.AndroidMover.AndroidSelectCategoryViewModel>(NavigationName.DeviceManager_AndroidMover_AndroidSelectCategoryView);
            RegisterForNavigation<View.AndroidMover.AndroidSelectCategoryView, ViewModel.AndroidMover.AndroidSelectCategoryViewModel>(NavigationName.Module_DM_Page_AndroidTransfer);
            RegisterForNavigation<View.AndroidMover.iOSSelectCategoryView, ViewModel.AndroidMover.iOSSelectCategoryViewModel>(NavigationName.DeviceManager_AndroidMover_iOSSelectCategoryView);
            RegisterForNavigation<View.AndroidMover.iOSSelectCategoryView, ViewModel.AndroidMover.iOSSelectCategoryViewModel>(NavigationName.Module_DM_Page_IOSTransfer);
            // Transfer progress and its completion page follow, with AndroidMoveProgress,
            // ManageData2 and Module_DM_Complete as their aliases.
            RegisterForNavigation<View.AndroidMover.TransferView, ViewModel.AndroidMover.TransferViewModel>(NavigationName.DeviceManager_AndroidMover_TransferView);
            RegisterForNavigation<View.AndroidMover.TransferView, ViewModel.AndroidMover.TransferViewModel>(NavigationName.AndroidMoveProgress);
            RegisterForNavigation<View.AndroidMover.TransferView, ViewModel.AndroidMover.TransferViewModel>(NavigationName.ManageData2);
            RegisterForNavigation<View.AndroidMover.TransferCompleteView, ViewModel.AndroidMover.TransferCompleteViewModel>(NavigationName.DeviceManager_AndroidMover_TransferCompleteView);
            RegisterForNavigation<View.AndroidMover.TransferCompleteView, ViewModel.AndroidMover.TransferCompleteViewModel>(NavigationName.Module_DM_Complete);

            //WhatsApp
            RegisterForNavigation<View.WhatsAppManager.WhatsAppManagerHomeView, ViewModel.WhatsAppManager.WhatsAppManagerHomeViewModel>(NavigationName.DeviceManager_WhatsApp_HomeView);
            RegisterForNavigation<View.WhatsAppManager.WhatsAppManagerHomeView, ViewModel.WhatsAppManager.WhatsAppManagerHomeViewModel>(NavigationName.DataManager_WhatsAppManager);
            RegisterForNavigation<View.WhatsAppManager.WhatsAppManagerHomeView, ViewModel.WhatsAppManager.WhatsAppManagerHomeViewModel>(NavigationName.WhatsAppFunctionHost);
            RegisterForNavigation<View.WhatsAppManager.WhatsAppManagerHomeView, ViewModel.WhatsAppManager.WhatsAppManagerHomeViewModel>(NavigationName.FunctionSelect);
            RegisterForNavigation<View.WhatsAppManager.WhatsAppManagerHomeView, ViewModel.WhatsAppManager.WhatsAppManagerHomeViewModel>(NavigationName.DataManager_OverView);
            // The WhatsApp not connected page, also used for the two backup connection keys.
            RegisterForNavigation<View.WhatsAppManager.WhatsAppNotConnectView, ViewModel.WhatsAppManager.WhatsAppNotConnectViewModel>(NavigationName.DeviceManager_WhatsApp_NotConnectView);
            RegisterForNavigation<View.WhatsAppManager.WhatsAppNotConnectView, ViewModel.WhatsAppManager.WhatsAppNotConnectViewModel>(NavigationName.WhatsAppBackup);
            RegisterForNavigation<View.WhatsAppManager.WhatsAppNotConnectView, ViewModel.WhatsAppManager.WhatsAppNotConnectViewModel>(NavigationName.Whatsapp_Backup_Connect_Device);
            // The backup guide page is what the plain DataManager key opens.
            RegisterForNavigation<View.WhatsAppManager.Backup.BackupWhatsAppGuiderView, ViewModel.WhatsAppManager.Backup.BackupWhatsAppGuiderViewModel>(NavigationName.DeviceManager_WhatsApp_BackupWhatsAppGuiderView);
            RegisterForNavigation<View.WhatsAppManager.Backup.BackupWhatsAppGuiderView, ViewModel.WhatsAppManager.Backup.BackupWhatsAppGuiderViewModel>(NavigationName.DataManager);
            // The backup list view lives in the View.WhatsAppManager.Restroe namespace, while its
            // view model lives in ViewModel.WhatsAppManager.Restore; four keys reach it.
            RegisterForNavigation<View.WhatsAppManager.Restroe.WhatsAppBackupListView, ViewModel.WhatsAppManager.Restore.WhatsAppBackupListViewModel>(NavigationName.DeviceManager_WhatsApp_RestoreListView);
            RegisterForNavigation<View.WhatsAppManager.Restroe.WhatsAppBackupListView, ViewModel.WhatsAppManager.Restore.WhatsAppBackupListViewModel>(NavigationName.WhatsAppRestore);
            RegisterForNavigation<View.WhatsAppManager.Restroe.WhatsAppBackupListView, ViewModel.WhatsAppManager.Restore.WhatsAppBackupListViewModel>(NavigationName.WhatsAppRestoreFilePath);
            RegisterForNavigation<View.WhatsAppManager.Restroe.WhatsAppBackupListView, ViewModel.WhatsAppManager.Restore.WhatsAppBackupListViewModel>(NavigationName.WhatsApp_DataManager);
            // The Android not connected guide for WhatsApp, including the key for going to the
            // transfer device.
            RegisterForNavigation<View.WhatsAppManager.Guide.WAAndroidNotConnectView, ViewModel.WhatsAppManager.Guide.WAAndroidNotConnectViewModel>(NavigationName.DeviceManager_WhatsApp_AndroidNotConnectView);
            RegisterForNavigation<View.WhatsAppManager.Guide.WAAndroidNotConnectView, ViewModel.WhatsAppManager.Guide.WAAndroidNotConnectViewModel>(NavigationName.Whatsapp_Backup_Connect_Android_NotConnected);
            RegisterForNavigation<View.WhatsAppManager.Guide.WAAndroidNotConnectView, ViewModel.WhatsAppManager.Guide.WAAndroidNotConnectViewModel>(NavigationName.ConnectAndroid);
            RegisterForNavigation<View.WhatsAppManager.Guide.WAAndroidNotConnectView, ViewModel.WhatsAppManager.Guide.WAAndroidNotConnectViewModel>(NavigationName.WhatsApp_DataManager_To_TransferDevice);
            // WAAndroidConnectdView is paired with WAAndroidConnectedViewModel; PartitionSelect
            // and the transfer data key also resolve to it.
            RegisterForNavigation<View.WhatsAppManager.Guide.WAAndroidConnectdView, ViewModel.WhatsAppManager.Guide.WAAndroidConnectedViewModel>(NavigationName.DeviceManager_WhatsApp_AndroidConnectedView);
            RegisterForNavigation<View.WhatsAppManager.Guide.WAAndroidConnectdView, ViewModel.WhatsAppManager.Guide.WAAndroidConnectedViewModel>(NavigationName.Whatsapp_Backup_Connect_Android);
            RegisterForNavigation<View.WhatsAppManager.Guide.WAAndroidConnectdView, ViewModel.WhatsAppManager.Guide.WAAndroidConnectedViewModel>(NavigationName.PartitionSelect);
            RegisterForNavigation<View.WhatsAppManager.Guide.WAAndroidConnectdView, ViewModel.WhatsAppManager.Guide.WAAndroidConnectedViewModel>(NavigationName.WhatsApp_DataManager_To_TransferData);
            // Six keys open the WhatsApp transmission page, covering the transfer and backup start
            // keys, FunctionDetail and the options list step.
            RegisterForNavigation<View.WhatsAppManager.WhatsAppTransmissionVeiw, ViewModel.WhatsAppManager.WhatsAppTransmissionViewModel>(NavigationName.DeviceManager_WhatsApp_WhatsAppTransmissionVeiw);
            RegisterForNavigation<View.WhatsAppManager.WhatsAppTransmissionVeiw, ViewModel.WhatsAppManager.WhatsAppTransmissionViewModel>(NavigationName.Whatsapp_Transfer_Android_Start);
            RegisterForNavigation<View.WhatsAppManager.WhatsAppTransmissionVeiw, ViewModel.WhatsAppManager.WhatsAppTransmissionViewModel>(NavigationName.Whatsapp_Transfer_Start);
            RegisterForNavigation<View.WhatsAppManager.WhatsAppTransmissionVeiw, ViewModel.WhatsAppManager.WhatsAppTransmissionViewModel>(NavigationName.Whatsapp_Backup_Start);
            RegisterForNavigation<View.WhatsAppManager.WhatsAppTransmissionVeiw, ViewModel.WhatsAppManager.WhatsAppTransmissionViewModel>(NavigationName.FunctionDetail);
            RegisterForNavigation<View.WhatsAppManager.WhatsAppTransmissionVeiw, ViewModel.WhatsAppManager.WhatsAppTransmissionViewModel>(NavigationName.WhatsApp_DataManager_To_OptionsList);
            // Completion of a WhatsApp transmission, also reachable as SwitchFunction.
            RegisterForNavigation<View.WhatsAppManager.WTransmissionCompletedView, ViewModel.WhatsAppManager.WTransmissionCompletedViewModel>(NavigationName.DeviceManager_WhatsApp_WTransmissionCompletedView);
            RegisterForNavigation<View.WhatsAppManager.WTransmissionCompletedView, ViewModel.WhatsAppManager.WTransmissionCompletedViewModel>(NavigationName.SwitchFunction);
            // Restore data display, also opened by the DataPreview key.
            RegisterForNavigation<View.WhatsAppManager.Restroe.WhatsAppDataDisplayedView, ViewModel.WhatsAppManager.Restore.WhatsAppDataDisplayViewModel>(NavigationName.DeviceManager_WhatsApp_RestroeDataDisplayView);
            RegisterForNavigation<View.WhatsAppManager.Restroe.WhatsAppDataDisplayedView, ViewModel.WhatsAppManager.Restore.WhatsAppDataDisplayViewModel>(NavigationName.DataPreview);
            // Registration switches back to dialogs for restore: the restore check, password entry
            // under PassWordDialogWindow, and the restore confirmation.
            RegisterDialog<CheckWhatsAppRestoreView, CheckWhatsAppRestoreViewModel>(DialogWindowName.CheckWhatsAppRestoreView);
            RegisterDialog<InputRestoreWAPasswordView, InputRestoreWAPasswordViewModel>(DialogWindowName.PassWordDialogWindow);
            RegisterDialog<View.WhatsAppManager.Windows.RestoreTipView, ViewModel.WhatsAppManager.Windows.RestoreTipViewModel>(DialogWindowName.WhatsApp_RestoreConfirm);

            // The target device login prompt is the last dialog bound.
            RegisterDialog<View.WhatsAppManager.Windows.TargetDeviceLoginPrompt, ViewModel.WhatsAppManager.Windows.TargetDeviceLoginPromptViewModel>(DialogWindowName.TargetDeviceLoginPromptView);
        }
    }
}
