/*
 * Drives the page shown after a recovery ends. OnNavigatedTo casts the shared module parameter to
 * RecoverModuleParameter and keeps it in Parameter. It marks the transfer as failed when nothing
 * succeeded, records the page, and picks title, tip and button texts from the success, failure and
 * total counts. For device targets it may open a media permission dialog, then it submits a
 * tracking result. The two buttons, the back handler and the share commands all branch on
 * FuntionType (WhatsApp, Quick, Deep, SDCard). They either open a folder or navigate back, and
 * each submits tracking. Parameter is assigned only in OnNavigatedTo, so every other override
 * relies on that having run first.
 */
using Module.Base.Model.Parameter;
using Module.Base.Model.Parameter.Dialog.Permission;
using Module.Recover.Enums;
using Module.Recover.Model;
using Module.Recover.ViewModel.Analysis.Guide;
using Prism.Commands;
using Prism.Regions;
using Utilities.Extensions;
using Utilities.Win32;
using Utilities.WPF.UI;
using Core.Tracing.Enum;
using Module.Base.Utilities;
using Project.Enums.Control;
using Project.Enums.Data;
using Service.Android.Device;
using Service.Export;

namespace Module.Recover.ViewModel.Complete
{
    /// <summary>
    ///     完成页面ViewModel
    /// </summary>
    public class RecoverCompleteViewModel : Base.ViewModel.Complete.CompletedBaseViewModel
    {
        /// <summary>
        ///     模块入参
        /// </summary>
        private RecoverModuleParameter Parameter;

        #region override/虚函数

        /// <summary>
        ///     离开页面事件
        /// </summary>
        /// <param name="navigationContext">当前传输过来的入参</param>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // The base handler runs first, then IsToDevice is cleared. A later visit that does not
            // set it again is therefore treated as a PC target, both in the texts and in the
            // tracking labels.
            base.OnNavigatedFrom(navigationContext);
            Parameter.IsToDevice = false;
        }

