using Core.Samsung.Interface;
using Core.Samsung.Service;
using Module.Base;
using Module.Extract.View;
using Module.Extract.View.GoogleBackup;
using Module.Extract.View.GoogleBackup.WhatsApp;
using Module.Extract.View.SIMCard;
using Module.Extract.View.SystemBrokenPhone;
using Module.Extract.ViewModel;
using Module.Extract.ViewModel.GoogleBackup;
using Module.Extract.ViewModel.GoogleBackup.GoogleCloud;
using Module.Extract.ViewModel.GoogleBackup.WhatsApp;
using Module.Extract.ViewModel.SIMCard;
using Module.Extract.Tool;
using Module.Extract.ViewModel.SystemBrokenPhone;
using Prism.Ioc;
using Service.Google;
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
            // The Google service these pages take (the recover and device manager modules resolve
            // the same one).
            if (!IsRegistered<IGoogle>())
            {
                RegisterInstance<IGoogle>(new GoolgeRestoreServer());
            }
            RegisterForNavigation<GoogleAccountLoginView, GoogleCloudViewModel>(NavigationName.GoogleBackup);
            RegisterForNavigation<GoogleAccountLoginView, GoogleCloudViewModel>(NavigationName.GoogleCloudSelectTypePanel);
            RegisterForNavigation<GoogleAccountLoginView, GoogleCloudViewModel>(NavigationName.ExtractGoogleUserViewToSwitchFunction);
            RegisterForNavigation<GoogleBackupHomeView, GoogleUserinfoViewModel>(NavigationName.GoogleCloudSwitchPanel);
            RegisterForNavigation<GoogleBackupHomeView, GoogleUserinfoViewModel>(NavigationName.ExtractGoogleWhatsAppListViewToGoogleUserListView);
            RegisterForNavigation<WhatsAppDataListView, WhatsAppDataListViewModel>(NavigationName.ExtractGoogleUserViewToFileCheckViewView);
            RegisterForNavigation<WhatsAppDataListView, WhatsAppDataListViewModel>(NavigationName.Extract_GoogleBackupSelectGoogle);
            RegisterForNavigation<WhatsAppDataListView, WhatsAppDataListViewModel>(NavigationName.PopupWindow_Extact_WhatApp);
            RegisterForNavigation<WhatsAppDetailView, WhatsAppDetailViewModel>(NavigationName.ExtractGoogleWhatsAppListViewToGoogleDataListView);
            RegisterForNavigation<WhatsAppDetailView, WhatsAppDetailViewModel>(NavigationName.Extract_GoogleWhatsAppDetail);
            RegisterForNavigation<ExtractTransferView, ExtractTransferViewModel>(NavigationName.Extract_GoogleWhatsAppExport);
            RegisterForNavigation<CompleteView, CompleteViewModel>(NavigationName.WebPage_ExtractGoogleBackupComplete);
            RegisterDialog<FilterCallLogWindow, Module.Base.ViewModel.DialogWindow.Permission.Android.SuperuserRefusedViewModel>(DialogWindowName.FilterCallLogWindow);
            RegisterDialog<DialogWhatsPasswordView, DialogWhatsPasswordViewModel>(DialogWindowName.DialogWhatsPassword);
            RegisterDialog<DefaultCallAppView, Module.Base.ViewModel.DialogWindow.Permission.Android.SuperuserRefusedViewModel>(DialogWindowName.Android_Setting_Default_Call);
            // The permission check on the phone that received the call logs (parameter under apiLevelRef).
            RegisterDialog<Module.Base.View.DialogWindow.Permission.Android.CheckPermissionView, Module.Base.ViewModel.DialogWindow.Permission.Android.CheckPermissionViewModel>(DialogWindowName.Android_Tip);

            // SIM card: connect, read, transfer and its result.
            RegisterInstance<ISIMDataService>(new SIMDataService());
            RegisterForNavigation<SIMCardMainView, SIMCardMainViewModel>(NavigationName.SIM);
            RegisterForNavigation<SIMCardMainView, SIMCardMainViewModel>(NavigationName.SIMCardMain);
            RegisterForNavigation<SIMCardMainView, SIMCardMainViewModel>(NavigationName.WebPage_ExtractFunction);
            RegisterForNavigation<AndroidNotConnectView, AndroidNotConnectViewModel>(NavigationName.AndroidNotConnect);
            RegisterForNavigation<AndroidConnectedView, AndroidConnectedViewModel>(NavigationName.AndroidConnected);
            RegisterForNavigation<SIMDataDisplayedView, SIMDataDisplayedViewModel>(NavigationName.SIMDataDisplayed);
            RegisterForNavigation<SIMTransmissionView, SIMTransmissionViewModel>(NavigationName.TransferConfirm);
            RegisterForNavigation<SIMTransmissionCompleteView, SIMTransmissionCompleteViewModel>(NavigationName.WebPage_ExtractTransferComplete);

            // Broken phone: the data types, the phone's model, its firmware's download, download
            // mode, the flash and its result.
            RegisterForNavigation<PhoneBreakHomeView, PhoneBreakHomeViewModel>(NavigationName.ExtractPhone);
            RegisterForNavigation<PhoneBreakHomeView, PhoneBreakHomeViewModel>(NavigationName.PhoneBreakHomeView);
            // The recover module's pages go back here when entered from the broken-phone flow.
            RegisterForNavigation<PhoneBreakHomeView, PhoneBreakHomeViewModel>(NavigationName.ExcractSelectAndroidPhone);
            RegisterForNavigation<PhoneBreakHomeView, PhoneBreakHomeViewModel>(NavigationName.Phone_SwitchFunction);
            // The model page goes back here.
            RegisterForNavigation<PhoneBreakHomeView, PhoneBreakHomeViewModel>(NavigationName.ChooseModel);
            RegisterForNavigation<RepairSystemBrandView, RepairSystemBrandViewModel>(NavigationName.OemUnlockGuideView);
            RegisterForNavigation<RepairSystemBrandView, RepairSystemBrandViewModel>(NavigationName.DataTransferSelect);
            RegisterForNavigation<RepairSystemBrandView, RepairSystemBrandViewModel>(NavigationName.SystemRepairOne);
            RegisterForNavigation<WebDownloadAndroidRomView, WebDownloadAndroidRomViewModel>(NavigationName.WebDownloadSearch);
            RegisterForNavigation<DownloadAndroidRomView, DownloadAndroidRomViewModel>(NavigationName.DownloadConfirm);
            RegisterForNavigation<DownloadAndroidRomCompleteView, DownloadAndroidRomCompleteViewModel>(NavigationName.DownloadRomCompletedView);
            RegisterForNavigation<DownloadAndroidRomCompleteView, DownloadAndroidRomCompleteViewModel>(NavigationName.PhoneNoNetworkView);
            RegisterForNavigation<DownloadAndroidRomCompleteView, DownloadAndroidRomCompleteViewModel>(NavigationName.TransferResult);
            RegisterForNavigation<DownloadAndroidRomCompleteView, DownloadAndroidRomCompleteViewModel>(NavigationName.ExtractAndroidConnectPhone);
            RegisterForNavigation<RecoveryGuideView, RecoveryGuideViewModel>(NavigationName.DisconnectAndroidDevice);
            RegisterForNavigation<FlashRomView, FlashRomViewmodel>(NavigationName.TransferPossibility);
            RegisterForNavigation<FlashRomView, FlashRomViewmodel>(NavigationName.RepairFlashVerifyView);
            // The guides' next page after the firmware is at hand.
            RegisterForNavigation<FlashRomView, FlashRomViewmodel>(NavigationName.SamErrorDownload);
            RegisterForNavigation<FlashRomView, FlashRomViewmodel>(NavigationName.ExtractAndroidSelectData);
            RegisterForNavigation<FlashRomCompleteView, FlashRomCompleteViewModel>(NavigationName.FlashRomComplete);
            // The Samsung services the download and flash pages take (the repair module registers
            // the same ones).
            if (!IsRegistered<ISamsungService>())
            {
                RegisterInstance<ISamsungService>(new SamsungService());
            }
            if (!IsRegistered<IFlashRomService>())
            {
                RegisterInstance<IFlashRomService>(new FlashService());
            }
        }
    }
}
