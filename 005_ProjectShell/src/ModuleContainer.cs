/*
 * Holds the shell's registrations for the Prism dependency container. App.RegisterTypes creates
 * this class and calls RegisterTypes on it with Prism's registry. OnRegisterTypes first registers
 * WindowBase as the dialog window type and one RegisterService object for IRegisterService. It
 * then pairs each dialog view with a view model under a DialogWindowName key, adds more
 * DialogWindowName keys that reuse views already paired, and finally pairs the navigation views
 * with NavigationName keys. Code that opens a dialog or navigates by one of these keys depends on
 * the pairing made here.
 */
using Module.Base;
using Module.Base.Activity.View;
using Module.Base.Activity.ViewModel;
using Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory;
using Module.Base.View.CommonControl.Guide;
using Module.Base.View.CommonControl.Guide.Step;
using Module.Base.View.DialogWindow;
using Module.Base.View.DialogWindow.Activation.Preferences;
using Module.Base.View.DialogWindow.Permission.Android;
using Module.Base.View.Limit;
using Module.Base.ViewModel.CommonControl.DataDisplayed.DisplayedCategory;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.Base.ViewModel.CommonControl.Guide.Step;
using Module.Base.ViewModel.DialogWindow;
using Module.Base.ViewModel.DialogWindow.Activation.Preferences;
using Module.Base.ViewModel.DialogWindow.Permission.Android;
using Module.Base.ViewModel.Limit;
using Module.Extract.ViewModel.GoogleBackup;
using Project.Enums.Control;
using Project.Shell.View;
using Project.Shell.View.AndroidGuide;
using Project.Shell.View.Activity;
using Project.Shell.View.Window;
using Project.Shell.ViewModel;
using Project.Shell.ViewModel.AndroidGuide;
using Project.Shell.ViewModel.Window;
using Project.Shell.ViewModel.Window.Activity;
using Service.DllResSvrLibrary;

namespace Project.Shell
{
    /// <summary>
    /// The RegisterDialogWindow, RegisterInstance, RegisterDialog and RegisterForNavigation helpers
    /// called below are inherited from ContainerBase or its ancestors.
    /// </summary>
    class ModuleContainer : ContainerBase
    {
        /// <summary>
        /// Left empty: all of this class's work is registration in OnRegisterTypes, and nothing is
        /// resolved or started here.
        /// </summary>
        public override void OnInitialized(Prism.Ioc.IContainerProvider containerProvider)
        {
           
        }

