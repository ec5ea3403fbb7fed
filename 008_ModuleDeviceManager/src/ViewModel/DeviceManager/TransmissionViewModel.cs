/*
 * Runs one data transfer and shows its progress: device to PC, PC or folder to device, device to
 * device, or WhatsApp data to a device. OnNavigatedTo reads the shared
 * DeviceManagerModuleParameter, picks an animation, sets the first tip and starts StartTransfer on
 * a separate thread. StartTransfer picks an export service by transmission type, wires its events,
 * calls StartExport, and unhooks the category, item, progress and finished handlers once it
 * returns. Completion, an error, or a disconnect of the source or target device writes
 * IsTransferSuccess into the parameter and navigates the "DataManager_SwitchFunction" region to
 * the transmission result page. A stop request asks the user and records the answer in
 * IsTransferSkiped.
 */
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.Model.Parameter.Dialog.Permission;
using Module.Base.ViewModel.Transmisstion;
using Module.Base.View.Animation;
using Module.DeviceManager.Model;
using Module.DeviceManager.Tool;
using Project.DB.WhatsApp.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Service.Android.Connection;
using Service.Export.Enums;
using Service.Export.ExportService;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Service.Export.ExportService.Android;
using Project.Enums.Control;
using ConfirmWindow = Project.Enums.Control.ConfirmWindow;
using TransmissionType = Utilities.AppTool.TransmissionType;
using Project.AndroidData.Connect;
using Service.Android.Device;
using Utilities.CorrectString;
using Project.Enums.Data;

namespace Module.DeviceManager.ViewModel.DeviceManager
{
    internal class TransmissionViewModel : TransmissionBaseViewModel
    {
        /// <summary>
        /// The shared module parameter, cast in OnNavigatedTo; it is both read and written here so
        /// that flags such as IsTransferSuccess reach the next page.
        /// </summary>
        DeviceManagerModuleParameter Parameter;
        /// <summary>
        /// Null until StartTransfer picks a service, which is why the stop and disconnect paths use
        /// null-conditional calls.
        /// </summary>
        private ExportBase _export;

        #region Override
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Stays on until the first progress event arrives.
            this.IsWaittingAnimation = true;
            //监听设备断开
            AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;
            //显示取消按钮
            this.IsShowStopButton = true;

            // A direct cast, so a ModuleParameter of any other type throws InvalidCastException
            // here.
            Parameter = (DeviceManagerModuleParameter)ModuleParameter;
            //动画
            if (Parameter.IsPCToDevice || Parameter.TransmissionType == TransmissionType.DeviceToDevice)
            {
                // Transfers into a device (PC to device or device to device) use the import
                // animation, and every other direction uses the export one.
                TransmissionAnimation = new AnimationTransmissionImportView(false);

            }
            else
            {
                TransmissionAnimation = new AnimationTransmissionExportView(false);
            }
            this.TransmissionTitle = GetResourceValue("DM_Transmission_Title");
            this.TransmissionWarning = GetResourceValue("DM_Transmission_Warnning");
            this.TransmissionProgressTip = "";
            // First() would throw on an empty dictionary, so with no categories the tip stays
            // unset until the service raises a category event.
            if (Parameter.SelectedData.Count > 0)
            {
                this.SetTransmissionTip(Parameter.SelectedData.Keys.ToList().First());
            }
            InitionPanel();
            // If the transfer thread reports an error, it is logged and passed through the
            // finished handler as a failure, so the page still moves on to the result view.
            FunctionInvoke.InvokeByThread(StartTransfer, "DMTransmission", error =>
            {
                this.WriteWarning("translate error: " + error);
                _export_ExportFinishedEvent(false);
            });
           
        }
        #endregion

