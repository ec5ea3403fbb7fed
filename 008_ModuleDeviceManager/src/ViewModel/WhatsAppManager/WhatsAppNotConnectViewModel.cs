/*
 * Drives the page where the user picks source and target devices for a WhatsApp backup or
 * transfer, reading a WhatsAppManagerParameter from the module parameter. OnNavigatedTo must run
 * first: it resets loading, stores the parameter and shows the navigation bar buttons. On Next,
 * the selected devices are copied into that shared parameter and the function type picks the path.
 * Backup checks that the source has WhatsApp, then navigates. Transfer checks registration, then
 * runs further device checks on a background task before navigating, using IsLoading to block
 * repeat clicks.
 */
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.DeviceManager.Model;
using Module.Base.Utilities;
using Module.DeviceManager.Resources.Languages;
using Prism.Mvvm;
using Prism.Regions;
using Project.Enums.Control;
using NavigateName = Project.Enums.Control.NavigationNames;
using Project.Enums.Control.ConfirmWindow;
using Service.Apple;
using System;
using System.Threading.Tasks;
using Utilities;
using Utilities.ThreadInvoke;
namespace Module.DeviceManager.ViewModel.WhatsAppManager
{
    public class WhatsAppNotConnectViewModel:DoubleDeviceNotConnectViewModel
    {
        /// <summary>
        /// Assigned in OnNavigatedTo; OnNext and GoWhatsAppToDevice read and write it, so they
        /// depend on navigation having happened first.
        /// </summary>
        private WhatsAppManagerParameter Parameter;
        private bool isLoading;
        /// <summary>
        /// True while the transfer checks run on the background task; OnNext returns early while it
        /// is set.
        /// </summary>
        public bool IsLoading { get { return isLoading; } set { SetProperty(ref isLoading, value); } }

        /// <summary>
        /// Backup and Transfer have their own title keys, Restore maps to an empty key, and any
        /// other type falls back to the transfer title.
        /// </summary>
        protected override string TitleKey => (ModuleParameter as WhatsAppManagerParameter).FunctionType == WhatsAppFunctionType.Backup ? "DoubleConnect_Android_Tip" :
           (ModuleParameter as WhatsAppManagerParameter).FunctionType == WhatsAppFunctionType.Transfer ? "DoubleConnect_Title" : (ModuleParameter as WhatsAppManagerParameter).FunctionType == WhatsAppFunctionType.Restore ? "" :
           "DoubleConnect_Title";

        /// <summary>
        /// Any function type not listed falls back to the backup label.
        /// </summary>
        protected override string ButtonContentKey => (ModuleParameter as WhatsAppManagerParameter).FunctionType == WhatsAppFunctionType.Backup ? "Button_Backup" : (ModuleParameter as WhatsAppManagerParameter).FunctionType == WhatsAppFunctionType.Transfer ? "Button_Transfer" : (ModuleParameter as WhatsAppManagerParameter).FunctionType == WhatsAppFunctionType.Restore ? "Button_Restore" : "Button_Backup";

        protected override EnumTransferType TransferType => (ModuleParameter as WhatsAppManagerParameter).TransferType;

        protected override void OnNext()
        {
            // Ignores the click when the base class marks the call invalid or a transfer check is
            // still in progress.
            if (IsCurrentMethodCallInvalid)
                return;
            if (IsLoading)
                return;
            // These values are written before branching so the next page can read them from the
            // shared parameter; backup later replaces the serial with the source serial.
            Parameter.TargetDevice = TargetSelectedDevice;
            Parameter.SourceDevice = SourceSelectedDevice;
            Parameter.SerialNumber = TargetDeviceSerialNumber;
            switch (Parameter.FunctionType)
            {
                case WhatsAppFunctionType.Backup:
                    // Without WhatsApp on the source, a tip is shown and the page stays put; the
                    // action is tracked only when the window returns true.
                    if (!SourceSelectedDevice.CheckHasInstallWhatsApp())
                    {
                        if (OpenConfirmationWindow(GetResourceValue("WhatsApp_Restore_InstallTip"), ConfirmWindowButtonType.Ok))
                        {
                            TracingUserAction.Instance.SubmitAction(EventCategory.BackupWhatsApp, EventAction.BtnClicked, "From: Back Up WhatsApp");
                        }
                        return;
                    }
                    // The reported count is the number of source devices, not a data amount.
                    TracingUserAction.Instance.SubmitAction(EventCategory.WhatsAppBackupToDevice, EventAction.OpenDM_WhatsApp_BackupToDevice, "Source: " + SourceSelectedDevice.Model + "; Quality: " + SourceAllDevice.Count);
                    Parameter.SerialNumber = SourceDeviceSerialNumber;
                    RequestNavigate("DataManager_SwitchFunction", NavigationName.DataManager);
                    break;
                case WhatsAppFunctionType.Transfer:
                    GoWhatsAppToDevice();
                    break;
                // Restore and unknown types do nothing on this page.
                case WhatsAppFunctionType.Restore:
                    break;
                default:
                    break;
            }

        }

