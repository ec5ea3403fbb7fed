/*
 * Registers the recovery module's dialogs and navigable pages through ContainerBase's helpers,
 * keying dialogs by DialogWindowName and pages by NavigationName. Many pages are registered under
 * several names, so different flows can reach the same view. For those, only one registration
 * names a view model type and the others give the view alone. OnInitialized does no work, so
 * OnRegisterTypes does all of the module's setup.
 */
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
    public class ModuleContainerRecover : ContainerBase
    {
        public override void OnInitialized(IContainerProvider containerProvider)
        {

        }
        public override void OnRegisterTypes()
        {
            // Dialogs are opened by dialog window name, not through region navigation.
            RegisterDialog<SDCardNotSupportView, SDCardNotSupportViewModel>(DialogWindowName.Recover_SDCardNotSupport);
            // InvalidDisk and NotifyAboutCallsManualBackup use the plain DialogWindowBase as their
            // view model, so these two dialogs behave only as that base class does.
            RegisterDialog<InvalidDiskView, Module.Base.ViewModel.DialogWindow.DialogWindowBase>(DialogWindowName.InvalidDisk);
            RegisterDialog<ChooseDeviceWindowView, ChooseDeviceWindowViewModel>(DialogWindowName.ChooseDeviceWindow);
            RegisterDialog<NotifyAboutCallsManualBackupView, Module.Base.ViewModel.DialogWindow.DialogWindowBase>(DialogWindowName.NotifyAboutCallsManualBackup);
            // The app-install tip view is paired with the superuser-refused permission view model
            // under the RecoverAppInstall name.
            RegisterDialog<Module.Base.View.DialogWindow.InstallAppTipView, Module.Base.ViewModel.DialogWindow.Permission.Android.SuperuserRefusedViewModel>(DialogWindowName.RecoverAppInstall);
            // The phone permission check (Module.Base's dialog, which reads its parameter under
            // apiLevelRef) is opened under these names.
            RegisterDialog<Module.Base.View.DialogWindow.Permission.Android.CheckPermissionView, Module.Base.ViewModel.DialogWindow.Permission.Android.CheckPermissionViewModel>(DialogWindowName.Permission);
            // The same view and view model pair is registered a second time under
            // cCheckPermissionDialog, so either dialog name opens the same permission check.
            RegisterDialog<Module.Base.View.DialogWindow.Permission.Android.CheckPermissionView, Module.Base.ViewModel.DialogWindow.Permission.Android.CheckPermissionViewModel>(DialogWindowName.cCheckPermissionDialog);

            // Each name a page navigates to must be registered here, or RequestNavigate with that
            // name finds no view to create; a page reached under several names is registered
            // under each.
            RegisterForNavigation<MainView, MainViewModel>(NavigationName.Recover_MainView);
            // The not-connected page answers to USBConnect, RecoverConnectView and UnConnectView,
            // and the connected page answers to SwitchMain and ConnectTipView.
            RegisterForNavigation<AndroidNotConnectView, AndroidNotConnectViewModel>(NavigationName.USBConnect);
            RegisterForNavigation<AndroidNotConnectView>(NavigationName.RecoverConnectView);
            RegisterForNavigation<AndroidConnectedView, AndroidConnectedViewModel>(NavigationName.SwitchMain);
            // The extract module's broken-phone flow opens these after the flash.
            RegisterForNavigation<AndroidNotConnectView, AndroidNotConnectViewModel>(NavigationName.UnConnectView);
            RegisterForNavigation<AndroidConnectedView, AndroidConnectedViewModel>(NavigationName.ConnectTipView);
            // The WhatsApp data display page is reachable as WRAnalysis or cWhatsAppSelectData,
            // and the import page as RecoverWhatsApp.
            RegisterForNavigation<WhatsAppDataDisPlayView, WhatsAppDataDisPlayViewModel>(NavigationName.WRAnalysis);
            RegisterForNavigation<WhatsAppDataDisPlayView>(NavigationName.cWhatsAppSelectData);
            RegisterForNavigation<WhatsAppDataImportView, WhatsAppDataImportViewModel>(NavigationName.RecoverWhatsApp);
            RegisterForNavigation<FailurePromptView, FailurePromptViewModel>(NavigationName.FailurePromptView);
            RegisterForNavigation<SelectionFunctionView, SelectionFunctionViewModel>(NavigationName.Recover_SelectionFunction);

            // The WhatsApp recovery main page answers to four names (cWhatsApp, WhatsApp_Main,
            // RecoverMain, RecoverStepPage), and only the first registration names its view model.
            RegisterForNavigation<WRMainView, WRMainViewModel>(NavigationName.cWhatsApp);
            RegisterForNavigation<WRMainView>(NavigationName.WhatsApp_Main);
            RegisterForNavigation<WRMainView>(NavigationName.RecoverMain);
            RegisterForNavigation<WRMainView>(NavigationName.RecoverStepPage);
            // The deep recovery main page takes three names, and each of the four root pages
            // (check, not rooted, rooting, root failed) has exactly one.
            RegisterForNavigation<DRMainView, DRMainViewModel>(NavigationName.cDeepRecover);
            RegisterForNavigation<DRMainView>(NavigationName.DR_Main);
            RegisterForNavigation<DRMainView>(NavigationName.DR_Option);
            RegisterForNavigation<DRCheckRootView, DRCheckRootViewModel>(NavigationName.DR_CheckRoot);
            RegisterForNavigation<DRNotRootView, DRNotRootViewModel>(NavigationName.DR_DoRooted);
            RegisterForNavigation<DRRootingView, DRRootingViewModel>(NavigationName.Recover_Deep_Root_Rooting);
            RegisterForNavigation<DRRootFailedView, DRRootFailedViewModel>(NavigationName.Recover_Deep_Root_RootFailed);

            // The quick recovery main page is reachable under three names and its data display
            // page under two, BackUpRecord_DC and cSelectData.
            RegisterForNavigation<QRMainView, QRMainViewModel>(NavigationName.cQuickRecover);
            RegisterForNavigation<QRMainView>(NavigationName.QR_Main);
            RegisterForNavigation<QRMainView>(NavigationName.QR_Option);
            RegisterForNavigation<QRDataDisplayedView, QRDataDisplayedViewModel>(NavigationName.BackUpRecord_DC);
            RegisterForNavigation<QRDataDisplayedView>(NavigationName.cSelectData);

            // SD card recovery pages: the main page under two names, then not-connected, its help,
            // connected and data display under one each. AllCategoryView is registered with no
            // view model type.
            RegisterForNavigation<SRMainView, SRMainViewModel>(NavigationName.cSDCard);
            RegisterForNavigation<SRMainView>(NavigationName.SD_Card_RecoverView);
            RegisterForNavigation<SRNotConnectView, SRNotConnectViewModel>(NavigationName.SD_Card_RecoverView_NotConnected);
            RegisterForNavigation<SRNotConnectedHelpView, SRNotConnectedHelpViewModel>(NavigationName.SD_Card_RecoverView_NotConnectedHelp);
            RegisterForNavigation<SRConnectedView, SRConnectedViewModel>(NavigationName.SD_Card_RecoverView_Connected);
            RegisterForNavigation<SRDataDisplayedView, SRDataDisplayedViewModel>(NavigationName.cSDCardSelectData);
            RegisterForNavigation<AllCategoryView>(NavigationName.Recover_SDCard_AllCategory);

            // The transfer page answers to QP_DataTransfer, ExtractPage and ExtractDetailPage.
            // Navigating to Frame_NavigationStartMenu opens the recovery completion page.
            RegisterForNavigation<RecoverTransmissionView, RecoverTransmissionViewModel>(NavigationName.QP_DataTransfer);
            RegisterForNavigation<RecoverTransmissionView>(NavigationName.ExtractPage);
            RegisterForNavigation<RecoverTransmissionView>(NavigationName.ExtractDetailPage);
            RegisterForNavigation<RecoverCompleteView, RecoverCompleteViewModel>(NavigationName.Frame_NavigationStartMenu);
            // The WhatsApp guide page is registered under both CounterfeitingDetection and
            // WhatsApp_BackStep1.
            RegisterForNavigation<RecoverWhatsAppGuiderView, RecoverWhatsAppGuiderViewModel>(NavigationName.CounterfeitingDetection);
            RegisterForNavigation<RecoverWhatsAppGuiderView>(NavigationName.WhatsApp_BackStep1);
        }
    }
}