        /// <summary>
        ///     导航来注入参数
        /// </summary>
        /// <param name="navigationContext">导航环境</param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // This is a hard cast, so a module parameter of another type throws here. The stored
            // reference is what all the button, back and share handlers read.
            Parameter = (RecoverModuleParameter) ModuleParameter;
            // A transfer flagged as successful but with zero successes is downgraded. As a result,
            // SetSDCardViewText, the buttons and IsAddSupportWindowFailedTrack all treat it as a
            // failure.
            if (Parameter.IsTransferSuccess)
            {
                if (SuccessCount == 0)
                {
                    Parameter.IsTransferSuccess = false;
                }
            }
            Commit();
            SetViewText();
            // The permission check opens only for device targets whose selected data contains the
            // media category. Through ?. and ?? false, a missing DeviceRecoverParameter counts as
            // no media.
            if (Parameter.IsToDevice)
            {
                if (Parameter.DeviceRecoverParameter?.SelectedData.ContainsKey(DataCategory.cMedia) ?? false)
                {
                    // The dialog parameter is registered before OpenDialogWindow so the dialog
                    // receives the device number and the media-and-storage check type.
                    AddDialogWindowParameter(DialogWindowParameter.apiLevelRef,
                        new AndroidPermissionParameter()
                        {
                            deviceNumber = Parameter.DeviceRecoverParameter.DeviceNumber,
                            checkPermissionType = (int) AndroidPermissionType.cMediaAndStorage
                        });
                    OpenDialogWindow(DialogWindowName.cCheckPermissionDialog);
                }
            }
            //打点数据写入
            var result = "";
            // The result has a fixed precedence. A skipped transfer is "Stop" whatever the counts.
            // Otherwise zero successes is "Failure". Otherwise it is "Successfully" when
            // TotalCount is 0 or SuccessCount reaches it, and "Partial Success" when it does not.
            // For example, 5 of 5 gives Successfully and 3 of 5 gives Partial Success.
            if (Parameter.IsTransferSkiped)
            {
                result = "Stop";
            }
            else if (SuccessCount == 0)
            {
                result = "Failure";
            }
            else
            {
                result = (TotalCount == 0) || (SuccessCount >= TotalCount) ? "Successfully" : "Partial Success";
            }
            // Quick and Deep share one tracking call, which adds the selected data categories.
            // When the recovery came from the extract module, it goes under the media event
            // category. A FunctionType not listed here submits nothing.
            switch (Parameter.FuntionType)
            {
                case FunctionType.WhatsApp:
                    ModuleParameter.SubmitAction(EventAction.cC, TrackingLableType.cP7,
                        Parameter.IsToDevice ? "Device" : "PC", result);
                    break;
                case FunctionType.Quick:
                case FunctionType.Deep:
                    if (Parameter.IsFromExtractModule)
                    {
                        ModuleParameter.SubmitAction(EventCategory.cMedia, EventAction.cC,
                            TrackingLableType.cP11,GetTrackingOfSelectCategory(), Parameter.IsToDevice ? "Device" : "PC", result);
                    }
                    else
                    {
                        ModuleParameter.SubmitAction(EventAction.cC, TrackingLableType.cP11,
                            GetTrackingOfSelectCategory(), Parameter.IsToDevice ? "Device" : "PC", result);
                    }
                    break;
                case FunctionType.SDCard:
                    // For SD card the label is chosen by isScanDeletedData, and the destination is
                    // always "PC".
                    ModuleParameter.SubmitAction(EventAction.cC, TrackingLableType.cP14,
                        Parameter.SDCardParameter.isScanDeletedData ? "Standard Recovery" : "Advanced Recovery", "PC",
                        result);
                    break;
            }
                // When the recovery came from the extract module, that module's parameter receives
                // the current back handler.
                if (Parameter.IsFromExtractModule)
                {
                    Parameter.ExtractModuleParamwter.GoBackEvent = ModuleParameter.GoBackEvent;
                }
            
        }

        /// <summary>
        ///     左按钮点击事件
        /// </summary>
        public override void OnCommandLeftButton()
        {
            // The tracking result defaults to "Check" and is changed only on paths that go back.
            // In the Quick/Deep success case with a device target, it stays "Check" even though
            // the page navigates back.
            var result = "Check";
            switch (Parameter.FuntionType)
            {
                case FunctionType.WhatsApp:
                    // WhatsApp with no failures either goes back with "Done" (device target) or
                    // opens the export folder (PC target). Any failure goes back with "Try".
                    if (FailedCount == 0)
                    {
                        if (Parameter.IsToDevice)
                        {
                            result = "Done";
                            OnGoBackEvent();
                        }
                        else
                        {
                            WindowsTool.OpenInFolder(Service.Export.ExportService.ExportBase.ExportPath);
                        }
                    }
                    else
                    {
                        result = "Try";
                        OnGoBackEvent();
                    }
                    ModuleParameter.SubmitAction(EventAction.cC, TrackingLableType.cP8,
                        Parameter.IsToDevice ? "Device" : "PC", result);
                    break;
                case FunctionType.Quick:
                case FunctionType.Deep:
                    // Full success goes back for device targets or opens the export folder for PC
                    // targets. Otherwise the page goes back with "Try" when something failed, or
                    // "Done" when not. For example, IsTransferSuccess false with FailedCount 0
                    // gives "Done".
                    if (Parameter.IsTransferSuccess && FailedCount == 0)
                    {
                        if (Parameter.IsToDevice)
                        {
                            OnGoBackEvent();
                        }
                        else
                        {
                            WindowsTool.OpenInFolder(Service.Export.ExportService.ExportBase.ExportPath);
                        }
                    }
                    else
                    {
                        result = FailedCount > 0 ? "Try" : "Done";
                        OnGoBackEvent();
                    }
                    if (Parameter.IsFromExtractModule)
                    {
                        ModuleParameter.SubmitAction(EventCategory.cMedia, EventAction.cC,
                            TrackingLableType.cP11,GetTrackingOfSelectCategory(), Parameter.IsToDevice ? "Device" : "PC", result);
                    }
                    else
                    {
                        ModuleParameter.SubmitAction(EventAction.cC, TrackingLableType.cP11,
                            GetTrackingOfSelectCategory(), Parameter.IsToDevice ? "Device" : "PC", result);
                    }
                    break;
                case FunctionType.SDCard:
                    if (Parameter.IsTransferSuccess && FailedCount == 0)
                    {
                        // SD card results open the save folder from SDCardParameter rather than
                        // the shared export path.
                        WindowsTool.OpenInFolder(Parameter.SDCardParameter.saveFolderPath);
                    }
                    else
                    {
                        result = FailedCount > 0 ? "Try" : "Done";
                        OnGoBackEvent();
                    }
                    ModuleParameter.SubmitAction(EventAction.cC, TrackingLableType.cP14,
                        Parameter.SDCardParameter.isScanDeletedData ? "Standard Recovery" : "Advanced Recovery", "PC",
                        result);
                    break;
            }
        }

        /// <summary>
        ///     右按钮点击事件
        /// </summary>
        public override void OnCommandRightButton()
        {
            // The right button reverses the left button's full-success behaviour. For Quick, Deep
            // and SD card, full success goes back with "Done", and any other outcome opens a
            // folder with "Check".
            var result = "Check";
            switch (Parameter.FuntionType)
            {
                case FunctionType.WhatsApp:
                    // For WhatsApp, the export folder opens only on partial success, meaning at
                    // least one failure and at least one success. Otherwise the page goes back
                    // with "Try" when there are failures, or "Done" when there are none.
                    if ((FailedCount > 0) && (SuccessCount > 0))
                    {
                        WindowsTool.OpenInFolder(Service.Export.ExportService.ExportBase.ExportPath);
                    }
                    else
                    {
                        result = FailedCount > 0 ? "Try" : "Done";
                        OnGoBackEvent();
                    }
                    ModuleParameter.SubmitAction(EventAction.cC, TrackingLableType.cP8,
                        Parameter.IsToDevice ? "Device" : "PC", result);
                    break;
                case FunctionType.Quick:
                case FunctionType.Deep:
                    if (Parameter.IsTransferSuccess && FailedCount == 0)
                    {
                        result = "Done";
                        OnGoBackEvent();
                    }
                    else
                    {
                        WindowsTool.OpenInFolder(Service.Export.ExportService.ExportBase.ExportPath);
                    }
                    if (Parameter.IsFromExtractModule)
                    {
                        ModuleParameter.SubmitAction(EventCategory.cMedia, EventAction.cC,
                            TrackingLableType.cP11,GetTrackingOfSelectCategory(), Parameter.IsToDevice ? "Device" : "PC", result);
                    }
                    else
                    {
                        ModuleParameter.SubmitAction(EventAction.cC, TrackingLableType.cP11,
                            GetTrackingOfSelectCategory(), Parameter.IsToDevice ? "Device" : "PC", result);
                    }
                    break;
                case FunctionType.SDCard:
                    if (Parameter.IsTransferSuccess && FailedCount == 0)
                    {
                        result = "Done";
                        OnGoBackEvent();
                    }
                    else
                    {
                        WindowsTool.OpenInFolder(Parameter.SDCardParameter.saveFolderPath);
                    }
                    ModuleParameter.SubmitAction(EventAction.cC, TrackingLableType.cP14,
                        Parameter.SDCardParameter.isScanDeletedData ? "Standard Recovery" : "Advanced Recovery", "PC",
                        result);
                    break;
            }
        }

        /// <summary>
        ///     点击返回事件
        /// </summary>
        public override void OnGoBackEvent()
        {
            // The back handler is also called by both buttons. For WhatsApp it clears
            // IsNeedReadData before returning to the WhatsApp data-selection page.
            switch (Parameter.FuntionType)
            {
                case FunctionType.WhatsApp:
                    Parameter.whatsAppRecoveryParameter.IsNeedReadData = false;
                    RequestNavigate("Recover_SwitchFunction", NavigationName.cWhatsAppSelectData);
                    break;
                case FunctionType.Quick:
                case FunctionType.Deep:
                    // If the device can no longer be found by its serial number, the page returns
                    // to the quick or deep entry page according to IsDeepRecover. If it is still
                    // present, it returns to data selection, in the Extract region when the
                    // recovery came from the extract module and in the Recover region otherwise.
                    if (AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(Parameter.DeviceRecoverParameter.DeviceNumber) ==
                        null)
                    {
                        RequestNavigate("Recover_SwitchFunction",
                            Parameter.DeviceRecoverParameter.IsDeepRecover
                                ? NavigationName.cDeepRecover
                                : NavigationName.cQuickRecover);
                    }
                    else
                    {
                        if (Parameter.IsFromExtractModule)
                        {
                            RequestNavigate("Extract_SwitchFunction",NavigationName.cSelectData);
                        }
                        else
                        {
                            RequestNavigate("Recover_SwitchFunction",NavigationName.cSelectData);
                        }
                    }
                    break;
                case FunctionType.SDCard:
                    RequestNavigate("Recover_SwitchFunction", NavigationName.cSDCardSelectData);
                    break;
            }
        }

        #endregion

        #region function/功能函数

        /// <summary>
        ///     保存值
        /// </summary>
        private void Commit()
        {
            // The device number is null when DeviceRecoverParameter is null, and the device name
            // is always empty.
            var deviceNumber = Parameter.DeviceRecoverParameter?.DeviceNumber;
            var deviceName = "";
            CommitDevice(PageType.cComplete, deviceNumber, deviceName);
        }

        /// <summary>
        ///     设置显示文本
        /// </summary>
        private void SetViewText()
        {
            // The second button is shown only for PC targets. The failure branch of
            // SetSDCardViewText overrides this to false.
            ShowNoContent = !Parameter.IsToDevice;
            // Quick and Deep use the same text logic as SD card.
            switch (Parameter.FuntionType)
            {
                case FunctionType.WhatsApp:
                    SetWhatsAppViewText();
                    break;
                case FunctionType.Quick:
                case FunctionType.Deep:
                case FunctionType.SDCard:
                    SetSDCardViewText();
                    break;
            }
        }

        /// <summary>
        ///     WhatApp模块更新界面显示
        /// </summary>
        private void SetWhatsAppViewText()
        {
            var content = "SDCardRecvoer_Finished_Success_Title";
            // There are three cases: no failures, all failed (zero successes), and partial.
            if (FailedCount == 0)
            {
                YesConnect = GetResourceValue(Parameter.IsToDevice
                    ? "SDCardRecvoer_Finished_Success_Button_Complete"
                    : "SDCardRecvoer_Finished_Success_Button_CheckFile");
                NoContent = GetResourceValue("SDCardRecvoer_Finished_Success_Button_Complete");
                // The key is singular only for exactly one success. For example, 1 gives the Tip
                // key and 3 gives Tip1, each formatted with the success count.
                content = SuccessCount == 1
                    ? "SDCardRecvoer_Finished_Success_Tip"
                    : "SDCardRecvoer_Finished_Success_Tip1";
                CompleteTip =
                    GetResourceValue(content).
                        Format( SuccessCount);
                CompleteTitle = GetResourceValue("SDCardRecvoer_Finished_Success_Title");
                // Share controls appear only when something succeeded. A run with no failures and
                // no successes hides them.
                ShowShareContent = SuccessCount > 0;
            }
            else
            {
                if (SuccessCount == 0)
                {
                    YesConnect = GetResourceValue("SDCardRecvoer_Finished_Failed_Button_TryAgain");
                    NoContent = GetResourceValue("Unlock_Complete_Done");
                    content = FailedCount == 1
                        ? "SDCardRecvoer_Finished_Failed_Tip"
                        : "SDCardRecvoer_Finished_Failed_Tip1";
                    CompleteTip =
                        GetResourceValue(content).
                            Format( FailedCount);
                    CompleteTitle = GetResourceValue("Extract_Transfer_Failed_Title");
                }
                else
                {
                    ShowShareContent = true;
                    YesConnect = GetResourceValue("SDCardRecvoer_Finished_PartialSuccess_Button_Retry");
                    NoContent = GetResourceValue("SDCardRecvoer_Finished_Success_Button_CheckFile");
                    // In the partial case the tip key depends on whether each count is 1. For
                    // example, 2 successes and 1 failure select Tip21, formatted with both counts.
                    if (SuccessCount == 1)
                    {
                        content = FailedCount == 1
                            ? "SDCardRecvoer_Finished_PartialSuccess_Tip11"
                            : "SDCardRecvoer_Finished_PartialSuccess_Tip12";
                        CompleteTip =
                            GetResourceValue(content)
                                .Format(SuccessCount, FailedCount);
                    }
                    if (SuccessCount > 1)
                    {
                        content = FailedCount == 1
                            ? "SDCardRecvoer_Finished_PartialSuccess_Tip21"
                            : "SDCardRecvoer_Finished_PartialSuccess_Tip22";
                        CompleteTip =
                            GetResourceValue(content)
                                .Format(SuccessCount, FailedCount);
                    }
                    CompleteTitle = GetResourceValue("Extract_Transfer_PartialSuccess_Title");
                }
            }
        }

        /// <summary>
        ///     SD卡模块更新界面显示
        /// </summary>
        private void SetSDCardViewText()
        {
            // This path depends on IsTransferSuccess, which OnNavigatedTo has already cleared when
            // nothing succeeded, and then on FailedCount.
            if (Parameter.IsTransferSuccess)
            {
                ShowShareContent = true;
                if (FailedCount > 0)
                {
                    CompleteTitle = GetResourceValue("SDCardRecvoer_Finished_PartialSuccess_Title");
                    var showTip = "";
                    // A SuccessCount of 0 or 1 uses the "1x" keys. For example, 1 success and 3
                    // failures select Tip12.
                    if (SuccessCount <= 1)
                    {
                        showTip = FailedCount == 1
                            ? "SDCardRecvoer_Finished_PartialSuccess_Tip11"
                            : "SDCardRecvoer_Finished_PartialSuccess_Tip12";
                    }
                    else
                    {
                        showTip = FailedCount == 1
                            ? "SDCardRecvoer_Finished_PartialSuccess_Tip21"
                            : "SDCardRecvoer_Finished_PartialSuccess_Tip22";
                    }
                    // The tip is built as a clickable text block whose view-items link runs
                    // OnViewFailedItems, which opens the failure reasons.
                    var command = new DelegateCommand(OnViewFailedItems);
                    var content = string.Format(GetResourceValue(showTip),SuccessCount,FailedCount);
                    CompleteTip = UITool.CreateClickTextBlock(content, GetBrushValue("Brush_Foreground_Explian"),
                        "XXXX", GetResourceValue("SDCardRecvoer_Finished_PartialSuccess_Button_ViewItem"), command, "StyleFontButton");
                    YesConnect = GetResourceValue("SDCardRecvoer_Finished_PartialSuccess_Button_Retry");
                    NoContent = GetResourceValue("SDCardRecvoer_Finished_Success_Button_CheckFile");
                }
                else
                {
                    CompleteTitle = GetResourceValue("SDCardRecvoer_Finished_Success_Title");
                    // The singular or plural key is chosen by TotalCount, but the text is
                    // formatted with SuccessCount.
                    CompleteTip =string.Format(
                        GetResourceValue(TotalCount > 1
                            ? "SDCardRecvoer_Finished_Success_Tip1"
                            : "SDCardRecvoer_Finished_Success_Tip"), SuccessCount);
                    YesConnect = GetResourceValue(Parameter.IsToDevice
                        ? "SDCardRecvoer_Finished_Success_Button_Complete"
                        : "SDCardRecvoer_Finished_Success_Button_CheckFile");
                    NoContent = GetResourceValue("SDCardRecvoer_Finished_Success_Button_Complete");
                }
            }
            else
            {
                // The failure case always hides the second button, even for PC targets. Its tip is
                // formatted with TotalCount, not FailedCount.
                ShowNoContent = false;
                CompleteTitle = GetResourceValue("SDCardRecvoer_Finished_Failed_Title");
                var content = string.Format(GetResourceValue(
                    TotalCount > 1
                        ? "SDCardRecvoer_Finished_Failed_Tip1"
                        : "SDCardRecvoer_Finished_Failed_Tip"), TotalCount);
                var command = new DelegateCommand(OnViewFailedItems);
                CompleteTip = UITool.CreateClickTextBlock(content, GetBrushValue("Brush_Foreground_Explian"),
                    "XXXX", GetResourceValue("SDCardRecvoer_Finished_PartialSuccess_Button_ViewItem"), command, "StyleFontButton");
                YesConnect = GetResourceValue("SDCardRecvoer_Finished_Failed_Button_TryAgain");
                NoContent = GetResourceValue("SDCardRecvoer_Finished_Success_Button_Complete");
            }
        }

        /// <summary>
        ///     查看失败项事件处理
        /// </summary>
        private void OnViewFailedItems()
        {
            OpenFailedReason();
        }

        private string GetTrackingOfSelectCategory()
        {
            // Joins the keys of the selected data with commas and then removes the trailing comma.
            // For example, keys A and B give "A,B", and an empty selection gives an empty string.
            // DeviceRecoverParameter must be non-null here.
            var str = new System.Text.StringBuilder();
            foreach (var item in Parameter.DeviceRecoverParameter.SelectedData)
            {
                str.Append($"{item.Key},");
            }
            if (str.Length == 0)
            {
                return string.Empty;
            }
            return str.ToString().Remove(str.Length-1,1);
        }
        #endregion

        
        /// <summary>
        /// Facebook分享
        /// </summary>
        protected override void OnCommandFacebookShare()
        {
            // The base share handler runs first. The tracking code is then chosen by FuntionType
            // and stays empty for an unlisted type.
            base.OnCommandFacebookShare();
            	        RecoverParameterBuilder recover = new RecoverParameterBuilder();
            // Only IsFromExtractModule is read from the built parameter. When it is true, it
            // overrides the function code with "ED".
            var parameter = recover.Get(ModuleParameter);
            string type = "";
            switch (Parameter.FuntionType)
            {
                case FunctionType.WhatsApp:
                    type = "WR";
                    break;
                case FunctionType.Deep:
                    type = "DR";
                    break;
                case FunctionType.SDCard:
                    type = "SR";
                    break;
                case FunctionType.Quick:
                    type = "QR";
                    break;
                }
            if (parameter.IsFromExtractModule ==true)
            {
                type = "ED";
            }
            ModuleParameter.SubmitAction(EventCategory.cShareComplete, EventAction.cFacebookClick,
         TrackingLableType.cP9,type);
        }

        /// <summary>
        /// Twitter分享
        /// </summary>
        protected override void OnCommandTwitterShare()
        {
            // Same code selection as the Facebook share; only the event action differs.
            base.OnCommandTwitterShare();
            	        RecoverParameterBuilder recover = new RecoverParameterBuilder();
            var parameter = recover.Get(ModuleParameter);
            string type = "";
            switch (Parameter.FuntionType)
            {
                case FunctionType.WhatsApp:
                    type = "WR";
                    break;
                case FunctionType.Deep:
                    type = "DR";
                    break;
                case FunctionType.SDCard:
                    type = "SR";
                    break;
                case FunctionType.Quick:
                    type = "QR";
                    break;
            }
            if (parameter.IsFromExtractModule == true)
            {
                type = "ED";
            }
            ModuleParameter.SubmitAction(EventCategory.cShareComplete, EventAction.cTwitterClick,
         TrackingLableType.cP9,type);
        }

        /// <summary>
        /// 是否支持添加导出报告
        /// </summary>
        public override bool IsAddSupportWindowFailedTrack()
        {
            // Returns true only when the transfer is not marked successful or nothing succeeded,
            // and only for WhatsApp, Quick and Deep. SD card and any other type always return
            // false.
            var isShow = false;
                if (!Parameter.IsTransferSuccess || SuccessCount==0)
                {
                    var function = Parameter.FuntionType;
                    switch (function)
                    {
                        case FunctionType.WhatsApp:
                        case FunctionType.Quick:
                        case FunctionType.Deep:
                            isShow = true;
                            break;
                        case FunctionType.SDCard:
                            break;

                        default:
                            break;
                    }
                }
            return isShow;
        }
    }
}
