/*
 * Runs the Android mover transfer page. On arrival it clears recorded results, listens for device
 * disconnects and starts an ExportToDeviceService on a named worker thread. Progress, category and
 * finish events from that service update the progress bar and tip. The finish or a disconnect
 * records the outcome in the shared AndroidMoverParameter and moves to the complete page.
 * UnLoadEvent detaches the handlers so that a late event from the service or a device manager does
 * not navigate again.
 */
using Module.Base.View.Animation;
using Module.Base.ViewModel.Transmisstion;
using Prism.Regions;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Project.Enums.Data;
using Service.Android.Connection;
using System;
using System.Threading.Tasks;
using System.Windows;
using Module.DeviceManager.Model;
using Service.Export.Enums;
using Project.AndroidData.Connect;
using Service.Apple;
using Module.Base.Model.DataDisplayed;
using Service.Android.Device;
using Module.Base.Model.Parameter.Dialog.Permission;
using Service.Export.ExportService.Android;
using Utilities.Extensions;

namespace Module.DeviceManager.ViewModel.AndroidMover
{
    public class TransferViewModel : TransmissionBaseViewModel
    {
        private AndroidMoverParameter _parameter;

        private Service.Export.ExportService.ExportBase _export;

        private string targetDeviceName;

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            base.ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            base.ModuleParameter.NavigationBarVM.IsBackButtonEnabled = false;
            base.ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            base.ModuleParameter.NavigationBarVM.IsBackButtonEnabled = false;
            base.IsWaittingAnimation = true;
            base.IsShowStopButton = true;
            // Records from an earlier run are cleared before this transfer starts.
            Utilities.AppTool.ResultDataManager.ClearRecord();
            this._parameter = (base.ModuleParameter as AndroidMoverParameter);
            // Android disconnects matter for both devices, while Apple disconnects are only
            // watched when the source is an iPhone.
            AndroidConnect.Instance.DeviceDisconnectedEvent += new Action<AdbDevice>(this.Instance_DeviceDisconnectedEvent);
            if (this._parameter.TransferType == EnumTransferType.IOS_TO_Android)
            {
                AppleDeviceManager.Instance.EDeviceDisconnected += new Action<AppleDevice>(this.Instance_EDeviceDisconnected);
            }
            base.TransmissionAnimation = new AnimationDeviceToDeviceView(this._parameter.TransferType == EnumTransferType.IOS_TO_Android, true);
            base.TransmissionTitle = base.GetResourceValue("DM_Transmission_Title");
            base.TransmissionWarning = base.GetResourceValue("DM_Transmission_Warnning");
            base.TransmissionProgress = 0.0;
            base.TransmissionProgressTip = "";
            this.targetDeviceName = AndroidDeviceTool.Instance.GetDeviceNameBySerialNumber(this._parameter.TargetSerialNumber);
            // StartTransfer runs off the UI thread. If it throws, the error handler logs the error
            // and calls the finish handler with false, so the page still reaches the complete
            // screen as a failure.
            Utilities.ThreadInvoke.FunctionInvoke.InvokeByThread(new Action(delegate ()
            {
                this.StartTransfer();
            }), "DM_AM_Transfer", delegate (string error)
            {
                base.WriteWarning("translate error: " + error);
                this._export_ExportFinishedEvent(false);
            });
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            this.UnLoadEvent();
        }

        private void Instance_EDeviceDisconnected(AppleDevice obj)
        {
            // Only the source can be an Apple device, so only its serial number is compared; the
            // match ignores case.
            if (obj.DeviceInfo.SerialNumber.EqualsIgnoreCase(this._parameter.SourceSerialNumber))
            {
                this.DisconnectEvent();
            }
        }

        private void Instance_DeviceDisconnectedEvent(AdbDevice obj)
        {
            if (obj.SerialNumber.EqualsIgnoreCase(this._parameter.SourceSerialNumber) || obj.SerialNumber.EqualsIgnoreCase(this._parameter.TargetSerialNumber))
            {
                this.DisconnectEvent();
            }
        }

