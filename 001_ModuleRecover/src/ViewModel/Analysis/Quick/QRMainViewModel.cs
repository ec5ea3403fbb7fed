/*
 * Shows the quick-recovery category picker and passes the choice into the shared recover
 * parameter. The constructor builds an AllData root with thirteen checked children and links their
 * check events to IsNextButtonEnabled. OnCommandNext needs at least one checked child and a
 * passing device check. It then stores the selection, a comma-joined tracking string and
 * quick-recovery flags, and goes to SwitchMain with a device present or to USBConnect without one.
 * It mirrors the deep picker, but with a different category set and IsDeepRecover false.
 */
using Module.Base.Model;
using Module.Base.Model.DataDisplayed;
using Module.Recover.Model;
using Module.Recover.Model.Device;
using Module.Base.Model.Parameter;
using Module.Base.Properties;
using Module.Base.ViewModel.Module;
using Module.Recover.Enums;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Project.Enums.Data;
using Project.Events;
using Project.Events.FunctionButton;
using Service.Android.Connection;
using Service.Android.Device;
using Service.Google.Model;
using Service.Google.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Module.Base.Tool;
using Utilities;
using Utilities.ThreadInvoke;
using Action = System.Action;

namespace Module.Recover.ViewModel.Analysis.Quick
{
    public class QRMainViewModel : ModuleBase
    {
        private bool isNextButtonEnabled;
        /// <summary>
        /// A plain auto-property with no change notification; it is assigned once, in the
        /// constructor.
        /// </summary>
        public DataCategoryBase CategoryRoot { get; set; }

        public bool IsNextButtonEnabled
        {
            get { return this.isNextButtonEnabled; }
            set { this.SetProperty(ref this.isNextButtonEnabled, value); }
        }

        public DelegateCommand CommandNext { get; }

        public QRMainViewModel()
        {
            this.CommandNext = new DelegateCommand(OnCommandNext);
            CreateSupportDataItem();
        }

        private void OnCommandNext()
        {
            // At least one checked child is required, which also ensures the trailing comma
            // removed below exists.
            if (CategoryRoot.Child.FirstOrDefault(p => p.IsChecked == true) == null)
            {
                return;
            }

            if (!CheckIsConnectedSignleAdbDevice())
            {
                return;
            }

            // Hard cast: ModuleParameter must be a RecoverModuleParameter here, or an
            // InvalidCastException is thrown.
            var local = (RecoverModuleParameter)ModuleParameter;
            local.FuntionType = FunctionType.Quick;
            // A new DeviceRecoverParameter drops flags left by any earlier run; IsDeepRecover
            // false marks this as the quick path.
            local.DeviceRecoverParameter = new DeviceRecoverParameter {IsNeedReadData = true, IsDeepRecover = false};
            local.DeviceRecoverParameter.SelectedCategorys.Clear();
            StringBuilder stringBuilder = new StringBuilder();
            // For example, with two checked children whose CategoryType texts are A and B, the
            // builder holds "A,B," and the Remove below gives "A,B".
            foreach (var item in CategoryRoot.Child)
            {
                if (item.IsChecked == true)
                {
                    stringBuilder.Append($"{((DataCategoryBase) item).CategoryType},");
                    local.DeviceRecoverParameter.SelectedCategorys.Add((DataCategoryBase) item);
                }
            }
            local.TrackingSelectedCategoryString = stringBuilder.Remove(stringBuilder.Length - 1, 1).ToString();

            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.Setting, TrackingLableType.ConditionEvent,new[] { "Click", local.TrackingSelectedCategoryString });

            if (AndroidConnect.Instance.IsHasDevice)
            {
                RequestNavigate("Recover_SwitchFunction", NavigationName.SwitchMain);
                return;
            }

            // Set only when no device is present, right before the USB connection guide opens.
            ModuleParameter.IsHomeToUnConnectView = true;
            RequestNavigate("Recover_SwitchFunction", NavigationName.USBConnect);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Unlike the deep picker, this neither resets nor recalculates IsNextButtonEnabled, so
            // the value from the last check-change event carries over between visits.
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.InIt);
            ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            this.GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(true);
        }

        private void CreateSupportDataItem()
        {
            CategoryRoot = new DataCategoryBase(DataCategory.AllData);
            CategoryRoot.CheckChangedEvent += CategoryRoot_CheckChangedEvent;

            var categorys = new List<DataCategory>
            {
                DataCategory.SMS,
                DataCategory.Contacts,
                DataCategory.Calendar,
                DataCategory.Call,
                DataCategory.Photo,
                DataCategory.Video,
                DataCategory.WhatsApp,
                DataCategory.Line,
                DataCategory.Kik,
                DataCategory.Viber,
                DataCategory.Email,
                DataCategory.Music,
                DataCategory.Document
            };

            foreach (var item in categorys)
            {
                var temp = new DataCategoryBase(item) {IsChecked = true, IsAsChildren = true, Parent = CategoryRoot};
                temp.RegistCheckedChangedEvent(OnCheckedChanged);
                CategoryRoot.Child.Add(temp);
            }

            // The root is checked, and its handlers registered, only after all children have been
            // added.
            CategoryRoot.IsChecked = true;
            CategoryRoot.RegistCheckChangedEvent();

        }

        /// <summary>
        /// Both handlers take Next from the root's state alone; OnCommandNext checks the children
        /// again itself before acting.
        /// </summary>
        private void OnCheckedChanged(DataItemBase obj)
        {
            IsNextButtonEnabled = CategoryRoot.IsChecked != false;
        }

        private void CategoryRoot_CheckChangedEvent(SelectionChagedArg obj)
        {
            IsNextButtonEnabled = CategoryRoot.IsChecked != false;
        }
    }
}