        public override void OnRegisterTypes()
        {
            // WindowBase is the only type passed to RegisterDialogWindow. Every dialog below is
            // given as a view type plus a view-model type.
            RegisterDialogWindow<Project.Shell.View.Window.WindowBase>();
            // A single RegisterService object is created at this point and registered for
            // IRegisterService, rather than a type for the container to construct.
            RegisterInstance<IRegisterService>(new RegisterService());

            // Each RegisterDialog call binds one view type and one view-model type to one
            // DialogWindowName value. That value is the identifier for the pair, and the same pair
            // may sit under several values.
            RegisterDialog<ExportFomatView, ExportFomatViewModel>(DialogWindowName.ExportFomatView);
            RegisterDialog<WhatsAppEncrytView, WhatsAppEncrytViewModel>(DialogWindowName.WhatsAppEncrytView);
            RegisterDialog<AboutView, AboutViewModel>(DialogWindowName.AboutView);
            RegisterDialog<ConfirmationView,ConfirmationViewModel> (DialogWindowName.ConfirmationView);         
            RegisterDialog<CheckUpdateView, CheckUpdateViewModel>(DialogWindowName.CheckUpdateView);
            RegisterDialog<UpdateView, UpdateViewModel>(DialogWindowName.UpdateView);
            RegisterDialog<SwitchLanguageView, SwitchLanguageViewModel>(DialogWindowName.SwitchLanguageView);
            RegisterDialog<OpenUsbDebugView, OpenUsbDebugViewModel>(DialogWindowName.OpenUsbDebugView);
            RegisterDialog<TrustAndroid, TrustAndroidViewModel>(DialogWindowName.TrustAndroid);
            RegisterDialog<MTPView, MTPViewModel>(DialogWindowName.MTPView);

            RegisterDialog<NotUSBConnectView, NotUSBConnectViewModel >(DialogWindowName.NotUSBConnectView);

            RegisterDialog<UnlockNotUSBConnectView, UnlockNotUSBConnectViewModel>(DialogWindowName.UnlockNotUSBConnectView);

            RegisterDialog<CheckPermissionView, CheckPermissionViewModel>(DialogWindowName.CheckPermissionView);

            RegisterDialog<PermissionRequestView, PermissionRequestViewModel>(DialogWindowName.PermissionRequestView);

            RegisterDialog<FRPOpenUsbDebugView, FRPOpenUsbDebugViewModel>(DialogWindowName.FRPOpenUsbDebugView);

            RegisterDialog<ChangeMesageAppView, ChangeMesageAppViewModel>(DialogWindowName.ChangeMesageAppView);

            RegisterDialog<RequestSuperuserView, RequestSuperuserViewModel>(DialogWindowName.RequestSuperuserView);

            RegisterDialog<SuperuserRefusedView, SuperuserRefusedViewModel>(DialogWindowName.SuperuserRefauseView);

            RegisterDialog<DeviceConnectionView, DeviceConnectionViewModel>(DialogWindowName.DeviceConnectionView);

            RegisterDialog<MainLimitView, MainLimitViewModel>(DialogWindowName.MainLimitView);

            RegisterDialog<CheckReasonView, CheckReasonViewModel>(DialogWindowName.CheckReasonView);

            RegisterDialog<CreateAlbumWindow, CreateAlbumWindowViewModel>(DialogWindowName.CreateAlbumWindow);

            RegisterDialog<PrefernecesView, PrefernecesViewModel>(DialogWindowName.PrefernecesView);

            RegisterDialog<ExpiredFeatureView, ExpiredFeatureViewModel>(DialogWindowName.ExpiredFeatureView);

            RegisterDialog<ReplaceProductView, ReplaceProductViewModel>(DialogWindowName.ReplaceProductView);


            RegisterDialog<ActiveView, ActiveViewModel>(DialogWindowName.ActiveView);

            RegisterDialog<CloseSecureFolderView, CloseSecureFolderViewModel>(DialogWindowName.CloseSecureFolderView);

            RegisterDialog<ItemCountLimitView, ItemCountLimitViewModel>(DialogWindowName.ItemCountLimitView);

            RegisterDialog<SelectBrandView, SelectBrandViewModel>(DialogWindowName.SelectBrandView);

            RegisterDialog<AppTipConfirmationView, AppTipConfirmationViewModel>(DialogWindowName.AppTipConfirmationView);

            RegisterDialog<ActivityView, ActivityViewModel>(DialogWindowName.ActivityView);

            RegisterDialog<SelectDeviceTypeView, SelectDeviceTypeViewModel>(DialogWindowName.SelectDeviceTypeView);

            RegisterDialog<AppleGuideView, AppleGuideViewModel>(DialogWindowName.AppleGuideView);

            RegisterDialog<AndroidGuideView, AndroidGuideViewModel>(DialogWindowName.AndroidGuideView);

            RegisterDialog<InputScreenPasscodeView, InputScreenPasscodeViewModel>(DialogWindowName.InputScreenPasscodeView);

            RegisterDialog<AppleTrustView, AppleTrustViewModel>(DialogWindowName.AppleTrustView);

            RegisterDialog<BackUpTipView, BackUpTipViewModel>(DialogWindowName.BackUpTipView);
            // The old-WhatsApp backup's dialogs (Module.Base's BackupAndroidWhatsApp).
            RegisterDialog<InstallOldWhatsAppView, SuperuserRefusedViewModel>(DialogWindowName.WhatsApp_InstallWhatsApp);
            // InstallOldWhatsAppView and OldWhatsAppPermissionView both use
            // SuperuserRefusedViewModel, as do SuperuserRefusedView and InstallAppTipView. A
            // change to that view model therefore reaches all four views.
            RegisterDialog<OldWhatsAppPermissionView, SuperuserRefusedViewModel>(DialogWindowName.WhatsApp_InstallWhatsAppPermission);
            // For the loading dialog the second type argument is DialogWindowBase, not a view
            // model named after the view.
            RegisterDialog<OldTipWhatsAppView, DialogWindowBase>(DialogWindowName.WhatsApp_Loading);

            RegisterDialog<CloseEncryptBackupView, CloseEncryptBackupViewModel>(DialogWindowName.CloseEncryptBackupView);

            RegisterDialog<CloseiCloudView, CloseiCloudViewModel>(DialogWindowName.CloseiCloudView);

            RegisterDialog<InstallEdgeView, InstallEdgeViewModel>(DialogWindowName.InstallEdgeView);

            // Module.Base's guides, permission steps and connection tips open the views above under
            // these names too.
            RegisterDialog<OpenUsbDebugView, OpenUsbDebugViewModel>(DialogWindowName.AndroidAllowTips);
            // Counting OpenUsbDebugView's own registration, seven keys lead to the same
            // OpenUsbDebugView and OpenUsbDebugViewModel pair. Editing that pair changes every one
            // of those dialogs.
            RegisterDialog<OpenUsbDebugView, OpenUsbDebugViewModel>(DialogWindowName.UsbDebuggingGuideOnlineWindow);
            RegisterDialog<OpenUsbDebugView, OpenUsbDebugViewModel>(DialogWindowName.WhatsApp_UsbDebug_Window_View);
            RegisterDialog<OpenUsbDebugView, OpenUsbDebugViewModel>(DialogWindowName.Common_NoDeviceLab);
            RegisterDialog<OpenUsbDebugView, OpenUsbDebugViewModel>(DialogWindowName.Dialog_UsbDevice);
            RegisterDialog<OpenUsbDebugView, OpenUsbDebugViewModel>(DialogWindowName.Dialog_UsbDebugging);
            // EnableMTPHelp reuses the MTPView pair that is also registered under the MTPView key.
            RegisterDialog<MTPView, MTPViewModel>(DialogWindowName.EnableMTPHelp);
            // Switch_DeletedDevice and Dialog_AuthorizeDevice both open TrustAndroid with
            // TrustAndroidViewModel, the same pair as the TrustAndroid key.
            RegisterDialog<TrustAndroid, TrustAndroidViewModel>(DialogWindowName.Switch_DeletedDevice);
            RegisterDialog<TrustAndroid, TrustAndroidViewModel>(DialogWindowName.Dialog_AuthorizeDevice);
            // InstallAppTipView is registered only under these three keys, each time with
            // SuperuserRefusedViewModel.
            RegisterDialog<InstallAppTipView, SuperuserRefusedViewModel>(DialogWindowName.InstallTransferToDeviceTipsWindow);
            RegisterDialog<InstallAppTipView, SuperuserRefusedViewModel>(DialogWindowName.Extract_GoogleBackup_Connect_Guide_HowToDebug_MIUI);
            RegisterDialog<InstallAppTipView, SuperuserRefusedViewModel>(DialogWindowName.Dialog_RemoteBlock);
            // Together with the CloseSecureFolderView key above, CloseSecureFolderView and its
            // view model now sit under three keys.
            RegisterDialog<CloseSecureFolderView, CloseSecureFolderViewModel>(DialogWindowName.Permission_MySecureSpace_Yuan);
            RegisterDialog<CloseSecureFolderView, CloseSecureFolderViewModel>(DialogWindowName.Dialog_CloseSecureFolder);
            // These four keys repeat the permission request, superuser request, superuser refused
            // and message-app pairs registered earlier under their own view names.
            RegisterDialog<PermissionRequestView, PermissionRequestViewModel>(DialogWindowName.Checking_Permission_Yuan);
            RegisterDialog<RequestSuperuserView, RequestSuperuserViewModel>(DialogWindowName.Superuser_Permission_Request_Yuan);
            RegisterDialog<SuperuserRefusedView, SuperuserRefusedViewModel>(DialogWindowName.Superuser_Permission_Refused_Yuan);
            RegisterDialog<ChangeMesageAppView, ChangeMesageAppViewModel>(DialogWindowName.Android_ChangeMesageApp);
            // The unavailable and assistant keys map back to the Android guide, the Apple guide
            // and the device-type picker. In each case the view model stays the one already paired
            // with that view.
            RegisterDialog<AndroidGuideView, AndroidGuideViewModel>(DialogWindowName.Dialog_AndroidUnAvailable);
            RegisterDialog<AndroidGuideView, AndroidGuideViewModel>(DialogWindowName.Dialog_AndroidAssistant);
            RegisterDialog<AppleGuideView, AppleGuideViewModel>(DialogWindowName.Dialog_AppleUnAvailable);
            RegisterDialog<SelectDeviceTypeView, SelectDeviceTypeViewModel>(DialogWindowName.Dialog_DeviceUnAvailable);
            // The passcode and trust-phone keys reuse InputScreenPasscodeView and AppleTrustView
            // with their usual view models.
            RegisterDialog<InputScreenPasscodeView, InputScreenPasscodeViewModel>(DialogWindowName.Dialog_InputPasscode);
            RegisterDialog<AppleTrustView, AppleTrustViewModel>(DialogWindowName.Dialog_TrustPhone);

            // Navigation registrations use NavigationName values, a set separate from the
            // DialogWindowName keys above. Home is MainView with MainViewModel.
            RegisterForNavigation<MainView, MainViewModel>(NavigationName.Home);

            // FlashGuideView, WipeRecoveryView and GuideStepView are each registered under the
            // NavigationName value of the same name.
            RegisterForNavigation<FlashGuideView, FlashGuideViewModel>(NavigationName.FlashGuideView);
            RegisterForNavigation<WipeRecoveryView, WipeRecoveryViewModel>(NavigationName.WipeRecoveryView);
            RegisterForNavigation<GuideStepView, GuideStepViewModel>(NavigationName.GuideStepView);
            //Do not merge this segment of code   
            #region Android       
            RegisterForNavigation<DisplayedAlbumPhotoView, DisplayedAlbumPhotoViewModel>(NavigationName.DisplayedAlbumPhotoView);
            // Within the Android region, each DisplayedXxx view is paired with its same-named view
            // model under the same-named NavigationName value, one entry per kind of displayed
            // data.
            RegisterForNavigation<DisplayedApkView, DisplayedApkViewModel>(NavigationName.DisplayedApkView);
            RegisterForNavigation<DisplayedCalendarView, DisplayedCalendarViewModel>(NavigationName.DisplayedCalendarView);
            RegisterForNavigation<DisplayedContactView, DisplayedContactViewModel>(NavigationName.DisplayedContactView);
            RegisterForNavigation<DisplayedDocumentView, DisplayedDocumentViewModel>(NavigationName.DisplayedDocumentView);
            RegisterForNavigation<DisplayedBooksView, DisplayedBooksViewModel>(NavigationName.DisplayedBooksView);
            RegisterForNavigation<DisplayedCallLogView, DisplayedCallLogViewModel>(NavigationName.DisplayedCallLogView);
            RegisterForNavigation<DisplayedChatView, DisplayedChatViewModel>(NavigationName.DisplayedChatView);
            RegisterForNavigation<DisplayedWhatsAppChatView, DisplayedWhatsAppChatViewModel>(NavigationName.DisplayedWhatsAppChatView);
            RegisterForNavigation<DisplayedMusicView, DisplayedMusicViewModel>(NavigationName.DisplayedMusicView);
            RegisterForNavigation<DisplayedRingtoneView, DisplayedRingtoneViewModel>(NavigationName.DisplayedRingtoneView);
            RegisterForNavigation<DisplayedZipView, DisplayedZipViewModel>(NavigationName.DisplayedZipView);
            RegisterForNavigation<DisplayedWiFiView, DisplayedWiFiViewModel>(NavigationName.DisplayedWiFiView);
            RegisterForNavigation<DisplayedCacheView, DisplayedCacheViewModel>(NavigationName.DisplayedCacheView);
            RegisterForNavigation<DisplayedRuningAppView, DisplayedRuningAppViewModel>(NavigationName.DisplayedRuningAppView);
            RegisterForNavigation<DisplayedVideoView, DisplayedVideoViewModel>(NavigationName.DisplayedVideoView);
            RegisterForNavigation<DisplayedGridView, DisplayedGridViewModel>(NavigationName.DisplayedGridView);
            RegisterForNavigation<DisplayedDataBooksView, DisplayedDataBooksViewModel>(NavigationName.DisplayedDataBooksView);
            RegisterForNavigation<DisplayedDataDocumentView, DisplayedDataDocumentViewModel>(NavigationName.DisplayedDataDocumentView);
            // DisplayedAppView and DisplayedApkView above are separate entries with separate view
            // models and separate NavigationName values.
            RegisterForNavigation<DisplayedAppView, DisplayedAppViewModel>(NavigationName.DisplayedAppView);
            #endregion
            //Do not merge this segment of code
        }
    }
}
