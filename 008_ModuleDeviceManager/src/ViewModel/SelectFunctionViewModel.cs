/*
 * Builds a fixed menu of three data-manager functions (device manager, Android Mover, WhatsApp
 * manager) and turns a selection into navigation. Each entry has its own images and shares one
 * selection handler. When an entry becomes selected, its list position is stored as a navigation
 * parameter and the switch-function region is navigated to that entry's type. On returning to this
 * view, every entry is enabled again, function buttons are re-enabled and the back button is
 * hidden. The selection is then restored from the stored index.
 */
using Module.Base.Model.SwtchFunction;
using Module.Base.ViewModel.Module;
using Project.Enums.Control;
using Project.Events.FunctionButton;
using Prism.Regions;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Module.DeviceManager.ViewModel
{
    public class SelectFunctionViewModel : ModuleBase
    {
        private ObservableCollection<ModuleFunction> functionList;
        public ObservableCollection<ModuleFunction> FunctionList
        {
            get
            {
                return functionList;
            }
            set
            {
                SetProperty(ref functionList, value);
            }
        }

        /// <summary>
        /// The list is built here, so it already holds three entries before OnNavigatedTo reads it.
        /// </summary>
        public SelectFunctionViewModel() : base()
        {
            CreateFunctionList();
        }

        #region Init
        private void CreateFunctionList()
        {
            FunctionList = new ObservableCollection<ModuleFunction>();
            ModuleFunction item;

            // Normal and hover use the same image; only the disabled state has a separate one.
            item = new ModuleFunction(Module.Base.Enums.Localization.Module_DataManager_DeviceManager, NavigationName.DataManager_DataManager_Device);
            item.ImageNormal = GetImageSourceValue(Module.Base.Enums.Image.IMG_Manager_Device_Logo);
            item.ImageHover = GetImageSourceValue(Module.Base.Enums.Image.IMG_Manager_Device_Logo);
            item.ImageDisabled = GetImageSourceValue(Module.Base.Enums.Image.IMG_Manager_Device_Logo_Disabled);
            FunctionList.Add(item);
           
            item = new ModuleFunction(Module.Base.Enums.Localization.Module_DataManager_AndroidMover, NavigationName.DataManager_AndroidMover);
            item.ImageNormal = GetImageSourceValue(Module.Base.Enums.Image.IMG_Manager_AM_Logo);
            item.ImageHover = GetImageSourceValue(Module.Base.Enums.Image.IMG_Manager_AM_Logo);
            item.ImageDisabled = GetImageSourceValue(Module.Base.Enums.Image.IMG_Manager_AM_Logo_Disabled);
            FunctionList.Add(item);

            item = new ModuleFunction(Module.Base.Enums.Localization.Module_DataManager_WhatsAppManager, NavigationName.DataManager_WhatsAppManager);  //WhatsApp manager
            item.ImageNormal = GetImageSourceValue(Module.Base.Enums.Image.IMG_Manager_WhatsApp_Logo);
            item.ImageHover = GetImageSourceValue(Module.Base.Enums.Image.IMG_Manager_WhatsApp_Logo);
            item.ImageDisabled = GetImageSourceValue(Module.Base.Enums.Image.IMG_Manager_WhatsApp_Logo_Disabled);
            FunctionList.Add(item);

            // Every entry is subscribed only after all three are added, so each shares the one
            // handler.
            foreach (ModuleFunction model in FunctionList)
            {
                model.SelectionChangedEvent += Item_SelectionChangedEvent;
            }
        }
        #endregion

        /// <summary>
        /// Acts only when the entry becomes selected, so deselection events are ignored; data that
        /// is not a ModuleFunction is ignored too.
        /// </summary>
        private void Item_SelectionChangedEvent(Base.Model.SelectionChagedArg model)
        {
            ModuleFunction item = model.Data as ModuleFunction;
            if (item != null && model.Data.IsSelected)
            {
                switch (item.ModuleType)
                {
                    case NavigationName.DataManager_DataManager_Device:     // 数据管理 - 设备管理
                        {
                            break;
                        }
                    case NavigationName.DataManager_AndroidMover:     // 数据管理 - Android Mover
                        {
                            break;
                        }
                }
                // The stored index is the entry's position in FunctionList, for example 1 for
                // Android Mover. SetSelectFunction later reads it back.
                AddNavigateParameter(NavigationParameter.SelectFunctionIndex, FunctionList.IndexOf(item));
                RequestNavigate("DataManager_SwitchFunction", item.ModuleType);
            }
        }

        #region Override
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // ToList makes a List copy so ForEach can be used; the items themselves are the same
            // objects.
            FunctionList.ToList().ForEach(p => p.IsEnabled = true);

            base.OnNavigatedTo(navigationContext);
            GetEvent<FunctionButtonEnabledChanged<Boolean>>().Publish(true);
            ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            SetSelectFunction();
        }

        private void SetSelectFunction()
        {
            // An index outside 0..Count-1 falls back to the first entry already marked selected,
            // or to 0 if none is. For example, -1 becomes 0 when nothing is selected.
            int nIndex = GetNavigateParameterValue<int>(NavigationParameter.SelectFunctionIndex);
            if (nIndex < 0 || nIndex >= FunctionList.Count)
            {
                nIndex = 0;
                for (int i = 0; i < FunctionList.Count; i++)
                {
                    if (FunctionList[i].IsSelected)
                    {
                        nIndex = i;
                        break;
                    }
                }
            }

            // Clearing every entry first leaves exactly one entry selected afterwards. Indexing is
            // safe because the list always holds three entries.
            FunctionList.ToList().ForEach(p => p.IsSelected = false);
            FunctionList[nIndex].IsSelected = true;
        }
        #endregion
    }
}
