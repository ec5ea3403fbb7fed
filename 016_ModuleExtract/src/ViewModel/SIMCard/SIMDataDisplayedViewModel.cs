/*
 * Lists the SIM contacts of the connected device and sends the selected ones on to transfer
 * confirmation. When the page opens without IsBack set, LoadData builds one contact category under
 * CategoryRoot and fills it from the SIM data service on a worker thread. To PC copies the
 * selection into TransferData. While the page is shown, a disconnect handler returns to the SIM
 * main page if the stored device goes away. Only the PC direction is offered: the device and trash
 * commands do nothing.
 */
using Core.Tracing.Enum;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel.CommonControl.DataDisplayed;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Project.Enums.Data;
using Project.Events.FunctionButton;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Service.Android.Connection;
using Service.Android.Device;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Utilities.AppTool;
using Utilities.ThreadInvoke;

namespace Module.Extract.ViewModel.SIMCard
{
    public class SIMDataDisplayedViewModel : DataDisplayedViewModel
    {
        private Model.ExtractModuleParameter _extractParameter;
        private Module.Extract.Tool.ISIMDataService _simDataService;
        public SIMDataDisplayedViewModel(Module.Extract.Tool.ISIMDataService simDataService)
        {
            this._simDataService = simDataService;
            this.DataDisplayedRegionName = RegionNames.Extract_DataDisplayed_Sim;
            this.IsShowToPC = true;
            this.IsShowToDevice = false;
        }

        public override void OnCommandToDevice()
        {
        }

        public override void OnCommandToPC()
        {
            #region AppQuiry
            // Without registration the command stops here, and TransferData and the result records
            // stay unchanged.
            if (!base.CheckIsRegisted(PageType.SIMCArd)) return;
            #endregion
            ResultDataManager.ClearRecord();
            _extractParameter.sIMParameter.TransferData.Clear();
            // TransferData keeps exactly one entry, the selected contacts. First() needs the
            // category that LoadData adds, and it throws if CategoryItems is empty.
            _extractParameter.sIMParameter.TransferData.Add(DataCategory.SIMContact, CategoryItems.First().GetSelectedItem(false));
            ModuleParameter.SubmitAction(EventAction.SIMToPhone, TrackingLableType.SimCard, "Click");
            RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.TransferConfirm);
        }

        public override void OnCommandToTrash()
        {
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Removing the handler here matches the += in OnNavigatedToNew; without it every visit
            // would add one more handler to the singleton's event.
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceConnectedEvent;
        }

        public override void OnNavigatedToNew(NavigationContext navigationContext)
        {
            ModuleParameter.SubmitAction(EventAction.ContactPageOpen);
            _extractParameter = ModuleParameter as Model.ExtractModuleParameter;
            // The device is looked up by the serial stored earlier in the flow. If it is not
            // found, the ?. leaves the root category name null and nothing throws.
            _extractParameter._currentDevice = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_extractParameter.sIMParameter.DeviceNumber);
            CategoryRoot.CategoryName = _extractParameter._currentDevice?.DeviceInfo.deviceName;
            // When coming back with IsBack set, the categories and selections already loaded are
            // kept and the SIM is not queried again.
            if (!_extractParameter.sIMParameter.IsBack)
            {
                ResetProperty();
                LoadData();
            }
            // The handler is subscribed to the disconnect event despite its name.
            AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceConnectedEvent;
        }

        private void Instance_DeviceConnectedEvent(AdbDevice obj)
        {
            var deviceId = (ModuleParameter as Model.ExtractModuleParameter).sIMParameter.DeviceNumber;
            // Unlike the connected page, this comparison uses the current culture, ignoring case.
            if (obj.SerialNumber.Equals(deviceId, StringComparison.CurrentCultureIgnoreCase))
            {
                RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.SIMCardMain);
            }
        }

        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.SIMCardMain);
        }

        private void LoadData()
        {
            // The category starts loading with checking disabled; the worker enables checking once
            // the contacts are attached.
            DataCategoryBase buff = new DataCategoryBase(DataCategory.Contact, false, false);
            buff.Parent = CategoryRoot;
            CategoryRoot.Child.Add(buff);
            CategoryItems.Add(buff);
            string deviceNumber = AndroidConnect.Instance.GetDeviceId;
            // The query runs on a named thread. Each contact gets the category as its parent, and
            // the item count is set from the number of contacts returned, so an empty SIM gives a
            // count of 0. On an error the failure is only traced, and the category is not marked
            // as loaded.
            FunctionInvoke.InvokeByThread(() =>
            {
                List<DataContact> contacts = _simDataService.QueryContact(deviceNumber);
                contacts.ForEach(p =>
                {
                    p.Parent = buff;
                });
                buff.Child.AddRange(contacts);
                buff.ItemCount = contacts.Count;
                buff.IsLoadingData = false;
                buff.IsCheckEnabled = true;

            }, "QuerySIMData", error =>
            {
                System.Diagnostics.Trace.TraceError("Load contact from sim card error:" + error);
            }, result =>
            {
                // LoadDataFinished is marshalled to the main thread from the completion callback.
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    LoadDataFinished();
                });
            });
        }
    }
}
