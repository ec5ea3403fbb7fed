/*
 * Shows the end-of-transfer page for the Android mover. Title, tip, animation and buttons come
 * from the shared AndroidMoverParameter flags and the base class success and failure counts.
 * OnNavigatedTo first settles the success state; SetViewText then picks the stopped, full success,
 * partial success or failed layout and moves the stop flag into _isSkiped, which the left button
 * and the tracing label read later. The left button either returns to the quality page or retries
 * the transfer when both devices are still connected.
 */
using Module.Base.ViewModel.Complete;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Control;
using Service.Android.Connection;
using System;
using System.Linq;
using System.Windows;
using Module.Base.View.Animation;
using Module.DeviceManager.Model;

namespace Module.DeviceManager.ViewModel.AndroidMover
{
    public class TransferCompleteViewModel : CompletedBaseViewModel
    {
        private AndroidMoverParameter _parameter;

        private bool _isSkiped;

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            this._parameter = (base.ModuleParameter as AndroidMoverParameter);
            // A transfer that reports success but has no successful items is shown as a failure;
            // for example, IsTransferSuccess true with SuccessCount 0 sets the flag to false.
            if (this._parameter.IsTransferSuccess && base.SuccessCount == 0.0)
            {
                this._parameter.IsTransferSuccess = false;
            }
            if (this._parameter.IsTransferSuccess)
            {
                base.CompleteAnimation = new AnimationFinishedSuccessView();
            }
            else
            {
                base.CompleteAnimation = new AnimationFinishedFailedView();
            }
            this.SetViewText();
            // Runs after SetViewText, which clears IsTransferSkiped; the flag kept before that
            // labels a stopped transfer "Stop".
            Core.Tracing.TracingUserAction.Instance.SubmitAction(Core.Tracing.Enum.EventCategory.Module_DataMovingFunction, Core.Tracing.Enum.EventAction.Android_Mover_TransferComplete_Load, this._parameter.TracingTransferType + ";Select:" + this._parameter.TracingSelectCategorys + ";Status:" + this.ResultLable(), null, false);
        }

        private void SetViewText()
        {
            this._isSkiped = this._parameter.IsTransferSkiped;
            if (this._parameter.IsTransferSkiped)
            {
                // This replaces the animation chosen in OnNavigatedTo, so a stop overrides both
                // the success and the failure layout.
                base.CompleteAnimation = new AnimationFinshedCanceledView();
                base.ShowNoContent = false;
                base.CompleteTitle = base.GetResourceValue("DeviceManager_Transfer_Canceled_Title");
                // The Success1 key is used when more than one item succeeded: SuccessCount 3 picks
                // DM_TransmissionComplete_Tip_Success1, while SuccessCount 1 picks the plain key.
                base.CompleteTip = string.Format(base.GetResourceValue((base.SuccessCount > 1.0) ? "DM_TransmissionComplete_Tip_Success1" : "DM_TransmissionComplete_Tip_Success"), base.SuccessCount);
                base.YesConnect = base.GetResourceValue("Button_Ok");
                // The flag is cleared on the shared parameter so that a later visit to this page
                // with the same parameter does not show the stopped layout again.
                this._parameter.IsTransferSkiped = false;
            }
            else if (this._parameter.IsTransferSuccess)
            {
                if (base.FailedCount > 0.0)
                {
                    base.ShowNoContent = false;
                    base.CompleteTitle = base.GetResourceValue("DM_TransmissionComplete_Title_Failed");
                    string key = "";
                    // The first digit of the key follows the success count (1 for at most one, 2
                    // above that) and the second follows the failure count (1 for exactly one, 2
                    // otherwise); for example, 3 succeeded and 2 failed gives PartialSuccess22.
                    if (base.SuccessCount <= 1.0)
                    {
                        key = ((base.FailedCount == 1.0) ? "DM_TransmissionComplete_Tip_PartialSuccess11" : "DM_TransmissionComplete_Tip_PartialSuccess12");
                    }
                    else
                    {
                        key = ((base.FailedCount == 1.0) ? "DM_TransmissionComplete_Tip_PartialSuccess21" : "DM_TransmissionComplete_Tip_PartialSuccess22");
                    }
                    DelegateCommand clickCommand = new DelegateCommand(new Action(this.OpenFailedReason));
                    base.CompleteTip = string.Format(base.GetResourceValue(key), base.SuccessCount, base.FailedCount);
                    base.YesConnect = base.GetResourceValue("DM_TransmissionComplete_Button_TryAgain");
                    // Partial success shows the second button with the feedback label, next to the
                    // try-again button.
                    base.ShowNoContent = true;
                    base.NoContent = base.GetResourceValue("FeedBackControl_Title");
                }
                else
                {
                    base.ShowNoContent = false;
                    base.CompleteTitle = base.GetResourceValue("DM_TransmissionComplete_Title_Success");
                    base.CompleteTip = string.Format(base.GetResourceValue((base.SuccessCount > 1.0) ? "DM_TransmissionComplete_Tip_Success1" : "DM_TransmissionComplete_Tip_Success"), base.SuccessCount);
                    base.YesConnect = base.GetResourceValue("Button_Ok");
                }
            }
            else
            {
                base.ShowNoContent = true;
                base.CompleteTitle = base.GetResourceValue("DM_TransmissionComplete_Title_Failed");
                string tipSource = string.Format(base.GetResourceValue((base.FailedCount > 1.0) ? "DM_TransmissionComplete_Tip_Failed1" : "DM_TransmissionComplete_Tip_Failed"), base.FailedCount);
                DelegateCommand command = new DelegateCommand(new Action(this.OpenFailedReason));
                // The formatted tip, the XXXX marker, a link label and a command bound to
                // OpenFailedReason go to CreateClickTextBlock, which builds the clickable tip
                // shown in place of plain text.
                base.CompleteTip = Utilities.WPF.UI.UITool.CreateClickTextBlock(tipSource, base.GetBrushValue("Brush_Foreground_Explian"), "XXXX", base.GetResourceValue("SDCardRecvoer_Finished_PartialSuccess_Button_ViewItem"), command, "StyleFontButton", default(Thickness));
                base.YesConnect = base.GetResourceValue("DM_TransmissionComplete_Button_TryAgain");
                base.NoContent = base.GetResourceValue("FeedBackControl_Title");
            }
        }

