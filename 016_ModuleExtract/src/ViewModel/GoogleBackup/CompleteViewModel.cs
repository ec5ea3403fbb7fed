/*
 * Drives the finish page of a Google-backup extraction: on arrival it re-enables the function
 * buttons, takes the shared ExtractModuleParameter, sets button captions and the result text, and
 * records a tracking event for the outcome. The outcome comes from two sources:
 * extract.IsTransferSuccess, set by the transfer page before it navigates here, and the counts in
 * ResultDataManager.Instance, where ResultList is used as the failed items. Button handlers branch
 * on transferType (Transfer to a device, or ExtractTransfer to the PC) and on success. Each
 * handler submits a tracking action, then opens a folder or navigates back through BackNavgation,
 * which marks googleParameter.isBack.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Core.Tracing.Enum;
using Module.Base.Enums;
using Module.Base.Model.Parameter;
using Module.Base.Model.Parameter.Dialog;
using Module.Base.Model.Parameter.Dialog.Permission;
using Module.Base.Utilities;
using Module.Base.ViewModel.Complete;
using Module.Extract.Model;
using Prism.Commands;
using Prism.Events;
using Project.Enums.Control;
using Project.Enums.Data;
using Project.Events.FunctionButton;
using Service.Google.Enums;
using Utilities.AppTool;
using Utilities.Common;
using Key = Utilities.Common.Key;
using Utilities.Config;
using Utilities.WPF;
using Utilities.WPF.UI;
using Utilities.Extensions;
using Module.Extract.Enums;
using System;

namespace Module.Extract.ViewModel.GoogleBackup
{
    public class CompleteViewModel : CompletedBaseViewModel
    {
        /// <summary>
        /// Shared module parameter, cast once in OnNavigatedTo; most other members dereference it,
        /// so they cannot run before navigation has set it.
        /// </summary>
        Model.ExtractModuleParameter extract;
        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Re-enables the function buttons, which the transfer page disabled by publishing
            // false on the same event when it started.
            GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(true);
            // Throws if ModuleParameter is not an ExtractModuleParameter; it must come before
            // InitionPanel and TraceDateCommit, which both read extract.
            extract = (ExtractModuleParameter)(object)ModuleParameter;
            InitionPanel();
            TraceDateCommit();
        }

        /// <summary>
        /// Left button: after a successful PC extraction it opens the export folder and stays on
        /// this page; after a successful device transfer it goes back; on failure it records a
        /// retry, tagged PC or Device by transfer type, and also goes back.
        /// </summary>
        public override void OnCommandLeftButton()
        {
            if (extract.IsTransferSuccess)
            {
                if (extract.googleParameter.transferType == TransferType.ExtractTransfer)
                {
                    ModuleParameter.SubmitAction(EventAction.Tap_Button, TrackingLableType.Parameter_Choose, Key.PC, Key.Check);                   
                    // Opens ExportBase.ExportPath in the file browser; the early return keeps
                    // BackNavgation from running, so the user stays on the result page.
                    Utilities.Win32.WindowsTool.OpenInFolder(Service.Export.ExportService.ExportBase.ExportPath, "");
                    return;
                }
                ModuleParameter.SubmitAction(EventAction.Tap_Button, TrackingLableType.Parameter_Choose, Key.Device, Key.Done);
                BackNavgation();
            }
            else
            {
                string isPC;
                if (extract.googleParameter.transferType == TransferType.ExtractTransfer)
                {
                    isPC = Key.PC;
                }
                else
                {
                    isPC = Key.Device;
                }
                ModuleParameter.SubmitAction(EventAction.Tap_Button, TrackingLableType.Parameter_Choose, isPC, Key.Try);
                BackNavgation();
            }
        }

        /// <summary>
        /// Right button: for PC extraction it records Done or Try and goes back whatever the
        /// outcome; for a device transfer it goes back on success, but on failure it opens the
        /// configured handler folder in Explorer instead of navigating.
        /// </summary>
        public override void OnCommandRightButton()
        {
            if (extract.googleParameter.transferType == TransferType.ExtractTransfer)
            {
                var isPC = "";
                if (extract.IsTransferSuccess)
                {
                    isPC = Key.Done;
                }
                else
                {
                    isPC = Key.Try;
                }
                ModuleParameter.SubmitAction(EventAction.Tap_Button, TrackingLableType.Parameter_Choose, Key.PC, isPC);
                BackNavgation();
                return;
            }
            //extract device
            if (extract.IsTransferSuccess)
            {
                ModuleParameter.SubmitAction(EventAction.Tap_Button, TrackingLableType.Parameter_Choose, Key.Device, Key.Done);
                BackNavgation();
            }
            else
            {
                ModuleParameter.SubmitAction(EventAction.Tap_Button, TrackingLableType.Parameter_Choose, Key.Device, Key.Try);
                // Reads the Device/HanlderFolderPath entry from ConfigTool and hands that string
                // to Explorer as its argument.
                var path = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Device, CSecondNodeKey.HanlderFolderPath);
                System.Diagnostics.Process.Start("Explorer", path);
            }
        }

        /// <summary>
        /// Runs the base back handling, then picks the return page by extract type through
        /// BackNavgation.
        /// </summary>
        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            BackNavgation();
        }

        /// <summary>
        /// Sets up the page in three steps: a device follow-up when at least one item reached the
        /// device, then button captions by outcome and transfer type, and finally the title and tip
        /// built by CreateResultPage.
        /// </summary>
        void InitionPanel()
        {

            // Only device transfers with some success get the follow-up; PC extractions and
            // all-failed transfers go straight to the captions.
            if (ResultDataManager.Instance.SuccessCount > 0 && extract.googleParameter.transferType == TransferType.Transfer)
            {
                // When call logs were among the transferred categories, the device serial and the
                // CallLog permission type are registered under apiLevelRef before the Android_Tip
                // dialog opens. The transfer page also opens Android_Setting_Default_Call for call
                // logs, so a call-log transfer to a device can show both dialogs.
                if (extract.googleParameter.TransferData.Any(j => j.Key == DataCategory.Call_Log))
                {
                    var parameter = new AndroidPermissionParameter()
                    {
                        deviceNumber = extract._currentDevice.SerialNumber,
                        checkPermissionType = (int)DataType.CallLog
                    }; AddDialogWindowParameter(DialogWindowParameter.apiLevelRef, parameter);
                    OpenDialogWindow(DialogWindowName.Android_Tip, "", true);
                }
                // Records the device's serial number and name against the backup/restore page.
                CommitDevice();
            }
            // Device transfers show one button (Complete on success, TryAgain on failure); PC
            // extractions show two, and the second is captioned Complete in both cases, matching
            // the left and right handlers above.
            if (extract.IsTransferSuccess)
            {
                ShowShareContent = true;
                if (extract.googleParameter.transferType == TransferType.Transfer)
                {
                    ShowNoContent = false;
                    this.YesConnect = GetResourceValue("SDCardRecvoer_Finished_Success_Button_Complete");
                }
                else
                {
                    ShowNoContent = true;
                    this.YesConnect = GetResourceValue("SDCardRecvoer_Finished_Success_Button_CheckFile");
                    NoContent = GetResourceValue("SDCardRecvoer_Finished_Success_Button_Complete");
                }
            }
            else
            {

                if (extract.googleParameter.transferType == TransferType.Transfer)
                {
                    ShowNoContent = false;
                    YesConnect = GetResourceValue("SDCardRecvoer_Finished_Failed_Button_TryAgain");
                }
                else
                {
                    ShowNoContent = true;
                    YesConnect = GetResourceValue("SDCardRecvoer_Finished_Failed_Button_TryAgain");
                    NoContent = GetResourceValue("SDCardRecvoer_Finished_Success_Button_Complete");
                }
            }
            CreateResultPage();
        }

        /// <summary>
        /// Reads the serial number and device name from _currentDevice and forwards them to the
        /// base CommitDevice with PageBackupRestore.
        /// </summary>
        private void CommitDevice()
        {
            var deviceNumber = extract._currentDevice.SerialNumber;
            var deviceName = extract._currentDevice.DeviceInfo.deviceName;
            CommitDevice(PageType.PageBackupRestore, deviceNumber, deviceName);
        }


        /// <summary>
        /// create Trace
        /// </summary>
        private void TraceDateCommit()
        {
            // Classifies the outcome from ResultDataManager. An empty ResultList counts as
            // Successfully even when SuccessCount is zero; failures with no successes give
            // Failure; successes plus failures give Partial_Success. For example, SuccessCount 3
            // with 2 list entries gives Partial_Success.
            string isSuccess = "";
            if (ResultDataManager.Instance.ResultList.Count == 0)
            {
                isSuccess = Key.Successfully;
            }
            else if (ResultDataManager.Instance.SuccessCount == 0)
            {
                isSuccess = Key.Failure;
            }
            else if ((ResultDataManager.Instance.SuccessCount > 0) && (ResultDataManager.Instance.ResultList.Count > 0))
            {
                isSuccess = Key.Partial_Success;
            }
            else
            {
                isSuccess = Key.Stop;
            }
            // WhatsApp selections are reported under Page_ButtonFinished without the type string;
            // other selections use Page_ButtonFinished_ToEasyTransfer and include
            // SelectedTypeString; Device or PC follows the transfer type.
            if (extract.googleParameter.transferType == TransferType.Transfer)
            {
                if (extract.googleParameter.SelectTypeList.Contains(DataType.WhatsApp))
                {
                    ModuleParameter.SubmitAction(EventAction.Tap_Button, TrackingLableType.Page_ButtonFinished, Key.Device, isSuccess);
                }
                else
                {
                    ModuleParameter.SubmitAction(EventAction.Tap_Button, TrackingLableType.Page_ButtonFinished_ToEasyTransfer, extract.SelectedTypeString, Key.Device, isSuccess);
                }
            }
            else
            {
                if (extract.googleParameter.SelectTypeList.Contains(DataType.WhatsApp))
                {
                    ModuleParameter.SubmitAction(EventAction.Tap_Button, TrackingLableType.Page_ButtonFinished, Key.PC, isSuccess);
                }
                else
                {
                    ModuleParameter.SubmitAction(EventAction.Tap_Button, TrackingLableType.Page_ButtonFinished_ToEasyTransfer, extract.SelectedTypeString, Key.PC, isSuccess);
                }
            }
        }

        void BackNavgation()
        {
            // The flag is set on the shared Google parameter before navigating, so it is already
            // true when the target page is navigated to.
            extract.googleParameter.isBack = true;
            var name = NavigationName.WebPage_ExtractFunction;
            // WhatsApp, Messages and SocialData each have their own return page; any other extract
            // type falls back to WebPage_ExtractFunction.
            switch (extract.googleParameter.extractType)
            {
                case ExtractDataType.WhatsApp:
                    name = NavigationName.PopupWindow_Extact_WhatApp;
                    break;
                case ExtractDataType.Messages:
                    name = NavigationName.WebPage_ExtractMsg;
                    break;
                case  ExtractDataType.SocialData:
                    name = NavigationName.WebPage_ExtractSocialDataFolder;
                    break;
            }
            RequestNavigate(RegionNames.Extract_SwitchFunction, name);
        }

        void CreateResultPage()
        {
            string resultTip = "Extract_Transfer_Complete_Tip";
            // ResultList.Count() serves as the failed count and SuccessCount as the success count.
            var faildCount = ResultDataManager.Instance.ResultList.Count();
            var successCount = (int)ResultDataManager.Instance.SuccessCount;
            if (faildCount == 0)
            {
                // With no failures, the singular key is used only for exactly one success, so both
                // 0 and 5 successes use the plural key, formatted with the count.
                resultTip = successCount == 1 ? "Extract_Transfer_Complete_Tip" : "Extract_Transfer_Complete_Tips";
                CompleteTip = UITool.CreateTextBlock(GetResourceValue(resultTip).Format(successCount), GetBrushValue("Brush_Foreground_Explian"));
                 CompleteTitle = GetResourceValue("Extract_Transfer_Complete_Title");
            }
            else if (successCount == 0)
            {
                resultTip = faildCount == 1 ? "Extract_Transfer_Failed_Tip" : "Extract_Transfer_Failed_Tips";
                // All failed: the tip is formatted with the failed count and the literal XXXX. The
                // same literal, the check-reason text and a command that opens CheckReasonView are
                // then passed to CreateClickTextBlock.
                CompleteTip = UITool.CreateClickTextBlock(GetResourceValue(resultTip).Format(faildCount.ToString(), "XXXX"), GetBrushValue("SDCardRecvoer_Finished_CheckReason"), "XXXX", GetResourceValue("SDCardRecvoer_Finished_CheckReason"), new DelegateCommand(() =>
                {
                    OpenDialogWindow(DialogWindowName.CheckReasonView, "", true);
                })); CompleteTitle = GetResourceValue("Extract_Transfer_Failed_Title");
            }
            else
            {
                // The key suffix picks singular or plural for each count. The first digit is 1 for
                // one success and 2 for more; the second is 1 for one failure and 2 for more. For
                // example, 3 successes and 1 failure select Tip21.
                if (successCount == 1)
                {
                    resultTip = faildCount == 1 ? "Extract_Transfer_PartialSuccess_Tip11" : "Extract_Transfer_PartialSuccess_Tip12";
                }
                if (successCount > 1)
                {
                    resultTip = faildCount == 1 ? "Extract_Transfer_PartialSuccess_Tip21" : "Extract_Transfer_PartialSuccess_Tip22";
                }
                // The third argument, "XXXX", is passed to the format call alongside the two counts.
                CompleteTip = UITool.CreateClickTextBlock(GetResourceValue(resultTip).Format(successCount.ToString(), faildCount.ToString(), "XXXX"),
                    GetBrushValue("SDCardRecvoer_Finished_CheckReason"), "XXXX", GetResourceValue("SDCardRecvoer_Finished_CheckReason"), new DelegateCommand(() =>
                {
                    OpenDialogWindow(DialogWindowName.CheckReasonView, "", true);
                }));
                CompleteTitle = GetResourceValue("Extract_Transfer_PartialSuccess_Title");
            }

        }

        #region Event Handle
        /// <summary>
        /// share facebook command
        /// </summary>
        protected override void OnCommandFacebookShare()
        {
            // After the base share handling, the extract type is mapped to a short tracking key
            // for Push_Facebook; any unmatched type sends an empty string.
            base.OnCommandFacebookShare();
            string sextType = "";
            switch (extract.googleParameter.extractType)
            {
                case ExtractDataType.WhatsApp:
                      sextType = Key.EGW;
                    break;
                case ExtractDataType.Messages:
                     sextType = Key.EGB;
                    break;
                case ExtractDataType.SocialData:
                     sextType = Key.EGS;
                    break;
            }

            ModuleParameter.SubmitAction(EventCategory.Push, EventAction.Push_Facebook, TrackingLableType.Parameter_ChooseTheFunction, sextType);
        }

        /// <summary>
        /// twitter share command
        /// </summary>
        protected override void OnCommandTwitterShare()
        {
            // Uses the same extract-type mapping as the Facebook handler, reported as
            // Push_Twitter.
            base.OnCommandTwitterShare();
            string sextType = "";
            switch (extract.googleParameter.extractType)
            {
                case ExtractDataType.WhatsApp:
                    sextType = Key.EGW;
                    break;
                case ExtractDataType.Messages:
                    sextType = Key.EGB;
                    break;
                case ExtractDataType.SocialData:
                    sextType = Key.EGS;
                    break;
            }

            ModuleParameter.SubmitAction(EventCategory.Push, EventAction.Push_Twitter, TrackingLableType.Parameter_ChooseTheFunction, sextType);
        }
        #endregion
    }
}
