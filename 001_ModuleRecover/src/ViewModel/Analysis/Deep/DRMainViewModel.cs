/*
 * Shows the deep-recovery category picker and hands the user's choice to the connection flow. The
 * constructor builds a RecommendedData root with thirteen checked child categories and links their
 * check events to IsNextButtonEnabled. On each visit OnNavigatedTo sets up the navigation bar and
 * works out Next again. OnCommandNext writes the checked children, a comma-joined tracking string
 * and deep-recovery flags into the shared RecoverModuleParameter. It then goes to SwitchMain when
 * a device is present, or to USBConnect when none is.
 */
using Module.Recover.Model;
using Module.Recover.Model.Device;
using Module.Base.Model;
using Module.Base.Model.DataDisplayed;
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
using Utilities.ThreadInvoke;
using Action = System.Action;

namespace Module.Recover.ViewModel.Analysis.Deep
{
    public class DRMainViewModel : ModuleBase
    {
        private bool isNextButtonEnabled;
        private DataCategoryBase categoryRoot;

        public DataCategoryBase CategoryRoot
        {
            get { return categoryRoot; }
            set { SetProperty(ref categoryRoot, value); }
        }

        public bool IsNextButtonEnabled
        {
            get { return isNextButtonEnabled; }
            set { SetProperty(ref isNextButtonEnabled, value); }
        }

        public DelegateCommand CommandNext { get; }

        public DRMainViewModel()
        {
            this.CommandNext = new DelegateCommand(OnCommandNext);
            CreateSupportDataItem();
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            //是否显示可点击的主页面按钮
            ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            //是否可点击
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            // Next is cleared first and then set again from the root's current check state by the
            // direct handler call below, so no value from an earlier visit survives navigation.
            IsNextButtonEnabled = false;
            // Turns the function buttons back on; the root-check page turns them off while it
            // runs.
            this.GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(true);
            CategoryRoot_CheckChangedEvent(new SelectionChagedArg { Data = categoryRoot });
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.InIt);
        }

        private void OnCommandNext()
        {
            // Stops when nothing is checked. This also guarantees at least one checked child, so
            // the trailing-comma Remove below always has a character to drop.
            if (CategoryRoot.Child.FirstOrDefault(p => p.IsChecked == true) == null)
            {
                return;
            }

            if (!CheckIsConnectedSignleAdbDevice())
            {
                return;
            }

            var local = (RecoverModuleParameter)ModuleParameter;
            local.FuntionType = FunctionType.Deep;
            // A new DeviceRecoverParameter replaces the one from any earlier run, so flags such as
            // IsRooted are not carried over. IsDeepRecover true marks this as the deep path.
            local.DeviceRecoverParameter = new DeviceRecoverParameter { IsNeedReadData = true, IsDeepRecover = true };
            local.DeviceRecoverParameter.SelectedCategorys.Clear();
            StringBuilder stringBuilder = new StringBuilder();
            // Collects the checked children in display order. For example, with two checked
            // children whose CategoryType texts are A and B, the builder holds "A,B," and the
            // Remove below turns it into "A,B".
            foreach (var item in this.categoryRoot.Child)
            {
                if (item.IsChecked == true)
                {
                    stringBuilder.Append($"{((DataCategoryBase)item).CategoryType},");
                    local.DeviceRecoverParameter.SelectedCategorys.Add((DataCategoryBase)item);
                }
            }
            local.TrackingSelectedCategoryString = stringBuilder.Remove(stringBuilder.Length - 1, 1).ToString();

            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.Setting, Base.Model.Parameter.TrackingLableType.ConditionEvent, new[] { "Click", local.TrackingSelectedCategoryString });

            // With a device already attached the flow goes to SwitchMain; otherwise
            // IsHomeToUnConnectView is set before the USB connection guide opens.
            if (AndroidConnect.Instance.IsHasDevice)
            {
                RequestNavigate("Recover_SwitchFunction", NavigationName.SwitchMain);
                return;
            }

            this.ModuleParameter.IsHomeToUnConnectView = true;
            RequestNavigate("Recover_SwitchFunction", NavigationName.USBConnect);
        }

        private void CreateSupportDataItem()
        {
            CategoryRoot = new DataCategoryBase(DataCategory.RecommendedData);
            CategoryRoot.CheckChangedEvent += CategoryRoot_CheckChangedEvent;

            var categorys = new List<DataCategory>
            {
                DataCategory.SMS,
                DataCategory.Contacts,
                DataCategory.Calendar,
                DataCategory.CallLog,
                DataCategory.Photo,
                DataCategory.App,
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
                var temp = new DataCategoryBase(item) {Parent = CategoryRoot ,  IsAsChildren = true, IsChecked = true};
                temp.RegistCheckedChangedEvent(OnCheckedChanged);
                CategoryRoot.Child.Add(temp);
            }

            // The root is checked, and its own change handling registered, only after every child
            // has been added to Child.
            CategoryRoot.IsChecked = true;
            CategoryRoot.RegistCheckChangedEvent();
        }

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