        #region Method Override
        private void SetTransmissionTip(DataCategory dataCategory)
        {
            // The readable name of the category shown in the tip.
            string typeName = new DataCategoryBase(dataCategory, false, false).CategoryName;
            // For device-to-device transfers the tip names the receiving device; otherwise it
            // names the source device.
            string deviceNumber = Parameter.TransmissionType == TransmissionType.DeviceToDevice
                ? Parameter.TargetNumber
                : Parameter.DeviceNumber;
            string deviceName = AndroidDeviceTool.Instance.
                    GetDeviceNameBySerialNumber(deviceNumber);

            string tipid = "";
            switch (Parameter.TransmissionType)
            {
                case TransmissionType.Import:
                case TransmissionType.DeviceToDevice:
                case TransmissionType.WhatsAppAttachmentToDevice:
                    tipid = "DM_Transmission_Tip_ToDevice";
                    break;
                case TransmissionType.Export:
                    tipid = "DM_Transmission_Tip_ToPC";
                    break;
                case TransmissionType.Files:
                    // Files transfers leave the tip alone here; _export_ExportItemNameEvent sets
                    // it per file instead.
                    return;
                case TransmissionType.CategoryExport:
                    //来自文件管理
                    if (Parameter.IsPCToDevice)
                    {
                        tipid = "DM_Transmission_Tip_ToDevice";
                    }
                    //其他情况下，这里应该必须是传输来自应用程序的数据
                    else
                    {
                        tipid = "DM_Transmission_Tip_ToPC";
                    }

                    break;
            }

            // The install warning is only ever appended here, and the warning is reset only in
            // OnNavigatedTo, so once an APP category is seen the extra line stays for the rest of
            // the transfer.
            if (dataCategory == DataCategory.APP)
            {
                this.TransmissionWarning = GetResourceValue("DM_Transmission_Warnning") + "\n" + GetResourceValue("Transfer_Install_App_Warnning");
            }
            // Fills the chosen resource pattern with the category name and the device name.
            this.TransmissionTip = GetResourceValue(tipid).Format(typeName, deviceName);
        }
        public override void StartTransfer()
        {
            if (Parameter.TransmissionType == TransmissionType.WhatsAppAttachmentToDevice)
            {
                // WhatsApp attachments go to the folder given by ParentPathInDevice on the device.
                this._export = new ExportToDeviceService(Parameter.DeviceNumber, Parameter.SelectedData, Parameter.ParentPathInDevice);
            }
            else if (Parameter.TransmissionType == TransmissionType.WhatsAppToDevice)
            {
                WhatsAppTransmission();
            }
            else if (!Parameter.IsPCToDevice && Parameter.IsToPc)
            {
                // A to-PC export is chosen only when the parameter is not marked PC-to-device and
                // IsToPc is set.
                this._export = new ExportToPCService(Parameter.DeviceNumber, Parameter.SelectedData);
            }
            else
            {
                Parameter.IsPCToDevice = true;
                ExportToDeviceService exportService;
                if (Parameter.TransmissionType == TransmissionType.Files)
                {
                    exportService = new ExportToDeviceService(Parameter.DeviceNumber,
                                Parameter.SelectedData, Parameter.ParentPathInDevice);

                }
                else if (Parameter.TransmissionType == TransmissionType.DeviceToDevice)
                {
                    exportService = new ExportToDeviceService(Parameter.DeviceNumber,
                        Parameter.TargetNumber, Parameter.SelectedData,
                        EExportType.DeviceToDevice);
                }
                else
                {
                    exportService = new ExportToDeviceService(Parameter.DeviceNumber,
                        Parameter.SelectedData, Parameter.IsPCToDevice ? EExportType.PCToDevice : EExportType.Export)
                    {
                        SelectedAlbumPath = Parameter.SelectedAlbumPath,
                    };

                }
                // Only device-target services get the permission callback, which can open the
                // Android permission dialog during the export.
                exportService.RequestDevicePermission = OnRequestDevicePermission;
                this._export = exportService;
            }
            Parameter.SelectedAlbumPath = string.Empty;
            // Handlers are attached just before StartExport and removed after it returns, so
            // events reach this page only while the export runs.
            this._export.ExportItemNameEvent += _export_ExportItemNameEvent;
            this._export.ExportProgressChangedEvent += _export_ExportProgressChangedEvent;
            this._export.ExportFinishedEvent += _export_ExportFinishedEvent;
            this._export.ExportCategoryEvent += _export_ExportCategoryEvent;
            this._export.StartExport();
            this._export.ExportCategoryEvent -= _export_ExportCategoryEvent;
            this._export.ExportItemNameEvent -= _export_ExportItemNameEvent;
            this._export.ExportProgressChangedEvent -= _export_ExportProgressChangedEvent;
            this._export.ExportFinishedEvent -= _export_ExportFinishedEvent;
        }

        /// <summary>
        /// Clears the service's callback first, so each service asks for permission at most once;
        /// the dialog's result is returned to the service.
        /// </summary>
        private bool OnRequestDevicePermission(string arg)
        {
            var export = this._export as ExportToDeviceService;
            if (export != null)
                export.RequestDevicePermission = null;

            var parAlarm = new AndroidPermissionParameter
            {
                deviceNumber = arg,
                checkPermissionType = 0,
            };
            this.AddDialogWindowParameter(DialogWindowParameter.apiLevelRef, parAlarm);
            return this.OpenDialogWindow(DialogWindowName.AndroidPermission);

        }
        #endregion