        private void DisconnectEvent()
        {
            // Handlers are detached first so that events the skipped export may still raise no
            // longer reach this page; the export is then skipped without asking the user.
            this.UnLoadEvent();
            this._export?.SkipThreadWithoutRequest();
            this._parameter.IsTransferSuccess = false;
            base.RequestNavigate("DataManager_SwitchFunction", NavigationName.Module_DM_Complete);
        }
        public override void OnCommandStop()
        {
            // SkipThread gets a callback that asks the user to confirm. The answer is stored as
            // IsTransferSkiped, where the complete page reads it to show the stopped layout, and
            // is also returned to the export service.
            this._export?.SkipThread(() =>
            {
                string sourceParagraph = base.GetResourceValue("DM_TransMission_Alert_StopTip");
                bool isStoped = base.OpenConfirmationWindow(sourceParagraph, ConfirmWindowButtonType.Double, "", "", "");
                this._parameter.IsTransferSkiped = isStoped;
                return isStoped;
            });
        }

        public override void StartTransfer()
        {
            // Every transfer type other than Android_TO_Android uses the iOS-to-Android export
            // type.
            EExportType type = EExportType.IOS_To_Android_Native;
            if (this._parameter.TransferType == EnumTransferType.Android_TO_Android)
            {
                type = EExportType.Android_To_Android_Native;
            }
            this._export = new ExportToDeviceService(this._parameter.SourceSerialNumber, this._parameter.TargetSerialNumber, this._parameter.SelectedData, type);
            this._export.ExportProgressChangedEvent += new Action<double>(this._export_ExportProgressChangedEvent);
            this._export.ExportFinishedEvent += new Action<bool>(this._export_ExportFinishedEvent);
            this._export.ExportCategoryEvent += _export_ExportCategoryEvent;
            this._export.StartExport();
        }

        private void _export_ExportCategoryEvent(DataCategory dataCategory)
        {
            // The category name is built with a flag set for iOS transfers and then formatted into
            // the tip together with the target device name.
            string text = new DataCategoryBase(dataCategory, false, this._parameter.TransferType == EnumTransferType.IOS_TO_Android).CategoryName;
            base.TransmissionTip = string.Format(base.GetResourceValue("DM_Transmission_Tip_ToDevice"), text, this.targetDeviceName);
        }

        private void _export_ExportFinishedEvent(bool obj)
        {
            this.UnLoadEvent();
            this._parameter.IsTransferSuccess = obj;
            // When purchase data was selected, a permission dialog for the target device is opened
            // on a background task, so it does not hold up the navigation to the complete page
            // below.
            if (this._parameter.SelectedData.ContainsKey(DataCategory.Purchase))
            {
                Task.Run(delegate ()
                {
                    AndroidPermissionParameter androidPermissionParameter = new AndroidPermissionParameter();
                    androidPermissionParameter.deviceNumber = this._parameter.TargetSerialNumber;
                    androidPermissionParameter.checkPermissionType = Module.Base.ViewModel.Windows.Dialog.CheckPermissionType.ExerciseRing;
                    base.AddDialogWindowParameter(DialogWindowParameter.apiLevelRef, androidPermissionParameter);
                    base.OpenDialogWindow(DialogWindowName.Module_Base_Dialog_AndroidPermissionWindow, "", true);
                });
            }
            base.RequestNavigate("DataManager_SwitchFunction", NavigationName.Module_DM_Complete);
        }

        private void _export_ExportProgressChangedEvent(double obj)
        {
            base.IsWaittingAnimation = false;
            // Reports lower than the value already shown are dropped, so the bar never moves
            // backwards.
            if (obj < base.TransmissionProgress)
            {
                return;
            }
            // The value is rounded to two decimals; for example, 45.678 becomes 45.68 and is shown
            // in the tip as 45.68.
            base.TransmissionProgress = Math.Round(obj, 2);
            base.TransmissionProgressTip = string.Format(base.GetResourceValue("DM_Transmission_ProgressTip"), base.TransmissionProgress.ToString("0.00"));
        }

        private void UnLoadEvent()
        {
            // _export is still null if this runs before StartTransfer has created the service.
            if (this._export != null)
            {
                this._export.ExportProgressChangedEvent -= new Action<double>(this._export_ExportProgressChangedEvent);
                this._export.ExportFinishedEvent -= new Action<bool>(this._export_ExportFinishedEvent);
            }
            AndroidConnect.Instance.DeviceDisconnectedEvent -= new Action<AdbDevice>(this.Instance_DeviceDisconnectedEvent);
            if (this._parameter.TransferType == EnumTransferType.IOS_TO_Android)
            {
                AppleDeviceManager.Instance.EDeviceDisconnected -= new Action<AppleDevice>(this.Instance_EDeviceDisconnected);
            }
        }
    }
}