        private void GoWhatsAppToDevice()
        {
            // An iPhone source checks registration for the computer-to-phone page with the target
            // serial, or an empty string when there is no target; other sources check the Android
            // page without a serial.
            if (SourceSelectedDevice.IsiPhone)
            {
                if (!CheckIsRegisted(PageType.WhatsAppComputerToPhone, Parameter.TargetDevice == null ? "" : Parameter.TargetDevice.SerialNumber))
                {
                    return;
                }
            }
            else
            {
                if (!CheckIsRegisted(PageType.WhatsAppComputerToAndroid))
                {
                    return;
                }
            }
            TracingUserAction.Instance.SubmitAction(EventCategory.WhatsApp, EventAction.OpenDM_WhatsAppToDevice, "Source:" + SourceSelectedDevice.Model + ";Target" + TargetSelectedDevice.Model);
            // Set before the task starts so clicks during the checks are ignored; each early exit
            // clears it, and so does the completion callback.
            IsLoading = true;
            FunctionInvoke.InvokeByTaskFactory(() =>
            {
                // Order of checks: WhatsApp on the source, then for an iPhone source the backup
                // encryption and WhatsApp on the target. Non-iPhone sources skip the last two
                // checks.
                if (!SourceSelectedDevice.CheckHasInstallWhatsApp())
                {
                    string tipmsg = GetResourceValue(SourceSelectedDevice.IsiPhone ? WhatsAppRestoreResources.WhatsApp_Source_iOS_No_Install_Whatsapp : WhatsAppRestoreResources.WhatsApp_Source_No_Install_Whatsapp);
                    if (OpenConfirmationWindow(tipmsg, ConfirmWindowButtonType.Ok))
                    {
                        TracingUserAction.Instance.SubmitAction(EventCategory.BackupWhatsApp, EventAction.BtnClicked, "From: WhatsApp to Device");
                    }
                    IsLoading = false;
                    return;
                }
                if (SourceSelectedDevice.IsiPhone)
                {

                    // An encrypted backup on the source iPhone stops the transfer, and the device
                    // name is formatted into the prompt.
                    if (AppleDeviceManager.Instance.GetAppleDevice(SourceSelectedDevice.SerialNumber).GetDeviceBackUpEncryption())
                    {
                        TracingUserAction.Instance.SubmitAction(EventCategory.WhatsApp, EventAction.WhatsAppToDevice_Source_BackUpEncryption);
                        string tipfrm = string.Format(GetResourceValue(WindowsTipResources.PromptWindow_UnsetBackupEncryption), SourceSelectedDevice.DeviceName);
                        OpenConfirmationWindow(tipfrm, ConfirmWindowButtonType.Ok);
                        IsLoading = false;
                        return;
                    }
                    else
                    {
                        if (!TargetSelectedDevice.CheckHasInstallWhatsApp())
                        {
                            string msg = GetResourceValue(WhatsAppRestoreResources.WhatsApp_Target_No_Install_Whatsapp);
                            if (OpenConfirmationWindow(msg, ConfirmWindowButtonType.Ok))
                            {
                                TracingUserAction.Instance.SubmitAction(EventCategory.BackupWhatsApp, EventAction.BtnClicked, "From: WhatsApp to Device");
                            }
                            IsLoading = false;
                            return;
                        }
                    }
                }
                // Reached only when every check for this source type passes.
                RequestNavigate(NavigateName.DataManager_SwitchFunction, NavigationName.DataManager);
            }, 0, TaskCreationOptions.None, null, final => IsLoading = false);

        }



        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            IsLoading = false;
            // The explicit cast throws if the module parameter is not a WhatsAppManagerParameter.
            Parameter = (WhatsAppManagerParameter)ModuleParameter;
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
        }


        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            // After the base handling, back requests the DataManager_SwitchFunction navigation
            // with the DataManager overview name instead of a plain history step.
            RequestNavigate("DataManager_SwitchFunction", NavigationName.DataManager_OverView);
        }
    }
}