        #region Commands
        private void _export_ExportCategoryEvent(DataCategory obj)
        {
            // A new category is starting, so the tip is rebuilt for it.
            SetTransmissionTip(obj);
        }
        private void _export_ExportFinishedEvent(bool obj)
        {
            // The handlers are removed before navigating, so no further events update a page that
            // is being left.
            this.UnLoadEvent();
            Parameter.IsTransferSuccess = obj;
            this.RequestNavigate("DataManager_SwitchFunction", NavigationName.Transmission_Transmission);
        }
        private void _export_ExportProgressChangedEvent(double obj)
        {
            IsWaittingAnimation = false;

            // Lower values are dropped so the bar never moves back: with 43 shown, a report of
            // 42.5 is ignored.
            if (obj < this.TransmissionProgress)
                return;

            // Rounded to two places, for example 33.3333 becomes 33.33 and the tip text shows
            // "33.33".
            this.TransmissionProgress = Math.Round(obj, 2);
            this.TransmissionProgressTip = GetResourceValue("DM_Transmission_ProgressTip").Format(this.TransmissionProgress.ToString("0.00"));
        }
        private void _export_ExportItemNameEvent(string obj)
        {
            if (string.IsNullOrEmpty(obj))
                return;

            // Item names are used only for Files transfers, where the tip shows the current file
            // and the source device.
            if (Parameter.TransmissionType == TransmissionType.Files)
            {
                var deviceName = AndroidDeviceTool.Instance.GetDeviceNameBySerialNumber(Parameter.DeviceNumber);
                this.TransmissionTip = GetResourceValue("DM_Transmission_Tip_ToPC").Format(obj, deviceName);
            }
        }

        public override void OnCommandStop()
        {
            // The service receives a callback that asks the user to confirm; the answer is stored
            // in IsTransferSkiped and returned, so the service can decide whether to stop.
            this._export?.SkipThread(() =>
            {
                var errorTip = GetResourceValue("DM_TransMission_Alert_StopTip");
                var r = OpenConfirmationWindow(errorTip, ConfirmWindow.ConfirmWindowButtonType.YesAndNo);
                this.Parameter.IsTransferSkiped = r;
                return r;
            });
        }
        #endregion
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {

            base.OnNavigatedFrom(navigationContext);
            // Removes the disconnect handler that OnNavigatedTo attached.
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
            UnLoadEvent();
        }

        /// <summary>
        /// Can run more than once (finish, disconnect, leaving the page); removing a handler that
        /// is not attached does nothing.
        /// </summary>
        private void UnLoadEvent()
        {
            if (this._export == null)
                return;
            this._export.ExportItemNameEvent -= _export_ExportItemNameEvent;
            this._export.ExportProgressChangedEvent -= _export_ExportProgressChangedEvent;
            this._export.ExportFinishedEvent -= _export_ExportFinishedEvent;
        }
        private void InitionPanel()
        {
            // Starting at 0 lets the backward-progress check in the progress handler accept the
            // first report.
            this.TransmissionProgress = 0;
            var model = Parameter.NavigationBarVM;
            model.IsShowHomeButton = true;
            model.IsShowBackButton = true;
        }

        private void Instance_DeviceDisconnectedEvent(AdbDevice obj)
        {
            // Serial numbers are compared without regard to case, and only the source or target
            // device ends the transfer; any other device is ignored.
            if (!(obj.SerialNumber.EqualsIgnoreCase(Parameter.DeviceNumber) ||
                obj.SerialNumber.EqualsIgnoreCase(Parameter.TargetNumber)))
            {
                return;
            }
            this.UnLoadEvent();
            // Stops the service without showing the confirmation that OnCommandStop uses.
            this._export?.SkipThreadWithoutRequest();
            Parameter.IsTransferSuccess = false;
            // The handler unhooks itself, so a second disconnect cannot trigger another
            // navigation.
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
            this.RequestNavigate("DataManager_SwitchFunction", NavigationName.Transmission_Transmission);
        }

        /// <summary>
        /// 从ios备份，进到这里传输
        /// </summary>
        private void WhatsAppTransmission()
        {
            // Gathers the underlying WhatsApp chat and call records from the selected data;
            // entries that are not the expected wrapper types are skipped.
            var chats = new List<WAChat>();
            var calls = new List<WACall>();
            foreach (var dic in Parameter.SelectedData)
            {
                if (dic.Key == DataCategory.WhatsAppChat)
                {
                    foreach (var d in dic.Value)
                    {
                        var chat = d as DataChat;
                        if (chat == null)
                            continue;
                        chats.Add((WAChat)chat.OriginalData);
                    }
                    continue;
                }
                if (dic.Key == DataCategory.WhatsAppCall)
                {
                    foreach (var d in dic.Value)
                    {
                        var chat = d as DataCallLog;
                        if (chat == null)
                            continue;
                        calls.Add((WACall)chat.OriginalData);
                    }
                    continue;
                }
                // Any category other than WhatsApp chats or calls throws, which ends the transfer.
                throw new Exception("whats app restore: <{0}> is not support to transfer".Format(dic.Key));
            }
        }
        #region 传输：从ios设备到安卓设备
        private void ToAndroid_TransferFinishedEvent(DeviceToAndroidResultType obj)
        {
        }

        private void ToAndroid_TransferStepEvent(DeviceToAndroidStepType obj)
        {
        }

        private void ToAndroid_TransferProgressEvent(double obj)
        {
        }
        #endregion

    }
}