        public override void OnCommandLeftButton()
        {
            // A full success with no failures, or a stopped transfer, ends the flow at the quality
            // page; any other result is treated as a retry.
            if ((this._parameter.IsTransferSuccess && base.FailedCount <= 0.0) || this._isSkiped)
            {
                base.RequestNavigate("DataManager_SwitchFunction", NavigationName.Module_DM_QulityPage);
            }
            else
            {
                bool isSourceConnected = false;
                // For iOS transfers the source is looked up in the Apple device list, and
                // otherwise in the Android list; the target is always looked up as an Android
                // device.
                if (this._parameter.TransferType == EnumTransferType.IOS_TO_Android)
                {
                    isSourceConnected = (Service.Apple.AppleDeviceManager.Instance.GetAppleDevice(this._parameter.SourceSerialNumber) != null);
                }
                else
                {
                    isSourceConnected = (AndroidConnect.Instance.GetDeviceBySerialNumber(this._parameter.SourceSerialNumber) != null);
                }
                bool isTargetConnected = AndroidConnect.Instance.GetDeviceBySerialNumber(this._parameter.TargetSerialNumber) != null;
                if (isSourceConnected && isTargetConnected)
                {
                    if (this._parameter.TransferType == EnumTransferType.IOS_TO_Android)
                    {
                        base.RequestNavigate("DataManager_SwitchFunction", NavigationName.Module_DM_Page_IOSTransfer);
                    }
                    else
                    {
                        base.RequestNavigate("DataManager_SwitchFunction", NavigationName.Module_DM_Page_AndroidTransfer);
                    }
                }
                else
                {
                    // If either device is gone, the user is sent back to the page that connects
                    // both devices before a retry.
                    base.RequestNavigate("DataManager_SwitchFunction", NavigationName.Module_DM_DoubConnectDevice);
                }
            }
        }

        /// <summary>
        /// Builds the status part of the tracing string: Stop for a stopped transfer, Failure for a
        /// failed one, Successfully only when the result list has no entries, and an empty string
        /// for a success that recorded results.
        /// </summary>
        private string ResultLable()
        {
            string text = "";
            if (this._isSkiped)
            {
                text = "Stop";
            }
            else if (this._parameter.IsTransferSuccess)
            {
                if (!Utilities.AppTool.ResultDataManager.Instance.ResultList.Any<Utilities.AppTool.ResultModel>())
                {
                    text = "Successfully";
                }
            }
            else
            {
                text = "Failure";
            }
            return text;
        }

        public override void OnCommandRightButton()
        {
            base.OpenDialogWindow(DialogWindowName.CheckReasonView, "", true);
        }

        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            base.RequestNavigate("DataManager_SwitchFunction", NavigationName.Module_DM_QulityPage);
        }
    }
}
