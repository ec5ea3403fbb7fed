/*
 * Runs the Google-backup transfer while showing progress, then hands the result to the finish
 * page. On navigation it disables the function buttons, casts the shared ExtractModuleParameter
 * and calls StartTransfer. StartTransfer subscribes to the injected IGoogle service's progress and
 * completion events, then starts either a transfer to the Android device or an extraction to the
 * PC. The completion handler unsubscribes both events, stores the success flag on the parameter
 * and navigates to the Google backup complete page, which reads that flag.
 */
using Module.Base.Enums;
using Module.Base.ViewModel.Transmisstion;
using Prism.Mvvm;
using Project.Enums.Control;
using Project.Events;
using Project.Events.FunctionButton;
using System;
using Project.Enums.Data;
using Module.Extract.Model;
using Prism.Events;
using Service.Google;
using Utilities.Common;
using Utilities.Extensions;
using Utilities.AppTool;

namespace Module.Extract.ViewModel.GoogleBackup
{
    public class ExtractTransferViewModel : TransmissionBaseViewModel
    {
        #region Private Member
        /// <summary>
        /// Injected Google service whose events drive the progress bar and the end of the transfer.
        /// </summary>
        private readonly IGoogle _goolgeRetore;
        Model.ExtractModuleParameter extract;
        #endregion

        #region Construct
         public ExtractTransferViewModel(IGoogle goolgeRetore)
        {
            _goolgeRetore = goolgeRetore;
        }
        #endregion

        #region Public Method
       
        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(false);
            extract = (ExtractModuleParameter)(object)ModuleParameter;
            StartTransfer();
        }

        /// <summary>
        /// Start Transmisstion Action
        /// </summary>
        public override void StartTransfer()
        {
            // Resets the progress value and the tip, formatted with 0, before any progress event
            // arrives.
            TransmissionProgress = 0.00d;
            TransmissionProgressTip = GetResourceValue("Extract_Transfer_Proresstip").Format(0);
            IsWaittingAnimation = false;         
            bool isErasing = false;
            // Only SocialData extractions pass isErasing as true to the device transfer.
            if (extract.googleParameter.extractType == ExtractDataType.SocialData)
            {
                isErasing = true;
            }
            TransmissionTitle = GetResourceValue("Extract_Transfer_Title");
            TransmissionTip = GetResourceValue("Extract_Transfer_Tip");
            TransmissionWarning = GetResourceValue("Extract_Transfer_Note");
            // Handlers are attached on each start and removed in the completion handler, which
            // keeps a later start from stacking a second subscription after a finished run.
            _goolgeRetore.ProgressValueEvent += _goolgeRetore_ProgressValueEvent1;
            _goolgeRetore.CompleteEvent += _goolgeRetore_CompleteEvent;
            switch (extract.googleParameter.transferType)
            {
                case TransferType.Transfer:
                    // The device transfer uses the device IP and serial;
                    // CurrentGoogleBackup?.BackupPath passes null when no backup is set.
                    _goolgeRetore.TransferDataToAndroid(extract._currentDevice.IP,
                        extract._currentDevice.SerialNumber,
                        extract.googleParameter.TransferData,
                        isErasing,
                        extract.googleParameter.CurrentGoogleBackup?.BackupPath);
                    break;
                case TransferType.ExtractTransfer:
                    // The PC extraction sends the extract type and the social detail model instead
                    // of device details.
                    _goolgeRetore.TransferFileToPC(extract.googleParameter.extractType, extract.googleParameter.TransferData, extract.googleParameter.socialDetailModel);
                    break;
            }
        }
        private void _goolgeRetore_ProgressValueEvent1(string msg, double progress)
        {
            TransmissionProgress = progress;
            // Progress is shown with two decimals; for example, 37.5 appears as 37.50 in the tip.
            TransmissionProgressTip = GetResourceValue("Extract_Transfer_Proresstip").Format(progress.ToString("f2"));
        }
        #endregion
        #region Event Handle
        /// <summary>
        /// On Stop Command
        /// </summary>
        public override void OnCommandStop()
        {
        }
        #endregion
        private void _goolgeRetore_CompleteEvent(bool msg)
        {
            // For device transfers that included call logs, the default-call settings dialog opens
            // before this page is left.
            if (extract.googleParameter.TransferData.ContainsKey(DataCategory.Call_Log) && extract.googleParameter.transferType == TransferType.Transfer)
            {
                OpenDialogWindow(DialogWindowName.Android_Setting_Default_Call, "", true);
            }
            _goolgeRetore.ProgressValueEvent -= _goolgeRetore_ProgressValueEvent1;
            _goolgeRetore.CompleteEvent -= _goolgeRetore_CompleteEvent;
            // Stored on the shared parameter before navigating, so the complete page reads the
            // final outcome in its OnNavigatedTo.
            extract.IsTransferSuccess = msg;
            RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.WebPage_ExtractGoogleBackupComplete);
        }
    }
}
